using System.Globalization;
using System.Reflection;
using CSLib.Net.Annotations;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Dalvetra.FarmFrenzy2
{
    /// <summary>
    /// Starts the game. The arguments are optional: the performance-test mode ("Map" for the map,
    /// any other text for a level), the number of updates (or frames) to run, and "true" to count
    /// frames. No arguments start normal play.
    /// </summary>
    internal static class Program
    {
        private static void Main([NotNull] string[] args)
        {
            string performanceTestMode = args.Length > 0 ? args[0] : null;
            int numberOfUpdatesToTest = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0;
            bool countRenderCalls = args.Length > 2 && bool.Parse(args[2]);

            using (var game = new Dalvetra.FarmFrenzy2.Game(performanceTestMode, numberOfUpdatesToTest, countRenderCalls))
            {
                // The host is a desktop: the game runs in a window of the phone's screen size and the
                // mouse acts on the touch panel. The touch panel exists only once the game does.
                var graphics = (GraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager));
                graphics.IsFullScreen = false;
                graphics.ApplyChanges();
                game.IsMouseVisible = true;
                TouchPanel.EnableMouseTouchPoint = true;
                TouchPanel.EnableMouseGestures = true;
                game.Components.Add(new MouseTouchComponent(game));

                game.Run();
            }
        }

        /// <summary>
        /// Feeds the left mouse button into the touch panel as touch point 0, since the desktop
        /// platform does not do it itself.
        /// </summary>
        private sealed class MouseTouchComponent : GameComponent
        {
            private static readonly MethodInfo _addEvent = typeof(TouchPanel).GetMethod(
                "AddEvent",
                BindingFlags.Static | BindingFlags.NonPublic,
                null,
                new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) },
                null);

            private bool _isPressed;

            public MouseTouchComponent([NotNull] Microsoft.Xna.Framework.Game game)
                : base(game)
            {
            }

            public override void Update([NotNull] GameTime gameTime)
            {
                if (!TouchPanel.EnableMouseTouchPoint)
                {
                    return;
                }

                MouseState mouse = Mouse.GetState();
                bool isPressed = mouse.LeftButton == ButtonState.Pressed;
                if (!isPressed && !_isPressed)
                {
                    return;
                }

                TouchLocationState state = !isPressed ? TouchLocationState.Released
                                           : _isPressed ? TouchLocationState.Moved
                                           : TouchLocationState.Pressed;
                _isPressed = isPressed;
                _addEvent.Invoke(null, new object[] { 0, state, new Vector2(mouse.X, mouse.Y), true });
            }
        }
    }
}
