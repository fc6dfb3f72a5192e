using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Tests.Start
{
    /// <summary>
    /// Moves the X keyboard focus the way a window manager does when the player switches windows: onto the game's
    /// window (found by its title) and away from it to the screen's root.
    /// </summary>
    internal static class X11Window
    {
        /// <summary>
        /// Xlib's RevertToParent and PointerRoot values. FindGame also returns PointerRoot to mean
        /// that no window was found.
        /// </summary>
        private const int RevertToParent = 2;
        private const IntPtr PointerRoot = 1;

        public static void FocusGame(bool focused)
        {
            IntPtr display = XOpenDisplay(null);
            try
            {
                IntPtr window = PointerRoot;
                // Only when focusing: this polls every 100 ms, up to 300 times (about 30 s), until
                // the game's window is found. When unfocusing, window stays PointerRoot and the
                // focus goes to the root.
                for (int attempt = 0; focused && window == PointerRoot; attempt++)
                {
                    if (attempt == 300)
                    {
                        throw new TimeoutException("The game's window did not appear.");
                    }

                    Thread.Sleep(100);
                    window = FindGame(display, XDefaultRootWindow(display));
                }

                // IntPtr.Zero is Xlib's CurrentTime.
                XSetInputFocus(display, window, RevertToParent, IntPtr.Zero);
                // XSync waits until the server has handled the focus change, before the display is
                // closed.
                XSync(display, false);
            }
            finally
            {
                XCloseDisplay(display);
            }
        }

        private static IntPtr FindGame(IntPtr display, IntPtr root)
        {
            // Only the root's direct children are searched, and they come in stacking order from
            // bottom to top. If several windows match, the last one found wins.
            XQueryTree(display, root, out _, out _, out IntPtr children, out int count);
            IntPtr found = PointerRoot;
            for (int i = 0; i < count; i++)
            {
                // children is an array of pointer-sized window ids.
                IntPtr child = Marshal.ReadIntPtr(children, i * IntPtr.Size);
                if (XFetchName(display, child, out IntPtr name) != 0)
                {
                    // MapState 2 is Xlib's IsViewable. A titled window that is not mapped yet does
                    // not count.
                    if (Marshal.PtrToStringAnsi(name).Contains("Dalvetra") && XGetWindowAttributes(display, child, out XWindowAttributes attributes) != 0 && attributes.MapState == 2)
                    {
                        found = child;
                    }

                    // XFetchName allocates the name only when it returns nonzero, so only then is
                    // it freed.
                    XFree(name);
                }
            }

            if (children != IntPtr.Zero)
            {
                XFree(children);
            }

            return found;
        }

        /// <summary>
        /// The field order and sizes must match Xlib's XWindowAttributes. C long and pointer fields
        /// are IntPtr, which fits 64-bit Linux, where long is 8 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct XWindowAttributes
        {
            public int X, Y, Width, Height, BorderWidth, Depth;
            public IntPtr Visual, Root;
            public int Class, BitGravity, WinGravity, BackingStore;
            public IntPtr BackingPlanes, BackingPixel;
            public int SaveUnder;
            public IntPtr Colormap;
            public int MapInstalled, MapState;
            public IntPtr AllEventMasks, YourEventMask, DoNotPropagateMask;
            public int OverrideRedirect;
            public IntPtr Screen;
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(string name);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
        [DllImport("libX11.so.6")] private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, out XWindowAttributes attributes);
        [DllImport("libX11.so.6")] private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
        [DllImport("libX11.so.6")] private static extern int XSync(IntPtr display, bool discard);
        [DllImport("libX11.so.6")] private static extern int XFree(IntPtr data);
        [DllImport("libX11.so.6")] private static extern int XCloseDisplay(IntPtr display);
    }
}
