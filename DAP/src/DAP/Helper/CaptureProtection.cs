using System;
using System.Runtime.InteropServices;

namespace DAP.Helper
{
    /// <summary>
    /// Keeps a window's content out of screenshots, recordings and screen sharing.
    /// Windows does it through SetWindowDisplayAffinity; where there is no such call there is nothing to protect.
    /// </summary>
    public static class CaptureProtection
    {
        private const uint WDA_NONE = 0x00;
        private const uint WDA_MONITOR = 0x01;
        private const uint WDA_EXCLUDEFROMCAPTURE = 0x11;

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetWindowDisplayAffinity(IntPtr hWnd, uint dwAffinity);

        /// <summary>
        /// Excludes the window from capture (Windows 10 2004 and later; shown black on older versions)
        /// </summary>
        /// <returns>True if the window is now protected</returns>
        public static bool ApplyProtection(IntPtr windowHandle)
        {
            // Off Windows nothing is protected, so this reports false.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return false;
            // When the capture exclusion is refused, WDA_MONITOR is tried instead, which shows the
            // window black in captures rather than leaving it out.
            return SetWindowDisplayAffinity(windowHandle, WDA_EXCLUDEFROMCAPTURE) || SetWindowDisplayAffinity(windowHandle, WDA_MONITOR);
        }

        /// <summary>
        /// Lets the window be captured again
        /// </summary>
        /// <returns>True if the window is now unprotected</returns>
        public static bool RemoveProtection(IntPtr windowHandle)
        {
            // Off Windows nothing was protected, so removal reports success.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                return true;
            return SetWindowDisplayAffinity(windowHandle, WDA_NONE);
        }
    }
}
