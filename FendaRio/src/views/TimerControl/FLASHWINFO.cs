/*
 * Managed mirror of the Win32 FLASHWINFO structure; sequential layout keeps the field order the
 * same as the native struct.
 */
using System;
using System.Runtime.InteropServices;

namespace FendaRio.views.TimerControl
{
    [StructLayout(LayoutKind.Sequential)]
    public struct FLASHWINFO
    {
        public uint cbSize;
        public IntPtr hwnd;
        public uint dwFlags;
        public uint uCount;
        public uint dwTimeout;
    }
}
