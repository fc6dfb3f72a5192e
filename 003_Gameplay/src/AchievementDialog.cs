/*
 * Builds a dialog for one achievement: a dimmed full-screen background button holds a 500 by 350
 * panel, and six helper methods add the title, description, icon, earned date, score and a
 * tap-to-continue prompt to it. Every helper reads the achievement stored through SetAchievement,
 * so that value must be set before the template is built. The description, earned date and its
 * visibility are bound to the achievement's IsEarned and EarnedDateTime properties rather than
 * copied once. Each created control, container and converter goes into one list, which
 * BuildGameObject returns as the dialog's disposables.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.Content;
using Dalvetra.FarmFrenzy2.Gameplay.XBoxLiveServices;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.Collections;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;

#endregion

/// <summary>Represents the dialog which shows an achievement.</summary>
internal sealed partial class AchievementDialog : GameObjectTemplate<Dialog>
{
	/// <summary>
	/// Read by every Build helper through GetAchievement().Id, so a null value here makes building
	/// throw a NullReferenceException.
	/// </summary>
	private AchievementInfo _achievement;

	public AchievementInfo GetAchievement()
	{
		return _achievement;
	}

	public void SetAchievement(AchievementInfo achievement)
	{
		_achievement = achievement;
	}

	/// <summary>Builds the dialog.</summary>
	/// <param name="target">The target.</param>
	/// <param name="resolver">The resolver.</param>
	/// <returns>The list of disposable objects.</returns>
	protected override IEnumerable<IDisposable> BuildGameObject(Dialog target, IInstanceResolver resolver)
	{
		var disposableObjects = new List<IDisposable>();

		var backgroundTemplate = new ButtonTemplate();
		backgroundTemplate.Skin = new SpriteSheetSkin(StringTable.GetString(-144775627), 800, 480);
		Button background = backgroundTemplate.Build(resolver);
		background.Name = StringTable.GetString(-144775678);
		// Scaling the sprite to 800 by 480 and tinting it black at half alpha dims everything
		// behind the dialog.
		background.SkinSprite.Scale = new Vector2(800f, 480f);
		background.SkinSprite.Color = new Color(0f, 0f, 0f, 0.5f);
		background.LayerDepth = 0.5f;
		background.Position = new Vector2(0f, 0f);
		background.LayerId = SpriteLayerId.Dialog;
		// The handler receives the dialog itself, not the background, so the click acts on the
		// whole dialog.
		background.Click += (sender, e) => OnBackgroundClick(target);
		// Adds a gamepad Back key-press gesture to the background, alongside the click handler
		// above.
		background.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
		background.VerticalAlignment = Alignment.Center;
		background.HorizontalAlignment = Alignment.Center;
		target.Children.Add(background);
		disposableObjects.Add(background);

		var panelTemplate = new CanvasTemplate();
		panelTemplate.Skin = new SpriteSheetSkin(StringTable.GetString(-144773943), 500, 350);
		Canvas panel = panelTemplate.Build<Canvas>(resolver);
		disposableObjects.Add(panel);
		// The panel is a child of the background, so it follows the background's centered
		// placement.
		background.Children.Add(panel);

		// Each helper adds its controls to the panel in this order and appends them to the same
		// list.
		BuildTitle(panel, resolver, disposableObjects);
		BuildDescription(panel, resolver, disposableObjects);
		BuildIcon(panel, resolver, disposableObjects);
		BuildEarnedDate(panel, resolver, disposableObjects);
		BuildScore(panel, resolver, disposableObjects);
		BuildTapToContinue(panel, resolver, disposableObjects);
		return disposableObjects;
	}

	private static void BuildTapToContinue([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposableObjects)
	{
		var labelTemplate = new LabelTemplate();
		labelTemplate.Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)));
		Label label = labelTemplate.Build<Label>(resolver);
		label.Color = Color.Gold;
		label.Text.Append(GlobalResources.TapToContinue);
		// The left margin centres the text in the 500-wide panel. For example, a text width of 120
		// gives a left margin of 190, so the text spans 190 to 310 around the midpoint 250.
		label.Margin = new Thickness(250f - label.TextSize.X / 2f, 300f, 0f, 0f);
		label.MaxSize = new Vector2(460f, float.NaN);
		disposableObjects.Add(label);
		parent.Children.Add(label);
	}

	private void BuildIcon([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposableObjects)
	{
		var containerTemplate = new CanvasTemplate();
		Canvas container = containerTemplate.Build<Canvas>(resolver);
		container.Margin = new Thickness(0f, 25f, 0f, 0f);
		container.Size = new Vector2(150f, 250f);
		container.VerticalAlignment = Alignment.Center;
		container.HorizontalAlignment = Alignment.Center;

		// The achievement Id is cast to int and formatted with the invariant culture, so the
		// sprite name does not change with the user's locale.
		string iconName = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(-144769724), (int)GetAchievement().Id);
		var iconTemplate = new CanvasTemplate();
		iconTemplate.Skin = new SpriteSheetSkin(iconName, StringTable.GetString(-144769697));
		Canvas icon = iconTemplate.Build<Canvas>(resolver);
		icon.Margin = new Thickness(200f, 0f);
		disposableObjects.Add(icon);
		container.Children.Add(icon);

		disposableObjects.Add(container);
		parent.Children.Add(container);
	}

	private void BuildDescription([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposableObjects)
	{
		var containerTemplate = new CanvasTemplate();
		Canvas container = containerTemplate.Build<Canvas>(resolver);
		container.Margin = new Thickness(150f, 25f, 0f, 0f);
		container.Size = new Vector2(350f, 250f);
		container.HorizontalAlignment = Alignment.Center;
		container.VerticalAlignment = Alignment.Center;

		// This key alone selects the description that is shown while the achievement is not yet
		// earned.
		string achievementKey = Convert.ToString(GetAchievement().Id, CultureInfo.InvariantCulture);

		var hiddenTextTemplate = new StaticTextTemplate();
		hiddenTextTemplate.Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)));
		hiddenTextTemplate.Text = GlobalResources.ResourceManager.GetString(achievementKey, GlobalResources.Culture);
		hiddenTextTemplate.Width = 300f;
		VerticalStackPanel hiddenText = hiddenTextTemplate.Build(resolver);
		hiddenText.HorizontalAlignment = Alignment.Center;
		// The converter inverts IsEarned, so this text is visible only while the achievement is
		// unearned. The earned text below is visible in the opposite case, so exactly one of the
		// two shows.
		hiddenText.SetBinding(Control.VisibilityProperty, GetAchievement(), AchievementInfo.IsEarnedProperty, (Func<bool, bool>)(isEarned => !isEarned));
		disposableObjects.Add(hiddenText);
		container.Children.Add(hiddenText);

		var earnedTextTemplate = new StaticTextTemplate();
		earnedTextTemplate.Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)));
		// The key is the same Id text with a suffix appended, which selects a different resource
		// for the earned state.
		earnedTextTemplate.Text = GlobalResources.ResourceManager.GetString(Convert.ToString(GetAchievement().Id, CultureInfo.InvariantCulture) + StringTable.GetString(-144792923), GlobalResources.Culture);
		earnedTextTemplate.Width = 300f;
		VerticalStackPanel earnedText = earnedTextTemplate.Build(resolver);
		earnedText.HorizontalAlignment = Alignment.Center;
		earnedText.SetBinding(Control.VisibilityProperty, GetAchievement(), AchievementInfo.IsEarnedProperty);
		disposableObjects.Add(earnedText);
		container.Children.Add(earnedText);

		disposableObjects.Add(container);
		parent.Children.Add(container);
	}

	private void BuildEarnedDate([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposableObjects)
	{
		var containerTemplate = new CanvasTemplate();
		Canvas container = containerTemplate.Build<Canvas>(resolver);
		// The earned date and the score share this margin and size, so they sit on the same row at
		// a top offset of 255. They differ only in horizontal alignment, Far here and Near for the
		// score.
		container.Margin = new Thickness(10f, 255f, 10f, 0f);
		container.Size = new Vector2(480f, 30f);
		container.HorizontalAlignment = Alignment.Far;
		container.VerticalAlignment = Alignment.Center;

		var labelTemplate = new LabelTemplate();
		labelTemplate.Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)));
		Label dateLabel = labelTemplate.Build<Label>(resolver);

		// ToShortDateString uses the current culture, unlike the invariant-culture keys used
		// elsewhere in this class.
		var dateConverter = new ValueToStringConverter<DateTime>((builder, date) => builder.Append(date.ToShortDateString()));
		// The converter's input follows EarnedDateTime. The label below takes its output, so the
		// shown date changes when the earned time does.
		dateConverter.SetBinding(ValueConverterBase<DateTime, ObservableStringBuilder>.InputValueProperty, GetAchievement(), AchievementInfo.EarnedDateTimeProperty);
		disposableObjects.Add(dateConverter);

		dateLabel.SetBinding(Label.TextProperty, dateConverter, ValueConverterBase<DateTime, ObservableStringBuilder>.OutputValueProperty);
		// The date is shown only once the achievement is earned.
		dateLabel.SetBinding(Control.VisibilityProperty, GetAchievement(), AchievementInfo.IsEarnedProperty);
		disposableObjects.Add(dateLabel);
		container.Children.Add(dateLabel);

		disposableObjects.Add(container);
		parent.Children.Add(container);
	}

	private void BuildScore([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposableObjects)
	{
		var containerTemplate = new CanvasTemplate();
		Canvas container = containerTemplate.Build<Canvas>(resolver);
		container.Margin = new Thickness(10f, 255f, 10f, 0f);
		container.Size = new Vector2(480f, 30f);
		container.HorizontalAlignment = Alignment.Near;
		container.VerticalAlignment = Alignment.Center;

		var labelTemplate = new LabelTemplate();
		labelTemplate.Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)));
		Label scoreLabel = labelTemplate.Build<Label>(resolver);

		// If the resource lookup returns null, concatenation still yields the prefix alone.
		string score = GlobalResources.ScorePrefix + GlobalResources.ResourceManager.GetString(Convert.ToString(GetAchievement().Id, CultureInfo.InvariantCulture) + StringTable.GetString(-144771593), GlobalResources.Culture);
		if (!string.IsNullOrEmpty(score))
		{
			scoreLabel.Text.Append(score);
		}
		disposableObjects.Add(scoreLabel);
		container.Children.Add(scoreLabel);

		disposableObjects.Add(container);
		parent.Children.Add(container);
	}

	private void BuildTitle([NotNull] GameObject parent, [NotNull] IInstanceResolver resolver, [NotNull] ICollection<IDisposable> disposableObjects)
	{
		var containerTemplate = new CanvasTemplate();
		Canvas container = containerTemplate.Build<Canvas>(resolver);
		container.Margin = new Thickness(10f, 10f, 10f, 0f);
		container.Size = new Vector2(480f, 30f);
		container.HorizontalAlignment = Alignment.Center;
		container.VerticalAlignment = Alignment.Center;

		var labelTemplate = new LabelTemplate();
		labelTemplate.Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144)));
		labelTemplate.Color = Color.Yellow;
		Label titleLabel = labelTemplate.Build<Label>(resolver);

		// ResourceManager.GetString returns null when no resource matches, and in that case the
		// title label is left empty.
		string title = GlobalResources.ResourceManager.GetString(Convert.ToString(GetAchievement().Id, CultureInfo.InvariantCulture) + StringTable.GetString(-144792910), GlobalResources.Culture);
		if (!string.IsNullOrEmpty(title))
		{
			titleLabel.Text.Append(title);
		}
		disposableObjects.Add(titleLabel);
		container.Children.Add(titleLabel);

		disposableObjects.Add(container);
		parent.Children.Add(container);
	}
}
