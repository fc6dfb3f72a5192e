using System;
using System.Linq;
using CYVEREX.Framework.Render;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using CYVEREX.Framework.UI.Managers;
using CYVEREX.Framework.UI.Skins;
using CYVEREX.Framework.UI.Templates;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Tests.Render;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.UI
{
    [Collection("Render")]
    public class ControlTests
    {
        [Fact]
        public void ButtonFromTemplateClicksOnTapInsideItsSkinOnly()
        {
            RenderHost.Run(host =>
            {
                using var scene = new UiScene(host);
                // The 8x8 cell drawn at 40x20 scales the button by (5, 2.5).
                var button = new ButtonTemplate { Skin = new SpriteSheetSkin("sheet", 40, 20) }.Build<Button>(host.Container);
                button.Position = new Vector2(100, 50);
                scene.Root.Children.Add(button);
                var clicks = 0;
                button.Click += (s, e) => clicks++;
                scene.Update();

                scene.Tap(139, 69);
                Assert.Equal(1, clicks);
                Assert.Equal(CommonVisualState.Normal, button.State);
                scene.Tap(141, 60);
                scene.Tap(99, 60);
                Assert.Equal(1, clicks);

                // A press dragged out of the button is cancelled.
                scene.Touch(TouchLocationState.Pressed, 110, 60);
                Assert.Equal(CommonVisualState.Down, button.State);
                Assert.Equal("Down", button.SkinSprite.CurrentStateName);
                scene.Touch(TouchLocationState.Moved, 160, 60);
                scene.Touch(TouchLocationState.Released, 160, 60);
                Assert.Equal(1, clicks);
                Assert.Equal("Normal", button.SkinSprite.CurrentStateName);
            });
        }

        [Fact]
        public void ProgressBarDrawsItsBaseUnderItsGauge()
        {
            RenderHost.Run(host =>
            {
                using var scene = new UiScene(host);
                var bar = new ProgressBarTemplate { Skin = new SpriteSheetSkin("sheet") }.Build<ProgressBar>(host.Container);
                scene.Root.Children.Add(bar);
                Assert.Equal(new[] { "Gauge", "Normal" }, bar.Functionalities.OfType<ImageSprite>().Select(s => s.CurrentStateName));
            });
        }

        [Fact]
        public void ToggleFlipsAndSliderFollowsTheTouch()
        {
            RenderHost.Run(host =>
            {
                using var scene = new UiScene(host);
                var toggle = new ToggleTemplate().Build<Toggle>(host.Container);
                toggle.Position = new Vector2(10, 10);
                toggle.Size = new Vector2(30, 30);
                scene.Root.Children.Add(toggle);
                var slider = new SliderTemplate { Skin = new SliderSkin("sheet", 200, 20) }.Build<Slider>(host.Container);
                slider.Position = new Vector2(100, 100);
                scene.Root.Children.Add(slider);
                scene.Update();

                scene.Tap(20, 20);
                Assert.True(toggle.Toggled);
                scene.Tap(20, 20);
                Assert.False(toggle.Toggled);

                // The value follows the touch along the 200 wide track, and the knob moves with it.
                scene.Touch(TouchLocationState.Pressed, 150, 110);
                Assert.Equal(0.25f, slider.Value);
                scene.Touch(TouchLocationState.Moved, 250, 110);
                scene.Touch(TouchLocationState.Released, 250, 110);
                Assert.Equal(0.75f, slider.Value);
                scene.Update();
                Assert.Equal(new Vector2(8, 8), slider.ButtonSize);
                Control knob = (Control)((Control)((Control)slider.Children[0]).Children[1]).Children[0];
                Assert.Equal(new Vector2(250, 106), knob.ActualPosition);
            });
        }

        [Fact]
        public void ScrollFollowsTheDragWithinItsContent()
        {
            RenderHost.Run(host =>
            {
                using var scene = new UiScene(host);
                var scroll = new Scroll { Size = new Vector2(100, 100), ContentSize = new Vector2(100, 300) };
                scene.Root.Children.Add(scroll);
                scene.Update();

                // Dragged up, the content follows the finger; dragged back down past its start, it stops there.
                scene.Touch(TouchLocationState.Pressed, 50, 80);
                scene.Touch(TouchLocationState.Moved, 50, 50);
                Assert.Equal(-30, scroll.Padding.Top);
                scene.Touch(TouchLocationState.Moved, 50, 90);
                scene.Touch(TouchLocationState.Released, 50, 90);
                Assert.Equal(0, scroll.Padding.Top);
            });
        }

        [Fact]
        public void ModalDialogTakesTheInputAndClosesOnBack()
        {
            RenderHost.Run(host =>
            {
                using var scene = new UiScene(host);
                var behind = new ButtonTemplate { Skin = new SpriteSheetSkin("sheet", 40, 40) }.Build<Button>(host.Container);
                behind.Position = new Vector2(0, 0);
                behind.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
                var behindClicks = 0;
                behind.Click += (s, e) => behindClicks++;
                scene.Root.Children.Add(behind);

                // As the game's dialogs: built hidden inside a panel, a full-screen button that cancels on Back.
                var panel = new Canvas();
                scene.Root.Children.Add(panel);
                var dialog = new Dialog();
                panel.Children.Add(dialog);
                var fade = new ButtonTemplate().Build<Button>(host.Container);
                fade.Position = new Vector2(400, 0);
                fade.Size = new Vector2(400, 480);
                fade.InputGestures.Add(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress));
                fade.Click += (s, e) => dialog.Cancel();
                dialog.Children.Add(fade);
                scene.Update();
                Assert.False(dialog.ActualVisibility);

                var hidden = 0;
                dialog.ShowModal(null, () => hidden++);
                scene.Update();
                Assert.Same(dialog, scene.Root.Children[0]);
                scene.Tap(10, 10);
                Assert.Equal(0, behindClicks);

                scene.Back();
                Assert.False(dialog.Visibility);
                Assert.False(dialog.DialogResult);
                Assert.Equal(1, hidden);
                Assert.Equal(0, behindClicks);
                scene.Tap(10, 10);
                scene.Back();
                Assert.Equal(2, behindClicks);
            });
        }

        [Fact]
        public void CanvasPlacesLabelByItsAlignmentAndMeasuredText()
        {
            RenderHost.Run(host =>
            {
                using var scene = new UiScene(host);
                var canvas = new CanvasTemplate().Build<Canvas>(host.Container);
                canvas.Position = new Vector2(100, 100);
                canvas.Size = new Vector2(200, 100);
                canvas.Padding = new Thickness(10);
                canvas.HorizontalAlignment = Alignment.Centre;
                canvas.VerticalAlignment = Alignment.Bottom;
                scene.Root.Children.Add(canvas);
                var label = new LabelTemplate { Skin = new FontSkin("font") }.Build<Label>(host.Container);
                label.Margin = new Thickness(0, 0, 0, 4);
                label.Text.Append("abc");
                canvas.Children.Add(label);
                var placed = new Canvas { Position = new Vector2(5, 5), Size = new Vector2(10, 10) };
                canvas.Children.Add(placed);
                var filler = new Canvas();
                canvas.Children.Add(filler);
                scene.Update();

                Assert.Equal(new Vector2(18, 12), label.ActualSize);
                Assert.Equal(new Vector2(100 + 10 + (180 - 18) / 2f, 100 + 10 + (80 - 4 - 12)), label.ActualPosition);
                Assert.Equal(new Vector2(5, 5), placed.ActualPosition);
                Assert.Equal(new Vector2(110, 110), filler.ActualPosition);
                Assert.Equal(new Vector2(180, 80), filler.ActualSize);

                label.Text.Append("ab");
                scene.Update();
                Assert.Equal(new Vector2(100 + 10 + (180 - 30) / 2f, 174), label.ActualPosition);
            });
        }
    }
}
