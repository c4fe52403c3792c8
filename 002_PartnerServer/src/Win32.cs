/*
 * Declares two user32.dll calls through P/Invoke: one finds a top-level window by class name or
 * title, and the other sends a message to a window handle.
 */
using System;
using System.Runtime.InteropServices;

namespace PartnerServer
{
    internal static class Win32
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, uint wParam, IntPtr lParam);
    }
}
