// Stand-in for Microsoft.Xna.Framework.GamerServices.Guide and MessageBoxIcon (the phone's Guide overlay,
// not available here). The game counts as not purchased: IsTrialMode answers true, and only the test
// project can change that (the setter is internal). ShowMarketplace buys nothing. A message box writes its
// title, text and buttons to standard output and completes at once as dismissed (no button chosen), so the
// overlay is never left open.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    using System;
    using System.Collections.Generic;

    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        private static bool _isTrialMode = true;

        public static bool IsTrialMode
        {
            get { return _isTrialMode; }
            internal set { _isTrialMode = value; }
        }

        public static bool IsVisible
        {
            get { return false; }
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
            Console.WriteLine("Message box: " + title);
            Console.WriteLine(text);
            Console.WriteLine("Buttons: " + string.Join(" | ", buttons));
            return CompletedAsyncResult.Complete(null, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return CompletedAsyncResult.End<int?>(result);
        }
    }
}
