using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace MimeRo.Forms
{
    /// <summary>
    /// Ties the add-in's WPF windows to Excel, whose main window is not a WPF window and so cannot
    /// be set as Owner directly.
    /// </summary>
    public static class WindowExtensions
    {
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Makes Excel's main window the owner, so the window stays above Excel and minimizes with
        /// it, and brings Excel back to the front when the window closes.
        /// </summary>
        public static void SetInteropHelperAndClosingEvent(this Window window)
        {
            var excelHandle = new IntPtr(AddinModule.CurrentInstance.ExcelApp.Hwnd);
            new WindowInteropHelper(window).Owner = excelHandle;
            window.Closing += (sender, e) => SetForegroundWindow(excelHandle);
        }
    }
}
