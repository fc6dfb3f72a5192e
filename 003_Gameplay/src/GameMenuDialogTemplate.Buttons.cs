using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Level;

internal sealed partial class GameMenuDialogTemplate
{
	/// <summary>
	/// Gets or sets the level the menu pauses and leaves; set it before the build.
	/// </summary>
	[NotNull]
	public GameLevel Level
	{
		get { return _level; }
		set { _level = value; }
	}

	/// <summary>
	/// Builds a captioned button in a row of a button column: rows start 60 from the top of the
	/// window and are 110 apart, and the button is centred in the 360-wide column.
	/// </summary>
	[NotNull]
	private static Button createButtons(int row, [NotNull] Canvas column, [NotNull] string text, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> result)
	{
		var button = new ButtonTemplate
		{
			Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 290, 55),
			ClickSound = StringTable.GetString(-144775260)
		}.Build<Button>(instanceResolver);
		button.Name = text;
		button.Margin = new Thickness(35, 60 + row * 110, 0, 0);
		button.LayerId = SpriteLayerId.Dialog;

		var label = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) }.Build<Label>(instanceResolver);
		label.Text.Append(text);
		label.MaxSize = new Vector2(270, float.NaN);
		label.HorizontalAlignment = Alignment.Center;
		label.VerticalAlignment = Alignment.Center;

		result.Add(button);
		result.Add(label);
		button.Children.Add(label);
		column.Children.Add(button);
		return button;
	}
}
