/*
 * Debug overlay that places two yellow UI-layer text sprites at x 370: one at the top edge for FPS
 * and one 15 pixels lower for UPS. Each sprite is stored on the model, added to the game object's
 * functionalities, and returned as a disposable.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using Dalvetra.FarmFrenzy2.Gameplay;

internal sealed partial class FpsOverlayTemplate : GameObjectTemplate<TemplatedGameObject>
{
	private DebugInfo _model;

	protected override IEnumerable<IDisposable> BuildGameObject(TemplatedGameObject gameObject, IInstanceResolver instanceResolver)
	{
		var result = new List<IDisposable>();
		var contentService = instanceResolver.Resolve<IContentService>();
		// The font path goes through LocalizationHelper.Localize before loading.
		var spriteFont      = contentService.Load<SpriteFont>(LocalizationHelper.Localize("SystemFonts/VerdanaFont.xnb"));
		var sprite = instanceResolver.Resolve<TextSprite, SpriteFont>(spriteFont);
		sprite.Position = new Vector2(370f,0);
		sprite.Color = Color.Yellow;
		sprite.LayerId = SpriteLayerId.UI;
		// The model keeps the sprite so it can write the frame-rate text into it.
		this.Model.FpsSprite = sprite;
		gameObject.Functionalities.Add(sprite);
		result.Add(sprite);

		// The second sprite reloads the same font by the same path. It differs from the first only
		// in its y of 15 and in being assigned to UpsSprite.
		spriteFont = contentService.Load<SpriteFont>(LocalizationHelper.Localize("SystemFonts/VerdanaFont.xnb"));
		sprite = instanceResolver.Resolve<TextSprite, SpriteFont>(spriteFont);
		sprite.Position = new Vector2(370f, 15f);
		sprite.Color = Color.Yellow;
		sprite.LayerId = SpriteLayerId.UI;
		this.Model.UpsSprite = sprite;
		gameObject.Functionalities.Add(sprite);
		result.Add(sprite);

		return result;
	}
}
