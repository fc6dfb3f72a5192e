/*
 * Builds the options dialog: a fixed 800x480 dialog with a background canvas, a title,
 * sound-effect and music volume sliders, a run-under-locked-screen toggle, an About button and an
 * OK button. The sliders and the toggle are bound two ways to the AudioOptionsModel in Settings,
 * and the help dialog state also comes from it, so Settings must be assigned before Build. Each
 * helper creates its controls, adds them to a parent's Children and records them in a shared
 * knownDisposables list. The override returns that list. The order of calls in the private
 * BuildGameObject sets the order of the background canvas's children.
 */
using System;
using System.Collections.Generic;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Dalvetra.FarmFrenzy2.Gameplay;
using CYVEREX.Framework.Bindings;
using CYVEREX.Framework.DependencyInjection;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Templates;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using GlobalResources = Dalvetra.FarmFrenzy2.Gameplay.Content.GlobalResources;

internal sealed partial class OptionsDialogTemplate : GameObjectTemplate<Dialog>
{
    private AudioOptionsModel settings;

    /// <summary>
    /// Gets or sets settings.
    /// </summary>
    public AudioOptionsModel Settings
    {
        get { return this.settings; }
        set
        {
            // Assigning the same instance again changes nothing. A different instance is stored,
            // but controls already built stay bound to the old model.
            if (this.settings == value) return;

            this.settings = value;
        }
    }

    #region Build methods
    /// <summary>
    /// Framework entry point. It sets the dialog's geometry, then has the private overload fill the
    /// disposables list, which is returned so the framework can dispose every created control.
    /// </summary>
    protected override IEnumerable<IDisposable> BuildGameObject(Dialog gameObject, IInstanceResolver instanceResolver)
    {
        var knownDisposables = new List<IDisposable>();

        gameObject.Position = new Vector2(0f, 0f);
        gameObject.Size = new Vector2(800f, 480f);
        gameObject.VerticalAlignment = Alignment.Center;
        gameObject.HorizontalAlignment = Alignment.Center;
        this.BuildGameObject(gameObject, instanceResolver, knownDisposables);
        return knownDisposables;
    }

    /// <summary>
    /// The OK button at (309, 410). Its label is a child of the button, and both are registered for
    /// disposal.
    /// </summary>
    private static void BuildButtonOK(IInstanceResolver instanceResolverOf_Button, List<IDisposable> knownDisposables, Canvas parent, Dialog gameObjectDialog)
    {
        var __button__ = new ButtonTemplate
            {
                Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 179, 53),
                ClickSound = StringTable.GetString(-144775260),
            }
            .Build(instanceResolverOf_Button);
        __button__.Name = StringTable.GetString(-144776933);
        __button__.Position = new Vector2(309f, 410f);
        __button__.HorizontalAlignment = Alignment.Center;
        __button__.VerticalAlignment = Alignment.Center;
        // The gamepad Back button also triggers the button, so Back closes the options dialog the
        // same way a click does.
        __button__.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));

        var textLabel =
            new LabelTemplate
                {
                    Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144775234))),
                }.Build<Label>(instanceResolverOf_Button);
        textLabel.Name = StringTable.GetString(-144774047);
        textLabel.Text.Append(GlobalResources.OK);
        // Closing destroys the whole dialog, including the help dialog added under its background
        // canvas.
        __button__.Click += delegate { gameObjectDialog.StartDestroying(); };
        knownDisposables.Add(__button__);
        knownDisposables.Add(textLabel);
        __button__.Children.Add(textLabel);
        parent.Children.Add(__button__);
    }

    /// <summary>
    /// Differs from BuildStaticText only in the font key used for its skin. The margin uses mLeft
    /// and mTop, and the right and bottom margins are zero.
    /// </summary>
    private static void BuildTitleText(IInstanceResolver instanceResolverOf_StaticText, List<IDisposable> knownDisposables, Canvas gameObjectCanvas, string textToShow, int width, int mLeft, int mTop, Alignment alignment)
    {
        var stackPanelText =
            new StaticTextTemplate
                {
                    Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144775234))),
                    Width = width,
                    Text = textToShow,
                    Color = new Color(80, 38, 42),
                }.Build(instanceResolverOf_StaticText);
        stackPanelText.HorizontalAlignment = alignment;
        stackPanelText.Margin = new Thickness(mLeft, mTop, 0, 0);
        knownDisposables.Add(stackPanelText);
        gameObjectCanvas.Children.Add(stackPanelText);
    }

    /// <summary>
    /// Overload that centres the text horizontally.
    /// </summary>
    private static void BuildStaticText(IInstanceResolver instanceResolverOf_StaticText, List<IDisposable> knownDisposables, Canvas parent, string textToShow, int width, int mLeft, int mTop)
    {
        BuildStaticText(instanceResolverOf_StaticText, knownDisposables, parent, textToShow, width, mLeft, mTop, Alignment.Center);
    }

    /// <summary>
    /// Uses the smaller body font that the About label also uses, and the same dark red-brown
    /// colour as the title.
    /// </summary>
    private static void BuildStaticText(IInstanceResolver instanceResolverOf_StaticText, List<IDisposable> knownDisposables, Canvas parent, string textToShow, int width, int mLeft, int mTop, Alignment alignment)
    {
        var stackPanelText =
            new StaticTextTemplate
                {
                    Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
                    Width = width,
                    Text = textToShow,
                    Color = new Color(80, 38, 42),
                }.Build(instanceResolverOf_StaticText);
        stackPanelText.HorizontalAlignment = alignment;
        stackPanelText.Margin = new Thickness(mLeft, mTop, 0, 0);
        knownDisposables.Add(stackPanelText);
        parent.Children.Add(stackPanelText);
    }

    private void BuildGameObject([NotNull] Dialog gameObjectDialog, [NotNull] IInstanceResolver instanceResolverOfDialog, [NotNull] List<IDisposable> knownDisposables)
    {
        // Every other control hangs under this canvas. It sits on the Dialog sprite layer at depth
        // 0.1.
        var canvas_bg = new CanvasTemplate { Skin = new SpriteSheetSkin(StringTable.GetString(-144774040)) }.Build(instanceResolverOfDialog);
        canvas_bg.Name = StringTable.GetString(-144774068);
        canvas_bg.Size = new Vector2(800f, 480f);
        canvas_bg.LayerDepth = 0.1f;
        canvas_bg.LayerId = SpriteLayerId.Dialog;
        canvas_bg.HorizontalAlignment = Alignment.Center;
        gameObjectDialog.Children.Add(canvas_bg);
        knownDisposables.Add(canvas_bg);
        // The controls are stacked by top margins: title at 20, sound label at 60 and slider at
        // 110, music label at 150 and slider at 200, toggle row at 340, and both buttons at y 410.
        BuildTitleText(instanceResolverOfDialog, knownDisposables, canvas_bg, GlobalResources.Options, 800, 0, 20, Alignment.Center);
        BuildSound(canvas_bg, instanceResolverOfDialog, knownDisposables);
        this.BuildCanvasAutoRun(canvas_bg, instanceResolverOfDialog, knownDisposables);
        this.BuildCanvasRunUnderLockedScreen(canvas_bg, instanceResolverOfDialog, knownDisposables);
        BuildButtonAbout(canvas_bg, instanceResolverOfDialog, knownDisposables);
        BuildButtonOK(instanceResolverOfDialog, knownDisposables, canvas_bg, gameObjectDialog);
    }

    /// <summary>
    /// Builds the music-volume label and slider. It is an instance method because the binding reads
    /// this.Settings.
    /// </summary>
    private void BuildCanvasAutoRun(Canvas parent, IInstanceResolver instanceResolverOf_Canvas, List<IDisposable> knownDisposables)
    {
        BuildStaticText(instanceResolverOf_Canvas, knownDisposables, parent, GlobalResources.DefaultMusic, 800, 0, 150);

        var slider = new SliderTemplate
        {
            Skin = new SliderSkin(StringTable.GetString(-144773725), 400, 24),
            ClickSound = StringTable.GetString(-144775260),
        }.Build(instanceResolverOf_Canvas);
        slider.Name = StringTable.GetString(-144773751);
        // The slider's maximum is 1, which matches a volume held as a float fraction.
        slider.MaximumValue = 1;
        // The hit border widens the touch area around the 400x24 skin so the thin track is easier
        // to grab.
        slider.HitBorder = new Thickness(20, 25);
        slider.Margin = new Thickness(0, 200, 0, 0);
        // Two-way binding: dragging writes MusicVolume into Settings, and changes to MusicVolume
        // move the slider.
        slider.SetBinding<float>(Slider.ValueProperty, this.Settings, AudioOptionsModel.MusicVolumeProperty, BindingMode.TwoWay);
        knownDisposables.Add(slider);
        parent.Children.Add(slider);
    }

    /// <summary>
    /// Builds an 800x48 row at top margin 340. A skinned inner canvas offset 150 to the right holds
    /// the toggle, and the caption sits in the outer row at left margin 200, left-aligned, 600
    /// wide.
    /// </summary>
    private void BuildCanvasRunUnderLockedScreen(Canvas parent, IInstanceResolver instanceResolverOf_Canvas, List<IDisposable> knownDisposables)
    {
        var canvas = new CanvasTemplate().Build(instanceResolverOf_Canvas);
        canvas.Size = new Vector2(800f, 48);
        canvas.Margin = new Thickness(0, 340, 0, 0);
        canvas.VerticalAlignment = Alignment.Center;
        parent.Children.Add(canvas);
        knownDisposables.Add(canvas);
        var __canvas__ = new CanvasTemplate
        {
            Skin = new SpriteSheetSkin(StringTable.GetString(-144773733), StringTable.GetString(-144773636)),
        }.Build(instanceResolverOf_Canvas);

        __canvas__.Margin = new Thickness(150, 0, 0, 0);
        knownDisposables.Add(__canvas__);
        canvas.Children.Add(__canvas__);

        var toggle = new ToggleTemplate
            {
                Skin = new SpriteSheetSkin(StringTable.GetString(-144773733)),
                ClickSound = StringTable.GetString(-144775260),
            }.Build(instanceResolverOf_Canvas);
        // The toggle spans the full row width, and its hit border adds 48 on the left.
        toggle.Size = new Vector2(800f, 48);
        toggle.HitBorder = new Thickness(48, 0, 0, 0);
        toggle.Name = StringTable.GetString(-144775939);
        // Two-way binding between the toggle's on/off state and RunUnderLockedScreen in Settings.
        toggle.SetBinding<bool>(Toggle.ToggledProperty, this.Settings, AudioOptionsModel.RunUnderLockedScreenProperty, BindingMode.TwoWay);
        knownDisposables.Add(toggle);
        __canvas__.Children.Add(toggle);
        BuildStaticText(instanceResolverOf_Canvas, knownDisposables, canvas, GlobalResources.RunUnderALockedScreen, 600, 200, 0, Alignment.Left);
    }

    /// <summary>
    /// Builds the sound-effects label and slider. Apart from margins and the bound property, it
    /// matches the music slider.
    /// </summary>
    private void BuildSound(Canvas parent, IInstanceResolver instanceResolverOf_Canvas, List<IDisposable> knownDisposables)
    {
        BuildStaticText(instanceResolverOf_Canvas, knownDisposables, parent, GlobalResources.DefaultSound, 800, 0, 60);

        var slider = new SliderTemplate
            {
                Skin = new SliderSkin(StringTable.GetString(-144773725), 400, 24),
                ClickSound = StringTable.GetString(-144775260),
            }.Build(instanceResolverOf_Canvas);
        slider.Name = StringTable.GetString(-144773751);
        slider.Margin = new Thickness(0, 110, 0, 0);
        slider.HitBorder = new Thickness(20, 25);
        slider.MaximumValue = 1;
        slider.SetBinding<float>(Slider.ValueProperty, this.Settings, AudioOptionsModel.SoundEffectsVolumeProperty, BindingMode.TwoWay);
        knownDisposables.Add(slider);
        parent.Children.Add(slider);
    }

    /// <summary>
    /// The help dialog is built in full while the options dialog is being built, not when About is
    /// clicked. It is added to the given parent at once and registered for disposal, and its state
    /// comes from Settings.GetHelpState.
    /// </summary>
    [NotNull]
    private Dialog BuildHelpDialog([NotNull] GameObject parent, [NotNull] IInstanceResolver instanceResolver, [NotNull] ICollection<IDisposable> knownDisposables)
    {
        var helpTemplate = new HelpDialogTemplate();
        helpTemplate.SetState(this.Settings.GetHelpState());
        var helpDialog = helpTemplate.Build(instanceResolver);
        parent.Children.Add(helpDialog);
        knownDisposables.Add(helpDialog);
        return helpDialog;
    }

    private void BuildButtonAbout([NotNull] GameObject parent, [NotNull] IInstanceResolver instanceResolverOf_Button, [NotNull] ICollection<IDisposable> knownDisposables)
    {
        var aboutCapture = new AboutCapture();
        var button = new ButtonTemplate
            {
                Skin = new SpriteSheetSkin(StringTable.GetString(-144777041), 169, 55),
                ClickSound = StringTable.GetString(-144775260),
            }.Build<Button>(instanceResolverOf_Button);
        button.Name = StringTable.GetString(-144773681);
        // Sits on the same row as OK, further right.
        button.Position = new Vector2(561f, 410f);
        button.HorizontalAlignment = Alignment.Center;
        button.VerticalAlignment = Alignment.Center;

        var textLabel =
            new LabelTemplate
                {
                    Skin = new FontSkin(LocalizationHelper.Localize(StringTable.GetString(-144776144))),
                }.Build<Label>(instanceResolverOf_Button);
        textLabel.Name = StringTable.GetString(-144773855);
        textLabel.Text.Append(GlobalResources.About);
        // The help dialog is created and stored on the capture object before the click handler is
        // attached, so it is in place from the first click.
        aboutCapture.OwnerDialog = this.BuildHelpDialog(parent, instanceResolverOf_Button, knownDisposables);
        button.Click += new EventHandler(aboutCapture.OnClick);
        knownDisposables.Add(button);
        knownDisposables.Add(textLabel);
        button.Children.Add(textLabel);
        parent.Children.Add(button);
    }
    #endregion

    private sealed partial class AboutCapture
    {
        /// <summary>
        /// Holds the help dialog built by BuildHelpDialog for the About button's click handler.
        /// </summary>
        public Dialog OwnerDialog;
    }
}
