using System;
using System.Collections.Generic;
using CYVEREX.Framework;
using CYVEREX.Framework.Commands;
using CYVEREX.Framework.Hierarchy;
using CYVEREX.Framework.Input;
using CYVEREX.Framework.Input.Gestures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Input
{
    public class InputDispatchTests
    {
        // Routed as the UI's input command is.
        private static readonly RoutedCommand<InputGesture> Command = new RoutedCommand<InputGesture>(
            "TestInput", typeof(InputDispatchTests), CommandRoutingStrategy.TunnelWithoutBubble, HierarchyRange.Parents, true);

        /// <summary>
        /// Every update gets the same time: 1 s in total, 16 ms elapsed.
        /// </summary>
        private static readonly GameTime Time = new GameTime(TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(16));

        /// <summary>
        /// Registers the command before any test makes an entity, so the listeners' entities get
        /// its bindings.
        /// </summary>
        static InputDispatchTests()
        {
            CommandManager.RegisteredCommands.Add(Command);
        }

        // Records each command reaching the entity as name:gesture class[:touch state or axis gesture type].
        private static GameObject Listener(string name, List<string> log, Action onInput = null)
        {
            var entity = new GameObject();
            entity.SetCommandHandlers(Command, (object sender, ExecutedEventArgs<InputGesture> e) =>
            {
                var detail = e.Parameter is TouchLocationGesture touch ? ":" + touch.TouchLocationState
                    : e.Parameter is AxisGesture axis ? ":" + axis.GestureType : "";
                log.Add(name + ":" + e.Parameter.GetType().Name + detail);
                onInput?.Invoke();
            });
            return entity;
        }

        private static InputCommandMappingCollection Configuration(params InputGesture[] gestures)
        {
            var configuration = new InputCommandMappingCollection();
            foreach (var gesture in gestures)
            {
                // Each time the mapping fires, it passes the same gesture instance.
                configuration.AddMapping(gesture, Command, () => gesture);
            }
            return configuration;
        }

        // MonoGame offers no public way to feed its gamepad or touch panel, so the tests set the state the
        // device's UpdateState would have read, and the device's own state classes read it from there.
        private static void Press(GamepadDevice gamepad, Buttons buttons)
        {
            typeof(GamepadDevice).GetProperty("CurrentState").SetValue(gamepad,
                new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(buttons), new GamePadDPad()));
        }

        private static void Touch(TouchPanelDevice touchPanel, TouchLocationState state, float x, float y)
        {
            // Every call reports one touch with id 1 at the given point.
            var touches = new TouchCollection(new[] { new TouchLocation(1, state, new Vector2(x, y)) });
            typeof(TouchPanelDevice).GetMethod("SetTouchState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(touchPanel, new object[] { touches });
            // Axis states are updated from the new touch state before slot.Update reads them.
            foreach (var axisState in touchPanel.AxisStates.Values)
            {
                axisState.UpdateState(Time);
            }
        }

        [Fact]
        public void GamepadKeyGestureReachesListenerUntilConfigurationRemoved()
        {
            var log = new List<string>();
            var gamepad = new GamepadDevice(PlayerIndex.One);
            var slot = new PlayerInputSlot(PlayerIndex.One);
            slot.AddDevice(gamepad);
            slot.AddInputConfiguration("ui", Configuration(new GamepadKeyGesture(Buttons.Back, KeyGestureType.KeyDown)));
            slot.AddInputListener("ui", Listener("a", log));

            // The first update reads Back as up. The next one sees it go down and fires KeyDown
            // once. The third, with Back still held, fires nothing more.
            slot.Update(Time);
            Press(gamepad, Buttons.Back);
            slot.Update(Time);
            slot.Update(Time);
            Assert.Equal(new[] { "a:GamepadKeyGesture" }, log);

            // Back is released and then pressed again. Because the configuration is removed before
            // the update, no command reaches the listener.
            Press(gamepad, 0);
            slot.Update(Time);
            Press(gamepad, Buttons.Back);
            slot.RemoveInputConfiguration("ui");
            slot.Update(Time);
            Assert.Single(log);
        }

        [Fact]
        public void TouchTapReachesListenerAsPressThenRelease()
        {
            var log = new List<string>();
            var touchPanel = new TouchPanelDevice(PlayerIndex.One);
            var slot = new PlayerInputSlot(PlayerIndex.One);
            slot.AddDevice(touchPanel);
            // Each test pairs a configuration with its listener under one key. The keys here are a
            // string, a PlayerIndex and an int.
            slot.AddInputConfiguration(PlayerIndex.One, Configuration(new TouchLocationGesture()));
            slot.AddInputListener(PlayerIndex.One, Listener("a", log));

            Touch(touchPanel, TouchLocationState.Pressed, 10, 20);
            slot.Update(Time);
            Touch(touchPanel, TouchLocationState.Released, 10, 20);
            slot.Update(Time);

            Assert.Equal(new[] { "a:TouchLocationGesture:Pressed", "a:TouchLocationGesture:Released" }, log);
        }

        [Fact]
        public void TouchDragReachesListenerOnlyPastItsThreshold()
        {
            var log = new List<string>();
            var touchPanel = new TouchPanelDevice(PlayerIndex.One);
            var slot = new PlayerInputSlot(PlayerIndex.One);
            slot.AddDevice(touchPanel);
            slot.AddInputConfiguration(1, Configuration(
                new TouchDragGesture(AxisGestureType.MoveLeft, 50), new TouchDragGesture(AxisGestureType.MoveRight, 50)));
            slot.AddInputListener(1, Listener("a", log));

            // From x 200 to 160 is 40 to the left, short of the threshold of 50.
            Touch(touchPanel, TouchLocationState.Pressed, 200, 100);
            slot.Update(Time);
            Touch(touchPanel, TouchLocationState.Moved, 160, 100);
            slot.Update(Time);
            Assert.Empty(log);

            // A new touch counts from zero: 40 after a released 40 stays short of it.
            Touch(touchPanel, TouchLocationState.Released, 160, 100);
            slot.Update(Time);
            Touch(touchPanel, TouchLocationState.Pressed, 200, 100);
            slot.Update(Time);
            Touch(touchPanel, TouchLocationState.Moved, 160, 100);
            slot.Update(Time);
            Assert.Empty(log);

            // 40 + 40 to the left passes the threshold of 50; the drag fires once per touch.
            Touch(touchPanel, TouchLocationState.Moved, 120, 100);
            slot.Update(Time);
            // A further move to x 60 (140 in all) adds no second drag.
            Touch(touchPanel, TouchLocationState.Moved, 60, 100);
            slot.Update(Time);
            Assert.Equal(new[] { "a:TouchDragGesture:MoveLeft" }, log);
        }

        [Fact]
        public void ListenerChangesDuringDispatchApplyFromNextUpdate()
        {
            var log = new List<string>();
            var gamepad = new GamepadDevice(PlayerIndex.One);
            var slot = new PlayerInputSlot(PlayerIndex.One);
            slot.AddDevice(gamepad);
            slot.AddInputConfiguration("ui", Configuration(new GamepadKeyGesture(Buttons.Back)));
            var c = Listener("c", log);
            GameObject a = null;
            // While being dispatched to, a removes itself and adds c.
            a = Listener("a", log, () =>
            {
                slot.RemoveInputListener("ui", a);
                slot.AddInputListener("ui", c);
            });
            slot.AddInputListener("ui", a);
            slot.AddInputListener("ui", Listener("b", log));

            Press(gamepad, Buttons.Back);
            slot.Update(Time);
            // The first dispatch goes to the listeners as they stood when it began, so c gets
            // nothing yet.
            Assert.Equal(new[] { "a:GamepadKeyGesture", "b:GamepadKeyGesture" }, log);

            log.Clear();
            // With Back still held, a gesture without a KeyGestureType fires again. The new list
            // has b, then c, which was added at the end.
            slot.Update(Time);
            Assert.Equal(new[] { "b:GamepadKeyGesture", "c:GamepadKeyGesture" }, log);
        }
    }
}
