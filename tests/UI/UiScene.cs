using System;
using System.Collections.Generic;
using System.Reflection;
using CYVEREX.Framework;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Input;
using CYVEREX.Framework.Input.Gestures;
using CYVEREX.Framework.Render.Content;
using CYVEREX.Framework.UI;
using CYVEREX.Framework.UI.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Tests.Render;

namespace Tests.UI
{
    /// <summary>
    /// A screen of controls joined as the game joins its UI: the scene is a listener of the touch
    /// panel and the gamepad, whose taps and Back key are mapped to UICommands.InputCommand, and
    /// each update runs the update command over the scene before the input.
    /// </summary>
    internal sealed class UiScene : IDisposable
    {
        private static readonly GameTime Time = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(16));

        private readonly RenderHost host;
        private readonly PlayerInputSlot slot = new PlayerInputSlot(PlayerIndex.One);
        private readonly TouchPanelDevice touchPanel = new TouchPanelDevice(PlayerIndex.One);
        private readonly GamepadDevice gamepad = new GamepadDevice(PlayerIndex.One);

        public readonly Canvas Root;

        public UiScene(RenderHost host)
        {
            this.host = host;
            if (!CommandManager.RegisteredCommands.Contains(UICommands.InputCommand))
            {
                CommandManager.RegisteredCommands.Add(UICommands.InputCommand);
            }

            Root = new Canvas { Position = Vector2.Zero, Size = new Vector2(800, 480) };
            host.Scenes.Scenes.Add(Root);

            var configuration = new InputCommandMappingCollection();
            var back = new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyPress);
            configuration.AddMapping(back, UICommands.InputCommand, () => back);
            var tap = new TouchLocationGesture();
            configuration.AddMapping(tap, UICommands.InputCommand, () => tap);
            slot.AddDevice(gamepad);
            slot.AddDevice(touchPanel);
            slot.AddInputConfiguration(PlayerIndex.One, configuration);
            slot.AddInputListener(PlayerIndex.One, Root);

            // A sprite sheet of 8x8 cells: "Normal", "Down" and a progress bar's "Gauge" one cell each, "Button" two cells
            // wide.
            host.MakeTexture("cells", 16, new Color[16 * 8]);
            var sheet = new SpriteSheetData { DefaultStateName = "Normal" };
            sheet.States.Add(State("Normal", new Rectangle(0, 0, 8, 8)));
            sheet.States.Add(State("Down", new Rectangle(8, 0, 8, 8)));
            sheet.States.Add(State("Button", new Rectangle(0, 0, 16, 8)));
            sheet.States.Add(State("Gauge", new Rectangle(8, 0, 8, 8)));
            host.Textures["sheet"] = sheet;

            // A font whose glyphs 'a' to 'c' are 6 wide, with lines 12 high.
            var chars = new List<char> { 'a', 'b', 'c' };
            var boxes = chars.ConvertAll(c => new Rectangle(0, 0, 6, 12));
            host.Textures["font"] = new SpriteFont(host.MakeTexture("glyphs", 6, new Color[6 * 12]), boxes, boxes, chars, 12, 0,
                chars.ConvertAll(c => new Vector3(0, 6, 0)), null);
        }

        private static SpriteStateData State(string name, Rectangle source) =>
            new SpriteStateData { Name = name, ImageFileName = "cells", SourceRectangle = source, NumberOfFramesPerRow = 1, NumberOfRows = 1 };

        /// <summary>Runs one frame: the update command over the scene (layout), then the input.</summary>
        public void Update()
        {
            GameCommands.UpdateCommand.Execute(Root, Time);
            slot.Update(Time);
        }

        // MonoGame offers no public way to feed its touch panel or gamepad, so the device gets the state its
        // own update would have read.
        public void Touch(TouchLocationState state, float x, float y)
        {
            var touches = new TouchCollection(new[] { new TouchLocation(1, state, new Vector2(x, y)) });
            typeof(TouchPanelDevice).GetMethod("SetTouchState", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(touchPanel, new object[] { touches });
            foreach (var axisState in touchPanel.AxisStates.Values)
            {
                axisState.UpdateState(Time);
            }
            Update();
        }

        public void Tap(float x, float y)
        {
            Touch(TouchLocationState.Pressed, x, y);
            Touch(TouchLocationState.Released, x, y);
        }

        public void Back()
        {
            foreach (var buttons in new[] { Buttons.Back, (Buttons)0 })
            {
                typeof(GamepadDevice).GetProperty("CurrentState").SetValue(gamepad,
                    new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad()));
                Update();
            }
        }

        public void Dispose()
        {
            host.Scenes.Scenes.Remove(Root);
        }
    }
}
