using System.Threading;
using Xunit;
using Assert = Xunit.Assert;

namespace Tests.Start
{
    public class GameRunTests
    {
        /// <summary>The map and a generated level run their updates, or frames, and the game exits by itself.</summary>
        [Theory]
        [InlineData("Map", "5", "false")]
        [InlineData("Level", "5", "true")]
        public void PerformanceTestRunsAndExits(string mode, string updates, string countRenderCalls)
        {
            (int exitCode, string output) = GameProcess.Run(null, mode, updates, countRenderCalls);

            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("Message box", output);
        }

        /// <summary>
        /// Another window takes the focus and gives it back: the game, suspended at one update a second meanwhile,
        /// runs on to its last update and exits by itself.
        /// </summary>
        [Fact]
        public void DeactivatedGameRunsOnWhenActivatedAgain()
        {
            (int exitCode, string output) = GameProcess.Run(null, () =>
            {
                X11Window.FocusGame(true);
                Thread.Sleep(500);
                X11Window.FocusGame(false);
                Thread.Sleep(2500);
                X11Window.FocusGame(true);
            }, new[] { "Map", "600", "false" });

            Assert.True(exitCode == 0, output);
        }

        /// <summary>
        /// Without the main menu's background the menu fails to load in two updates in a row: the error box offers
        /// Exit and Support, and the game exits.
        /// </summary>
        [Fact]
        public void TwoFailingUpdatesShowTheErrorBoxAndExit()
        {
            (int exitCode, string output) = GameProcess.Run("MainScreen/Textures/MainScreen.xnb");

            Assert.True(exitCode == 0, output);
            Assert.Contains("Message box: Warning\nUnfortunately, save failed.\nButtons: 1 Exit | 2 Send a Request\n", output);
        }
    }
}
