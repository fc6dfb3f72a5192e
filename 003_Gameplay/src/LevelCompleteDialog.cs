/*
 * Builds the level-complete dialog: a dimmed full-screen tap panel, a background canvas with
 * captions and icons, four labels bound to the model's coins, time, bonus and bank values, and
 * gold and silver badges whose visibility follows the model. BuildGameObject calls
 * CreateBackground first, which also calls CreateIcons, because every later label and badge is
 * attached to the canvas it returns. CreateUnderground then adds the badges. Each control, sprite
 * and converter goes into one disposables list that is handed back to the caller. The model is
 * read through GetModel while building, so SetModel is expected to run before the dialog is built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.Level;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.Content;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Render.Assets;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

sealed partial class LevelCompleteDialog: GameObjectTemplate<Dialog>
{
	/// <summary>
	/// Source object for every binding made during build. Bindings receive the instance current at
	/// build time, so replacing it later does not redirect existing bindings.
	/// </summary>
	LevelCompleteDialogModel model;

	public LevelCompleteDialogModel GetModel()
	{
		return model;
	}

	public void SetModel (LevelCompleteDialogModel value)
	{
		model = value;
	}

	/// <summary>
	/// The created objects are not disposed here; they are collected and returned so the caller can
	/// dispose them with the dialog.
	/// </summary>
	[SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
	protected override IEnumerable<IDisposable> BuildGameObject(Dialog result, IInstanceResolver resolver)
	{
		// LabelSet holds the four value labels. Its GetPosition and GetBankPosition methods act as
		// binding converters that map a bound value to a position, so a label moves whenever its
		// value changes.
		var labels = new LabelSet();
		var disposables = new List<IDisposable>();

		// The background must exist first because it is the parent for the badges and for every
		// value label below.
		var background = CreateBackground(result, resolver, disposables, GetModel());
		CreateUnderground(resolver, disposables, background, GetModel());

		// One template is shared by all four value labels; each Build call yields a separate Label
		// with the same font skin.
		var template = new LabelTemplate() { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144775234))) };

		labels.CoinsLabel = template.Build<Label>(resolver);
		labels.CoinsLabel.Scale = new Vector2(1.5f, 1.5f);
		labels.CoinsLabel.Text.Append(StringTable.GetString(-144776805));
		// The float is cast to int, which truncates toward zero: 12.9 shows as "12" and -2.7 as
		// "-2".
		var coinsConverter = new ValueToStringConverter<float>((sb, count) => sb.Append((int)count));
		labels.CoinsLabel.SetBinding(
			Label.TextProperty,
			GetModel(),
			LevelCompleteDialogModel.CurrentCoinsProperty,
			coinsConverter);
		// Position is bound to the same property as the text, so each coin update both rewrites
		// and relocates the label.
		labels.CoinsLabel.SetBinding(
			Control.PositionProperty,
			GetModel(),
			LevelCompleteDialogModel.CurrentCoinsProperty,
			new Func<float, Vector2>(labels.GetPosition));
		disposables.Add(coinsConverter);
		background.Children.Add(labels.CoinsLabel);
		disposables.Add(labels.CoinsLabel);

		labels.TimeLabel = template.Build<Label>(resolver);
		labels.TimeLabel.Scale = new Vector2(1.5f, 1.5f);
		labels.CoinsLabel.Text.Append(StringTable.GetString(-144776805));
		// Only the Minutes and Seconds components are formatted, each in the range 0–59. For 1 h 2
		// min 5 s the values passed are 2 and 5, and the hour is dropped. The invariant culture
		// keeps the output the same on every device locale.
		var timeConverter = new ValueToStringConverter<TimeSpan>((sb, timespan) => sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, StringTable.GetString(-144773444), timespan.Minutes, timespan.Seconds));
		labels.TimeLabel.SetBinding(
			Label.TextProperty,
		    GetModel(),
		    LevelCompleteDialogModel.TimeProperty,
			timeConverter);
		labels.TimeLabel.SetBinding(
			Control.PositionProperty,
			GetModel(),
			LevelCompleteDialogModel.TimeProperty,
			new Func<TimeSpan, Vector2>(labels.GetPosition));
		disposables.Add(timeConverter);
		background.Children.Add(labels.TimeLabel);
		disposables.Add(labels.TimeLabel);

		labels.BonusLabel = template.Build<Label>(resolver);
		labels.BonusLabel.Scale = new Vector2(1.5f, 1.5f);
		labels.CoinsLabel.Text.Append(StringTable.GetString(-144776805));
		// The bonus count is appended as a plain integer with no formatting.
		var bonusConverter = new ValueToStringConverter<int>((sb, bonuscount) => sb.Append(bonuscount));
		disposables.Add(bonusConverter);
		labels.BonusLabel.SetBinding(
			Label.TextProperty,
		    GetModel(),
		    LevelCompleteDialogModel.BonusProperty,
			bonusConverter);
		labels.BonusLabel.SetBinding(
			Control.PositionProperty,
			GetModel(),
			LevelCompleteDialogModel.BonusProperty,
			new Func<int, Vector2>(labels.GetPosition));
		background.Children.Add(labels.BonusLabel);
		disposables.Add(labels.BonusLabel);

		labels.BankLabel = template.Build<Label>(resolver);
		labels.BankLabel.Scale = new Vector2(1.5f, 1.5f);
		labels.CoinsLabel.Text.Append(StringTable.GetString(-144776805));
		// The bank float is formatted with the invariant culture, so the decimal separator does
		// not change with the device locale.
		var bankConverter = new ValueToStringConverter<float>((sb, count) => sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, StringTable.GetString(-144771115), count));
		disposables.Add(bankConverter);
		labels.BankLabel.SetBinding(
			Label.TextProperty,
		    GetModel(),
			LevelCompleteDialogModel.CurrentBankProperty,
			bankConverter);
		// Bank uses GetBankPosition rather than GetPosition, so its placement rule differs from
		// the other three labels.
		labels.BankLabel.SetBinding(
			Control.PositionProperty,
			GetModel(),
			LevelCompleteDialogModel.CurrentBankProperty,
			new Func<float, Vector2>(labels.GetBankPosition));
		background.Children.Add(labels.BankLabel);
		disposables.Add(labels.BankLabel);
		// The caller owns every object in this list and is responsible for disposing it.
		return disposables;
	}

	/// <summary>
	/// Both badge canvases sit at the same spot, (165, 330), at double scale. Which one appears
	/// depends only on the two model flags bound at the end of this method.
	/// </summary>
	static void CreateUnderground([NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables, [NotNull] GameObject parent, [NotNull] DependencyObject model)
	{
		var template = new CanvasTemplate() { Skin = new SpriteSheetSkin(StringTable.GetString(-144771465)) };

		var gold = template.Build<Canvas>(resolver);
		gold.Position = new Vector2(165, 330);
		gold.Scale = new Vector2(2, 2);
		// Starts hidden so nothing shows before the visibility binding delivers a value.
		gold.Visibility = false;
		parent.Children.Add(gold);
		disposables.Add(gold);

		template.Skin = new SpriteSheetSkin(StringTable.GetString(-144771508));
		var silver = template.Build<Canvas>(resolver);
		silver.Position = new Vector2(165, 330);
		silver.Scale = new Vector2(2, 2);
		silver.Visibility = false;
		parent.Children.Add(silver);
		disposables.Add(silver);

		var labelTemplate = new LabelTemplate() { Skin = new FontSkin(
			LocalizationHelper.Localize(StringTable.GetString(-144776144))
		) };

		var goldLabel = labelTemplate.Build<Label>(resolver);
		goldLabel.Text.Append(GlobalResources.Gold);
		goldLabel.Scale = new Vector2(1.5f, 1.5f);
		// Centres the caption on x = 96 inside the badge by subtracting half of the scaled text
		// width. For a text width of 40, the margin is 96 − 1.5·40/2 = 66. TextSize is read after
		// the text is appended, so this order of steps matters.
		goldLabel.Margin = new Thickness(96 - (1.5f * goldLabel.TextSize.X / 2), 40);
		gold.Children.Add(goldLabel);
		disposables.Add(goldLabel);

		var silverLabel = labelTemplate.Build<Label>(resolver);
		silverLabel.Text.Append(GlobalResources.Silver);
		silverLabel.Scale = new Vector2(1.5f, 1.5f);
		silverLabel.Margin = new Thickness(96 - (1.5f * silverLabel.TextSize.X / 2), 40);
		silver.Children.Add(silverLabel);
		disposables.Add(silverLabel);

		// Bound last, once the badges and their captions are fully assembled.
		gold.SetBinding(Control.VisibilityProperty, model, LevelCompleteDialogModel.IsGoldAchievedProperty);
		silver.SetBinding(Control.VisibilityProperty, model, LevelCompleteDialogModel.IsSilverAchievedProperty);
	}

	/// <summary>
	/// Returns the inner background canvas, not the outer panel, because callers attach content to
	/// the canvas.
	/// </summary>
	[NotNull]
	static Canvas CreateBackground([NotNull] Dialog mainmenu, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables, [NotNull] LevelCompleteDialogModel model)
	{
		var contentService = resolver.Resolve<IContentService>();

		// A Button is used so the full-screen area raises Click. Its sprite is stretched to
		// 800×480 and tinted half-transparent black, which dims the game behind the dialog.
		var panel = new ButtonTemplate() {
			Skin = new SpriteSheetSkin(StringTable.GetString(-144775627), 800, 480)
		}.Build(resolver);

		panel.Name = StringTable.GetString(-144775678);
		panel.SkinSprite.Scale = new Vector2(800, 480);
		panel.SkinSprite.Color = new Color(0, 0, 0, 0.5f);
		panel.LayerDepth = 0;
		panel.LayerId = SpriteLayerId.Dialog;
		
		// The panel stays disabled until GoalsShowCompleted is true, so taps and Back are ignored
		// before then.
		panel.SetBinding(Control.EnabledProperty, model, LevelCompleteDialogModel.GoalsShowCompletedProperty);

		// Any tap on the dimmed area, or the Back gesture below, closes the dialog.
		panel.Click += (sender, args) => mainmenu.Close();
		panel.InputGestures.Add(new CYVEREX.Framework.Input.Gestures.GamepadKeyGesture(Microsoft.Xna.Framework.Input.Buttons.Back, CYVEREX.Framework.Input.Gestures.KeyGestureType.KeyPress));
		
		mainmenu.Children.Add(panel);
		disposables.Add(panel);

		// Layer depth 0.1 places this canvas over the dim panel, which is at depth 0, on the same
		// Dialog layer.
		var backgroundSkin = new CanvasTemplate() { Skin = new SpriteSheetSkin(StringTable.GetString(-144771161)) }.Build<Canvas>(
			resolver);
		backgroundSkin.Name = StringTable.GetString(-144771145);
		backgroundSkin.Position = new Vector2(140, 30);
		backgroundSkin.LayerDepth = 0.1f;
		backgroundSkin.LayerId = SpriteLayerId.Dialog;
		panel.Children.Add(backgroundSkin);
		disposables.Add(backgroundSkin);

		// Plain container for the tap-to-continue text, centred near the bottom of the background.
		var container = new Canvas() {
			Size = new Vector2(280, 80),
			HorizontalAlignment = Alignment.Center,
			VerticalAlignment = Alignment.Center,
			Position = new Vector2(345, 350),
		};
		disposables.Add(container);
		backgroundSkin.Children.Add(container);

		var complete = new StaticTextTemplate() {
			Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
			Text = GlobalResources.TapToContinue,
			Width = 300,
			Scale = new Vector2(1.3f, 1.3f)
		}.Build(resolver);
		complete.HorizontalAlignment = Alignment.Center;
		// Shares the panel's enabling flag, so the prompt appears exactly when closing becomes
		// possible.
		complete.SetBinding(Control.VisibilityProperty, model, LevelCompleteDialogModel.GoalsShowCompletedProperty);
		container.Children.Add(complete);
		disposables.Add(complete);

		var texttemplate = new LabelTemplate() { Skin = new FontSkin(
			LocalizationHelper.Localize(StringTable.GetString(-144776144))
		) };

		var levelScore = texttemplate.Build<Label>(resolver);
		levelScore.Text.Append(GlobalResources.LevelScore);
		levelScore.Scale = new Vector2(2f, 2f);
		// Centres the heading on x = 400 at scale 2. A text width of 100 gives x = 400 − 100 =
		// 300.
		levelScore.Position = new Vector2(400 - (2 * levelScore.TextSize.X / 2), 40);
		backgroundSkin.Children.Add(levelScore);
		disposables.Add(levelScore);

		var coins = texttemplate.Build<Label>(resolver);
		coins.Text.Append(GlobalResources.Coins);
		// Captions share x = 250, with rows at y 95, 150, 240 and 295. CreateIcons places its
		// icons on the same rows at x ≈ 200.
		coins.Position = new Vector2(250, 95);
		coins.Scale = new Vector2(1.5f, 1.5f);
		backgroundSkin.Children.Add(coins);
		disposables.Add(coins);

		var time = texttemplate.Build<Label>(resolver);
		time.Text.Append(GlobalResources.Time);
		time.Position = new Vector2(250, 150);
		time.Scale = new Vector2(1.5f, 1.5f);
		backgroundSkin.Children.Add(time);
		disposables.Add(time);

		var bonus = texttemplate.Build<Label>(resolver);
		bonus.Text.Append(GlobalResources.Bonus);
		bonus.Position = new Vector2(250, 240);
		bonus.Scale = new Vector2(1.5f, 1.5f);
		backgroundSkin.Children.Add(bonus);
		disposables.Add(bonus);

		var bank = texttemplate.Build<Label>(resolver);
		bank.Text.Append(GlobalResources.Bank);
		bank.Position = new Vector2(250, 295);
		bank.Scale = new Vector2(1.5f, 1.5f);
		backgroundSkin.Children.Add(bank);
		disposables.Add(bank);

		CreateIcons(resolver, disposables, backgroundSkin, contentService);
		return backgroundSkin;
	}

	/// <summary>
	/// Adds the row icons and a separator line to the background canvas. The line is a sprite
	/// functionality rather than a child control.
	/// </summary>
	static void CreateIcons([NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposables, [NotNull] GameObject parent, [NotNull] IContentService contentService)
	{
		var gold = new CanvasTemplate() { Skin = new SpriteSheetSkin(StringTable.GetString(-144771194), StringTable.GetString(-144771174)) }.Build<Canvas>(resolver);
		gold.Position = new Vector2(200, 92);
		parent.Children.Add(gold);
		disposables.Add(gold);

		var template = new CanvasTemplate() { Skin = new SpriteSheetSkin(StringTable.GetString(-144776437)) };

		var star = template.Build<Canvas>(resolver);
		star.Scale = new Vector2(1.3f, 1.3f);
		star.Position = new Vector2(200 + 5, 155);
		parent.Children.Add(star);
		disposables.Add(star);

		// Loads the same sheet identifier that the dim panel's skin uses.
		var spriteSheet = contentService.Load<SpriteSheet>(StringTable.GetString(-144775627));

		// Scaling the sprite to 400×3 turns it into a thin horizontal rule at y = 210, between the
		// time and bonus rows.
		var bar = resolver.Resolve<ImageSprite, SpriteSheet>(spriteSheet);
		bar.Color = new Color(209, 142, 59);
		bar.Position = new Vector2(200, 210);
		bar.Scale = new Vector2(400, 3);
		bar.LayerId = SpriteLayerId.Dialog;
		bar.LayerDepth = 0.6f;
		// The sprite is a functionality, not a child control, so its visibility is bound to the
		// parent's ActualVisibility. This makes it hide and show along with the canvas.
		bar.SetBinding(ImageSprite.VisibilityProperty, parent, Control.ActualVisibilityProperty);
		parent.Functionalities.Add(bar);
		disposables.Add(bar);

		template.Skin = new SpriteSheetSkin(StringTable.GetString(-144771091));
		var silver = template.Build<Canvas>(resolver);
		silver.Scale = new Vector2(1.2f, 1.2f);
		silver.Position = new Vector2(200 + 5, 240);
		parent.Children.Add(silver);
		disposables.Add(silver);
		
		template.Skin = new SpriteSheetSkin(StringTable.GetString(-144771135));
		var bronze = template.Build<Canvas>(resolver);
		bronze.Scale = new Vector2(1.2f, 1.2f);
		bronze.Position = new Vector2(200 + 5, 295);
		parent.Children.Add(bronze);
		disposables.Add(bronze);
	}

	sealed partial class LabelSet
	{
		/// <summary>
		/// Assigned one by one in BuildGameObject; the fields stay null until their Build call
		/// runs.
		/// </summary>
		public Label CoinsLabel;
		public Label TimeLabel;
		public Label BonusLabel;
		public Label BankLabel;
	}
}
