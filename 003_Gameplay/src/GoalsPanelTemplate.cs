/*
 * Builds the in-level HUD on an 800×480 UI canvas: a button, one entry per level goal, and a
 * playtime timer with clock icons and a target-time label. SetLevelGoals and SetGameLevel must
 * both be called before building, because the goal loop reads the goals and every timer binding
 * reads the game level. The timer parts are bound to GameLevel.PlaytimeProperty through
 * converters, so they follow playtime. The clocks and label appear only while playtime is under
 * the gold or silver time, and all created objects are returned as disposables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Dalvetra.FarmFrenzy2.Gameplay;
using Dalvetra.FarmFrenzy2.Gameplay.GameUI;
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

/// <summary>
/// Template of the level goals indicator.
/// </summary>
internal sealed class GoalsPanelTemplate : GameObjectTemplate<Control>
{
    /// <summary>
    /// Goals of the level.
    /// </summary>
    private LevelGoals levelGoals;

    /// <summary>
    /// Current game level.
    /// </summary>
    private GameLevel gameLevel;

    /// <summary>
    /// Gets the goals of the level.
    /// </summary>
    /// <returns>Goals of the level.</returns>
    public LevelGoals GetLevelGoals()
    {
        return this.levelGoals;
    }

    /// <summary>
    /// Sets the goals of the level.
    /// </summary>
    /// <param name="value">Goals of the level.</param>
    public void SetLevelGoals(LevelGoals value)
    {
        this.levelGoals = value;
    }

    /// <summary>
    /// Gets the current game level.
    /// </summary>
    /// <returns>Current game level.</returns>
    public GameLevel GetGameLevel()
    {
        return this.gameLevel;
    }

    /// <summary>
    /// Sets the current game level.
    /// </summary>
    /// <param name="value">Current game level.</param>
    public void SetGameLevel(GameLevel value)
    {
        this.gameLevel = value;
    }

    /// <summary>
    /// Constructs an instance.
    /// </summary>
    [NotNull]
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "As designed.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "As designed.")]
    protected override IEnumerable<IDisposable> BuildGameObject([NotNull] Control parent, [NotNull] IInstanceResolver serviceLocator)
    {
        List<IDisposable> disposables = new List<IDisposable>();

        // The canvas is anchored to the end on both axes. Later items use absolute positions
        // inside it, such as (615, 447) for the timer background.
        Canvas canvas1 = new CanvasTemplate().Build<Canvas>(serviceLocator);
        canvas1.LayerDepth = 0;
        canvas1.LayerId = SpriteLayerId.UI;
        canvas1.Size = new Vector2(800, 480);
        canvas1.Position = new Vector2(0, 0);
        canvas1.HorizontalAlignment = Alignment.End;
        canvas1.VerticalAlignment = Alignment.End;

        // Функциональность - кнопка нажатия на UI:
        Button pause = new ButtonTemplate
        {
            Skin = new SpriteSheetSkin("Patterns/!ALL/!ALL/buttons"),
            ClickSound = "Sounds/UI/button_push",
        }.Build<Button>(serviceLocator);
        pause.Name = "aaaaa";
        pause.Margin = new Thickness(0, 0);
        pause.Size = new Vector2(197, 98);
        // Clicking this button calls OnClickPause, which calls GameLevel.PassTutor.
        pause.Click += this.OnClickPause;

        // Положение конварса:
        parent.Children.Add(canvas1);

        // Положение кнопки на конвасе:
        canvas1.Children.Add(pause);

        disposables.Add(pause);
        disposables.Add(canvas1);

        // These two template instances are reused for every goal. Each pass sets LevelGoal and
        // PositionNumber on the shared instance just before Build, so each built control reflects
        // the values set for its own goal.
        GoalTemplate goaltemp = new GoalTemplate();
        MoneyGoalTemplate moneygoaltemp = new MoneyGoalTemplate();
        int positionId = 0;
        foreach (LevelGoal goal in this.GetLevelGoals().Goals)
        {
            GoalTemplate template;
            // Money goals do not advance positionId, so only the other goals get consecutive
            // slots. For goals [A, Money, B]: A raises positionId to 1 and gets PositionNumber 0,
            // Money keeps 1 and also gets 0, and B raises it to 2 and gets 1. A money goal listed
            // first gets PositionNumber -1.
            if ((goal as MoneyGoal) != null)
            {
                template = moneygoaltemp;
            }
            else
            {
                template = goaltemp;
                positionId++;
            }

            template.LevelGoal = goal;
            template.PositionNumber = positionId - 1;
            GameObject control = template.Build(serviceLocator);
            canvas1.Children.Add(control);
            disposables.Add(control);
        }

        IContentService contentService = serviceLocator.Resolve<IContentService>();

        // This is the background of the timer. It is added to the canvas as a functionality rather
        // than a child, as are both clock sprites below.
        SpriteSheet timerSprite = contentService.Load<SpriteSheet>("Patterns/Gameplay/UI/PlayBG");
        ImageSprite timerSpriteSprite = serviceLocator.Resolve<ImageSprite, SpriteSheet>(timerSprite);
        timerSpriteSprite.LayerId = SpriteLayerId.UI;
        timerSpriteSprite.LayerDepth = 1f;
        timerSpriteSprite.Scale = new Vector2(1.2f, 1.2f);
        timerSpriteSprite.Position = new Vector2(615, 447);
        disposables.Add(timerSpriteSprite);
        canvas1.Functionalities.Add(timerSpriteSprite);

        // One label template builds both the timer label and the threshold label, so both share
        // this font skin.
        LabelTemplate labelTemplate = new LabelTemplate
        {
            Skin = new FontSkin("Font/Gameplay/behind_bars"),
        };
        Label label0 = labelTemplate.Build<Label>(serviceLocator);
        label0.Color = new Color(248, 255, 45);
        label0.AutoSize = true;
        label0.Position = new Vector2(647, 445);
        label0.LayerDepth = 1;
        label0.LayerId = SpriteLayerId.UI;
        label0.Scale = new Vector2(1.2f, 1.2f);
        // Playtime feeds this converter's input, TimeSpanConverter writes the formatted text to
        // its output, and label0's Text is bound to that output, so the timer text follows
        // playtime.
        ValueToStringConverter<TimeSpan> minutefix = new ValueToStringConverter<TimeSpan>(TimeSpanConverter);

        minutefix.SetBinding<TimeSpan>(ValueConverterBase<TimeSpan, ObservableStringBuilder>.InputValueProperty, this.GetGameLevel(), GameLevel.PlaytimeProperty);

        label0.SetBinding<ObservableStringBuilder>(Label.TextProperty, minutefix, ValueConverterBase<TimeSpan, ObservableStringBuilder>.OutputValueProperty);
        canvas1.Children.Add(label0);
        disposables.Add(label0);
        disposables.Add(minutefix);

        SpriteSheet goldClock = contentService.Load<SpriteSheet>("Patterns/Gameplay/UI/ClockGold");
        ImageSprite goldClockSprite = serviceLocator.Resolve<ImageSprite, SpriteSheet>(goldClock);
        goldClockSprite.LayerId = SpriteLayerId.UI;
        goldClockSprite.LayerDepth = 0.5f;
        goldClockSprite.Scale = new Vector2(1.2f, 1.2f);
        goldClockSprite.Position = new Vector2(711, 443);
        disposables.Add(goldClockSprite);
        canvas1.Functionalities.Add(goldClockSprite);

        // The gold clock is visible only while playtime is strictly below the gold time. At
        // exactly the gold time it hides.
        LambdaConverter<TimeSpan, bool> oneAndHalfConverter = new LambdaConverter<TimeSpan, bool>(x => x < this.GetGameLevel().LevelGoals.GetGoldTime());
        oneAndHalfConverter.SetBinding<TimeSpan>(ValueConverterBase<TimeSpan, bool>.InputValueProperty, this.GetGameLevel(), GameLevel.PlaytimeProperty);
        goldClockSprite.SetBinding<bool>(Drawable.VisibilityProperty, oneAndHalfConverter, ValueConverterBase<TimeSpan, bool>.OutputValueProperty);
        disposables.Add(oneAndHalfConverter);

        SpriteSheet normalClock = contentService.Load<SpriteSheet>("Patterns/Gameplay/UI/Clock");
        ImageSprite normalClockSprite = serviceLocator.Resolve<ImageSprite, SpriteSheet>(normalClock);
        normalClockSprite.LayerId = SpriteLayerId.UI;
        normalClockSprite.LayerDepth = 0.4f;
        normalClockSprite.Scale = new Vector2(1.2f, 1.2f);
        normalClockSprite.Position = new Vector2(711, 443);
        disposables.Add(normalClockSprite);
        canvas1.Functionalities.Add(normalClockSprite);

        // The normal clock is visible while playtime is below the silver time. It shares the gold
        // clock's position, so while playtime is under both thresholds both are visible and only
        // their LayerDepth (0.5 versus 0.4) separates them.
        LambdaConverter<TimeSpan, bool> oneTimeConverter = new LambdaConverter<TimeSpan, bool>(x => x < this.GetGameLevel().LevelGoals.GetSilverTime());
        oneTimeConverter.SetBinding<TimeSpan>(ValueConverterBase<TimeSpan, bool>.InputValueProperty, this.GetGameLevel(), GameLevel.PlaytimeProperty);
        normalClockSprite.SetBinding<bool>(Drawable.VisibilityProperty, oneTimeConverter, ValueConverterBase<TimeSpan, bool>.OutputValueProperty);
        disposables.Add(oneTimeConverter);

        Label label = labelTemplate.Build<Label>(serviceLocator);
        label.Color = Color.White;
        label.AutoSize = true;
        label.Position = new Vector2(728, 445);
        label.LayerDepth = 1;
        label.LayerId = SpriteLayerId.UI;
        canvas1.Children.Add(label);
        disposables.Add(label);

        // The label is visible while playtime is under either the gold time or the silver time.
        // Past both, it hides, which is also the case where TextNothinger writes nothing.
        LambdaConverter<TimeSpan, bool> textConverter = new LambdaConverter<TimeSpan, bool>(x => this.OneTimeVisibilityConverter(x) || this.TwoAndHalfVisibilityConverter(x));
        textConverter.SetBinding<TimeSpan>(ValueConverterBase<TimeSpan, bool>.InputValueProperty, this.GetGameLevel(), GameLevel.PlaytimeProperty);
        label.SetBinding<bool>(Control.VisibilityProperty, textConverter, ValueConverterBase<TimeSpan, bool>.OutputValueProperty);
        disposables.Add(textConverter);

        // The label's text comes from TextNothinger, which picks which threshold to display from
        // the current playtime.
        ValueToStringConverter<TimeSpan> minutefix1 = new ValueToStringConverter<TimeSpan>(TextNothinger);
        minutefix1.SetBinding<TimeSpan>(ValueConverterBase<TimeSpan, ObservableStringBuilder>.InputValueProperty, this.GetGameLevel(), GameLevel.PlaytimeProperty);
        label.SetBinding<ObservableStringBuilder>(Label.TextProperty, minutefix1, ValueConverterBase<TimeSpan, ObservableStringBuilder>.OutputValueProperty);
        disposables.Add(minutefix1);
        return disposables;
    }
    
    /// <summary>
    /// Rebuild time into string.
    /// </summary>
    /// <param name="str">String for writing</param>
    /// <param name="input">Input time</param>
    static void TimeSpanConverter([NotNull] ObservableStringBuilder str, TimeSpan input)
    {
        // Only the Minutes and Seconds components are used, each padded to two digits. For
        // example, 3 min 7 s gives "03:07". Hours are dropped, so 1 h 2 min 5 s gives "02:05".
        if (input.Minutes < 10)
        {
            ////The 0 for (01-09)
            str.Append('0');
        }
        
        str.Append(input.Minutes);        
        str.Append(':');
        if (input.Seconds < 10)
        {
            ////The 0 for (:01-:09)
            str.Append('0');
        }
        
        str.Append(input.Seconds);
    }

    /// <summary>
    /// Visibility of text nothings.
    /// </summary>
    /// <param name="input">Play time</param>
    /// <returns>Visibility of text</returns>
    bool TwoAndHalfVisibilityConverter(TimeSpan input)
    {
        // This compares against the silver time, not the gold time. OR-ed with
        // OneTimeVisibilityConverter, it decides whether the threshold label is shown.
        return input < this.GetGameLevel().LevelGoals.GetSilverTime();
    }

    /// <summary>
    /// Visibility of text nothings.
    /// </summary>
    /// <param name="input">Play time</param>
    /// <returns>Visibility of text</returns>
    bool OneTimeVisibilityConverter(TimeSpan input)
    {
        // This compares against the gold time; strictly below it counts as visible.
        return input < this.GetGameLevel().LevelGoals.GetGoldTime();
    }

    /// <summary>
    /// A time take away to "empty sheet" for new time.
    /// </summary>
    /// <param name="isIT">Converter to UI sublabel about speed lvl</param>
    /// <param name="playtime"> string for rebuilding</param>
    [NotNull]
    void TextNothinger([NotNull] ObservableStringBuilder isIT, TimeSpan playtime)
    {
        // Shows the gold time while it can still be beaten, otherwise the silver time; past both
        // it appends nothing. With gold 2:00 and silver 3:00, playtime 1:30 shows "02:00", exactly
        // 2:00 shows "03:00", and 3:10 appends nothing.
        if (playtime < this.GetGameLevel().LevelGoals.GetGoldTime())
        {
            TimeSpanConverter(isIT, this.GetGameLevel().LevelGoals.GetGoldTime());
        }
        else if (playtime < this.GetGameLevel().LevelGoals.GetSilverTime())
        {
            TimeSpanConverter(isIT, this.GetGameLevel().LevelGoals.GetSilverTime());
        }
    }

    /// <summary>
    /// Handles click event on pause button (activate in Gameplay).
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">Event arguments.</param>
    void OnClickPause(object sender, EventArgs e)
    {
        // The click handler only calls PassTutor on the current level, so SetGameLevel must have
        // been given a non-null level before any click.
        this.GetGameLevel().PassTutor();
    }
}
