using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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

/// <summary>
/// Builds the achievements screen: a dimmed sign-in/connection overlay, the background, an OK
/// button, and an earned/unearned button pair plus a detail dialog for each of the fifteen
/// achievements.
/// </summary>
internal sealed class AchievementsDialog : GameObjectTemplate<Dialog>
{
    /// <summary>
    /// Indexed by achievement id, so it must hold at least as many entries as _achievementInfos
    /// (fifteen); a shorter array throws in BuildAchievementButtons.
    /// </summary>
    private static readonly Vector2[] AchievementPositions = new Vector2[]
        {
            new Vector2(184f, 309), new Vector2(572, 303), //row1
            new Vector2(332, 126), new Vector2(430, 300), new Vector2(436, 27), //row2
            new Vector2(276, 307), new Vector2(74, 310), new Vector2(536, 182), new Vector2(690, 180), //row3
            new Vector2(40, 160), new Vector2(530, 30), new Vector2(190, 170), new Vector2(107, 33), new Vector2(260, 25), new Vector2(650, 22), //row4
        }; 


    private AchievementService _achievementService;
    /// <summary>
    /// One local entry per achievement id, in id order, so the buttons can bind before the service
    /// has delivered any data.
    /// </summary>
    private readonly Collection<AchievementInfo> _achievementInfos = new Collection<AchievementInfo>();


    /// <summary>
    /// Creates the fifteen local entries and binds them to the service now, or once the service's
    /// collection first changes if it is still empty.
    /// </summary>
    private void BuildAchievementInfos([NotNull] List<IDisposable> disposables)
    {
        _achievementInfos.Clear();
        // Ids 0 to 14 inclusive; the list index equals the cast id, which
        // OnAchievementServiceCollectionChanged relies on when it indexes by (int)Id.
        for (int i = 0; i <= 14; ++i)
        {
            _achievementInfos.Add(new AchievementInfo { Id = (AchievementId)i });
        }

        // With an empty collection there is nothing to bind yet, so binding waits for the first
        // change notification.
        if (_achievementService.Achievements.Count == 0)
        {
            _achievementService.Achievements.CollectionChanged += OnAchievementServiceCollectionChanged;
        }
        else
        {
            // Both arguments may be null because the handler reads only the service's collection.
            OnAchievementServiceCollectionChanged(null, null);
        }

        // Removes the handler when the dialog is torn down, for the case where no change ever
        // arrived.
        disposables.Add(new ActionDisposable(Dispose));
    }

    /// <summary>
    /// Binds each local entry's earned state and earned time to the service entry with the same id,
    /// so the buttons follow later updates without rebuilding.
    /// </summary>
    private void OnAchievementServiceCollectionChanged([CanBeNull] object sender, [CanBeNull] NotifyCollectionChangedEventArgs<AchievementInfo> e)
    {
        int count = _achievementService.Achievements.Count;
        for (int i = 0; i < count; ++i)
        {
            AchievementInfo achievementInfo = _achievementService.Achievements[i];
            // An id of 15 or more would throw here, since only ids 0 to 14 have local entries.
            _achievementInfos[(int)achievementInfo.Id].SetBinding(AchievementInfo.EarnedDateTimeProperty, achievementInfo, AchievementInfo.EarnedDateTimeProperty);
            _achievementInfos[(int)achievementInfo.Id].SetBinding(AchievementInfo.IsEarnedProperty, achievementInfo, AchievementInfo.IsEarnedProperty);
            // Unsubscribing after the first entry makes this a one-time binding; the bindings stay
            // live, so later changes still reach the buttons. Removing a handler that is not
            // attached, as on the direct call, does nothing.
            _achievementService.Achievements.CollectionChanged -= this.OnAchievementServiceCollectionChanged;
        }
    }

    #region Template methods

    /// <summary>
    /// The service must be resolved before BuildAchievementInfos, which reads it, and the infos
    /// must exist before BuildDialog binds buttons to them.
    /// </summary>
    protected override IEnumerable<IDisposable> BuildGameObject(Dialog dialog, IInstanceResolver services)
    {
        List<IDisposable> disposables = new List<IDisposable>();
        #region Initialization
        dialog.Name = StringTable.GetString(-144769783);
        dialog.Position = new Vector2(0, 0);
        dialog.Size = new Vector2(800, 480);
        _achievementService = services.Resolve<AchievementService>();
        #endregion

        BuildAchievementInfos(disposables);
        BuildDialog(dialog, services, disposables);
        return disposables;
    }

    /// <summary>
    /// The overlay is a full-screen button, so while it is shown it catches taps meant for the
    /// controls below it; tapping it closes the whole screen.
    /// </summary>
    private static void BuildLockOverlay([NotNull] Dialog dialog, [NotNull] IInstanceResolver services, [NotNull]  List<IDisposable> disposables)
    {
        AchievementService achievementService = services.Resolve<AchievementService>();
        #region layout
        {
            #region lock control
            ButtonTemplate buttonTemplate = new ButtonTemplate
                {
                    Skin = new SpriteSheetSkin(StringTable.GetString(-144775627), 800, 480)
                };
            Button button = buttonTemplate.Build<Button>(services);
            // The sprite is scaled to 800 x 480 to cover the entire screen.
            button.SkinSprite.Scale = new Vector2(800, 480);
            // Black at half alpha dims the screen rather than hiding it.
            button.SkinSprite.Color = new Color(0, 0, 0, 0.5f);
            // Depth 0.9 against the background's 0.1 within the same Dialog layer.
            button.LayerDepth = 0.9f;
            button.LayerId = SpriteLayerId.Dialog;
            button.VerticalAlignment = Alignment.Center;
            button.HorizontalAlignment = Alignment.Center;
            button.Click += delegate
                { dialog.Visibility = false; };
            disposables.Add(button);
            dialog.Children.Add(button);
            {
                // Shown only while the service is not signed in, waiting for the server, or
                // failed; each status text below matches exactly one of these states, so at most
                // one shows at a time.
                button.SetBinding(Control.VisibilityProperty, achievementService, GamerServiceBase.StateProperty, state => state == ServiceState.NotSignedIn || state == ServiceState.WaitingForServerResponse || state == ServiceState.Failed);
                #region connecting text
                StaticTextTemplate staticTextTemplate = new StaticTextTemplate
                    {
                        Width = 700,
                        Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
                        Color = Color.White,
                        Text = GlobalResources.StatusWaiting
                    };
                VerticalStackPanel statusWaitingText = staticTextTemplate.Build<VerticalStackPanel>(services);
                statusWaitingText.HorizontalAlignment = Alignment.Center;
                statusWaitingText.SetBinding(Control.VisibilityProperty, achievementService, GamerServiceBase.StateProperty, state => state == ServiceState.WaitingForServerResponse);
                disposables.Add(statusWaitingText);
                button.Children.Add(statusWaitingText);
                #endregion

                #region signing text
                staticTextTemplate = new StaticTextTemplate
                    {
                        Width = 700,
                        Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
                        Color = Color.White,
                        Text = GlobalResources.StatusWaiting
                    };
                VerticalStackPanel statusSigningText = staticTextTemplate.Build<VerticalStackPanel>(services);
                statusSigningText.HorizontalAlignment = Alignment.Center;
                // Uses the same text as the waiting state, so the signed-out state reads the same
                // as waiting.
                statusSigningText.SetBinding(Control.VisibilityProperty, achievementService, GamerServiceBase.StateProperty, state => state == ServiceState.NotSignedIn);
                disposables.Add(statusSigningText);
                button.Children.Add(statusSigningText);
                #endregion

                #region no connection text
                staticTextTemplate = new StaticTextTemplate
                    {
                        Width = 700,
                        Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
                        Color = Color.White,
                        Text = GlobalResources.StatusNoConnection
                    };
                VerticalStackPanel statusNoConnectionText = staticTextTemplate.Build<VerticalStackPanel>(services);
                statusNoConnectionText.HorizontalAlignment = Alignment.Center;
                statusNoConnectionText.SetBinding(Control.VisibilityProperty, achievementService, GamerServiceBase.StateProperty, state => state == ServiceState.Failed);
                disposables.Add(statusNoConnectionText);
                button.Children.Add(statusNoConnectionText);
                #endregion

                #region back text
                LabelTemplate labelTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))), Color = Color.White };
                Label backLabel = labelTemplate.Build<Label>(services);
                backLabel.Text.Append(GlobalResources.DefaultBack);

                CanvasTemplate canvasTemplate = new CanvasTemplate();
                Canvas backCanvas = canvasTemplate.Build<Canvas>(services);
                // Fills the screen; with End alignment and 50 padding the back label sits in the
                // lower-right corner.
                backCanvas.Size = new Vector2(800, 480);
                backCanvas.Position = new Vector2(0, 0);
                backCanvas.Padding = new Thickness(50);
                backCanvas.VerticalAlignment = Alignment.End;
                backCanvas.HorizontalAlignment = Alignment.End;
                disposables.Add(backLabel);
                backCanvas.Children.Add(backLabel);
                #endregion

                disposables.Add(backCanvas);
                button.Children.Add(backCanvas);
            }
            #endregion
        }
        #endregion
    }

    /// <summary>
    /// Adds the OK button to parent, but its click hides dialog, so it closes the whole screen
    /// rather than only the panel that holds it.
    /// </summary>
    private static void BuildMessageDialog([NotNull] Dialog dialog, [NotNull] GameObject parent, [NotNull] IInstanceResolver services, [NotNull] ICollection<IDisposable> disposables)
    {
        #region layout
        #region ok button
        ButtonTemplate buttonTemplate = new ButtonTemplate
        {
            Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 128, 55),
            ClickSound = StringTable.GetString(-144775260)
        };
        Button dialogOkButton = buttonTemplate.Build<Button>(services);
        dialogOkButton.Name = StringTable.GetString(-144769766);
        // With a 128 x 55 button, x 340 starts it 60 px left of the 800 px screen's centre before
        // alignment is applied.
        dialogOkButton.Position = new Vector2(340, 410);
        dialogOkButton.HorizontalAlignment = Alignment.Center;
        dialogOkButton.VerticalAlignment = Alignment.Center;
        dialogOkButton.Click += delegate { dialog.Visibility = false; };
        #endregion

        #region ok label
        LabelTemplate labelTemplate = new LabelTemplate { Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))) };
        Label dialogOkLabel = labelTemplate.Build<Label>(services);
        dialogOkLabel.Name = StringTable.GetString(-144777066);
        dialogOkLabel.Text.Append(GlobalResources.OK);
        dialogOkLabel.Color = Color.White;
        dialogOkLabel.AutoSize = true;
        #endregion

        // The phone's hardware Back button, on release, acts the same as tapping OK.
        dialogOkButton.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyUp));
        dialogOkButton.Children.Add(dialogOkLabel);
        disposables.Add(dialogOkLabel);
        parent.Children.Add(dialogOkButton);
        disposables.Add(dialogOkButton);
        #endregion
    }

    /// <summary>
    /// The overlay is added first; the order of children here together with layer depth decides
    /// what draws on top.
    /// </summary>
    private void BuildDialog([NotNull] Dialog parent, [NotNull] IInstanceResolver services, [NotNull] List<IDisposable> disposables)
    {
        BuildLockOverlay(parent, services, disposables);
        #region background

        CanvasTemplate canvasTemplate = new CanvasTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144774040)) };
        Canvas backgroundDialog = canvasTemplate.Build<Canvas>(services);
        backgroundDialog.Name = StringTable.GetString(-144769681);
        backgroundDialog.Position = new Vector2(0, 0);
        backgroundDialog.Size = new Vector2(800, 480);
        backgroundDialog.LayerDepth = 0.1F;
        backgroundDialog.LayerId = SpriteLayerId.Dialog;
        #endregion
        parent.Children.Add(backgroundDialog);
        disposables.Add(backgroundDialog);
        // Runs after backgroundDialog is created because the OK button is placed inside it.
        BuildMessageDialog(parent, backgroundDialog, services, disposables);
        BuildAchievementButtons(backgroundDialog, services, disposables);
    }

    /// <summary>
    /// Each achievement gets two buttons at the same spot, one shown when earned and one when not,
    /// so exactly one is visible at a time.
    /// </summary>
    private void BuildAchievementButtons([NotNull] Canvas parent, [NotNull] IInstanceResolver services, [NotNull] List<IDisposable> disposables)
    {
        int count = _achievementInfos.Count;
        for (int i = 0; i < count; ++i)
        {
            // The index fills the format string to pick this achievement's sprite sheet; earned
            // and unearned share the name and differ only in the second skin argument.
            string achievementName = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(-144769724), i);
            #region create achievement button
            ButtonTemplate buttonTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin(achievementName, StringTable.GetString(-144769697)) };

            Button achievementButton = buttonTemplate.Build(services);

            achievementButton.SetBinding(Control.VisibilityProperty, _achievementInfos[i], AchievementInfo.IsEarnedProperty);

            achievementButton.Position = AchievementPositions[i];
            disposables.Add(achievementButton);
            parent.Children.Add(achievementButton);
            #endregion

            #region create achievement button unearned
            buttonTemplate = new ButtonTemplate { Skin = new SpriteSheetSkin(achievementName, StringTable.GetString(-144769367)) };
            Button achievementButtonUnearned = buttonTemplate.Build(services);
            achievementButtonUnearned.SetBinding(Control.VisibilityProperty, _achievementInfos[i], AchievementInfo.IsEarnedProperty, earned => !earned);
            achievementButtonUnearned.Position = AchievementPositions[i];
            disposables.Add(achievementButtonUnearned);
            parent.Children.Add(achievementButtonUnearned);
            #endregion

            // Every achievement gets its own detail dialog, built up front and opened by either of
            // its buttons, so earned and unearned badges both show details.
            AchievementDialog achievementDialogTemplate = new AchievementDialog();
            achievementDialogTemplate.SetAchievement(_achievementInfos[i]);
            Dialog achievementDialog = achievementDialogTemplate.Build<Dialog>(services);
            parent.Children.Add(achievementDialog);
            disposables.Add(achievementDialog);

            achievementButton.Click += delegate { achievementDialog.Visibility = true; };
            achievementButtonUnearned.Click += delegate { achievementDialog.Visibility = true; };
        }
    }

    #endregion

    /// <summary>
    /// Called through the ActionDisposable added in BuildAchievementInfos.
    /// </summary>
    private void Dispose()
    {
        _achievementService.Achievements.CollectionChanged -= OnAchievementServiceCollectionChanged;
    }
}
