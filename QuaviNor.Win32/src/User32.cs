/*
 * Declares P/Invoke entry points into user32.dll for a window's system menu, its visibility and
 * its placement, plus one menu flag; each method goes straight to the Windows API with no checks
 * here.
 */
using System;
using System.Runtime.InteropServices;
namespace QuaviNor.Win32
{
    public class MENU
    {
        /// <summary>
        /// With this flag DeleteMenu reads uPosition as a menu item's command identifier rather
        /// than its zero-based position.
        /// </summary>
        public const uint MF_BYCOMMAND = 0x00000000;
    }

    public class User32
    {
        private const string dll = "user32.dll";

        [DllImport(dll)]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);
        [DllImport(dll)]
        public static extern bool DeleteMenu(IntPtr hMenu, uint uPosition, uint uFlags);
        [DllImport(dll)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport(dll)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
    }
}
