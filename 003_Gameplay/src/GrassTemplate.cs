/*
 * Builds the visual and audio parts of a single Grass model: one sprite whose position and layer
 * depth are bound to the grass position, and one sound emitter holding a click sound effect. The
 * Grass must be set through SetGrass before building. The grass receives the built sprite, and its
 * Grown event is wired to a handler that is given the sprite, emitter and sound effect.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Audio;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;

#endregion

/// <summary>Represents the template of a level's Grass. All Products must be grown there.</summary>
internal sealed partial class GrassTemplate : GameObjectTemplate<TemplatedGameObject>
{
	/// <summary>
	/// Read once at the start of BuildGameObject, so it must be set before the template is built.
	/// </summary>
	private Grass _grass;

	public Grass GetGrass()
	{
		return _grass;
	}

	public void SetGrass(Grass grass)
	{
		_grass = grass;
	}

	/// <summary>Builds the grass.</summary>
	/// <param name="target">The target.</param>
	/// <param name="resolver">The resolver.</param>
	/// <returns>The list of disposable objects.</returns>
	[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
// ReSharper disable once FunctionComplexityOverflow
	protected override IEnumerable<IDisposable> BuildGameObject(TemplatedGameObject target, IInstanceResolver resolver)
	{
		Grass grass = GetGrass();

		var disposableObjects = new List<IDisposable>();
		var contentService = resolver.Resolve<IContentService>();
		var grassTexture = contentService.Load<SpriteSheet>("Grass");
		var sprite = resolver.Resolve<ImageSprite, SpriteSheet>(grassTexture);
		sprite.LayerId = SpriteLayerId.Grass;
		// The depth is derived from the position, so it follows the grass whenever its position
		// changes. The converter is disposed together with the sprite.
		var layerDepthConverter = new LambdaConverter<Vector2, float>(PositionToLayerDepthConverter.TransformValueForFullDepth);
		sprite.SetBinding(Sprite.LayerDepthProperty, grass, Grass.PositionProperty, layerDepthConverter);
		disposableObjects.Add(layerDepthConverter);
		disposableObjects.Add(sprite);
		sprite.SetBinding(Sprite.PositionProperty, grass, Grass.PositionProperty);
		target.Functionalities.Add(sprite);
		// Hands the bound sprite back to the model so the grass can reach its own visual.
		grass.SetSprite(sprite);

		// associate sound
		var soundEmitter = resolver.Resolve<SoundEmitter>();
		target.Functionalities.Add(soundEmitter);
		disposableObjects.Add(soundEmitter);

		// Retrieve from the content service
		var clickSecondSound = contentService.Load<Sound>("10_Click_Sound_0_00.wav");
		var soundEffect = new SoundEffect(clickSecondSound);

		soundEmitter.Children.Add(soundEffect);

		disposableObjects.Add(soundEffect);

		// The handler closes over the sprite, emitter and sound effect created in this call.
		grass.Grown += (sender, e) => OnGrassGrown(sprite, soundEmitter, soundEffect);
		return disposableObjects;
	}
}
