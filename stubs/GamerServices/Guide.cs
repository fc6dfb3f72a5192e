// Stand-in for Microsoft.Xna.Framework.GamerServices.Guide and MessageBoxIcon (the phone's Guide overlay,
// not available here). The game counts as not purchased: IsTrialMode answers true, and only the test
// project can change that (the setter is internal). ShowMarketplace buys nothing. A message box writes its
// title, text and numbered buttons to standard output and waits, with IsVisible true, for the player to type
// a button's number on standard input; an empty line, any other text or the end of input dismisses it (no
// button). The console is read off the game thread; the box completes, and its callback runs, on the game
// thread, the next time the game asks IsVisible (every update), so the game loop never waits for it.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        private static readonly object _lock = new object();
        private static bool _isTrialMode = true;
        private static Thread _consoleReader;
        private static bool _inputEnded;
        private static MessageBoxResult _shownBox;
        private static string _answer;

        public static bool IsTrialMode
        {
            get { return _isTrialMode; }
            internal set { _isTrialMode = value; }
        }

        public static bool IsVisible
        {
            get
            {
                MessageBoxResult box;
                lock (_lock)
                {
                    box = _shownBox;
                    if (box == null || (_answer == null && !_inputEnded))
                    {
                        return box != null;
                    }

                    int number;
                    box.Button = int.TryParse(_answer, out number) && number >= 1 && number <= box.ButtonCount ? number - 1 : (int?)null;
                    _shownBox = null;
                    _answer = null;
                }

                box.Complete();
                return false;
            }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: not available here, nothing is bought.");
        }

        public static IAsyncResult BeginShowMessageBox(
            PlayerIndex player,
            string title,
            string text,
            IEnumerable<string> buttons,
            int focusButton,
            MessageBoxIcon icon,
            AsyncCallback callback,
            object state)
        {
            List<string> names = buttons.ToList();
            Console.WriteLine("Message box: " + title);
            Console.WriteLine(text);
            Console.WriteLine("Buttons: " + string.Join(" | ", names.Select((name, index) => (index + 1) + " " + name)));
            Console.WriteLine("Type a button's number and Enter; an empty line closes the box.");
            lock (_lock)
            {
                _shownBox = new MessageBoxResult(names.Count, callback, state);
                if (_consoleReader == null)
                {
                    _consoleReader = new Thread(ReadConsole) { IsBackground = true, Name = "Guide console" };
                    _consoleReader.Start();
                }

                return _shownBox;
            }
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((MessageBoxResult)result).Button;
        }

        /// <summary>Takes each line typed as the answer to the box shown; a line typed while none is shown is dropped.</summary>
        private static void ReadConsole()
        {
            string line;
            do
            {
                line = Console.ReadLine();
                lock (_lock)
                {
                    _inputEnded = line == null;
                    _answer = _shownBox != null ? line : null;
                }
            }
            while (line != null);
        }

        private sealed class MessageBoxResult : IAsyncResult
        {
            private readonly AsyncCallback _callback;
            private readonly ManualResetEvent _completed = new ManualResetEvent(false);

            public MessageBoxResult(int buttonCount, AsyncCallback callback, object asyncState)
            {
                ButtonCount = buttonCount;
                _callback = callback;
                AsyncState = asyncState;
            }

            public int ButtonCount { get; private set; }

            public int? Button { get; set; }

            public object AsyncState { get; private set; }

            public WaitHandle AsyncWaitHandle
            {
                get { return _completed; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }

            public bool IsCompleted { get; private set; }

            public void Complete()
            {
                IsCompleted = true;
                _completed.Set();
                if (_callback != null)
                {
                    _callback(this);
                }
            }
        }
    }
}
