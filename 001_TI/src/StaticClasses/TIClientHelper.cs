/*
 * Stores and restores window bounds per tag in the current user's registry, and shows tray balloon
 * notifications. Bounds are saved as one JSON string value named Bounds under a key built from the
 * tag. Loading applies only non-negative values and moves a window whose top-left corner lies
 * outside the virtual screen back to 0. The three public notify methods differ only in their icon
 * and all go through the notify icon held by the main window's data context.
 */
using Lanmeria.TIProxyService.Lib.API.Proxy.Interface;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace TI.StaticClasses
{
    internal static class TIClientHelper
    {
        /// <summary>
        /// JSON shape of the saved bounds; the property names become the keys in the stored string.
        /// </summary>
        public struct WindowBounds
        {
            public WindowBounds(double top, double left, double height, double width)
            {
                Top = top;
                Left = left;
                Height = height;
                Width = width;
            }

            public double Top { get; set; }
            public double Left { get; set; }
            public double Height { get; set; }
            public double Width { get; set; }
        }

        public static void SaveWindowPosition(Window window, string tag)
        {
            // CreateSubKey opens the key or creates it, writable. A serialization or write error
            // is swallowed, and the key is closed in finally.
            RegistryKey mykey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\LanmeRia\\TI\\Window\\" + tag + "\\", true);
            if (mykey == null) return;
            try
            {
                var json = JsonConvert.SerializeObject(new WindowBounds(window.Top, window.Left, window.Height, window.Width));
                mykey.SetValue("Bounds", json);
            }
            catch (Exception) { }
            finally { mykey.Close(); }
        }

        public static void LoadWindowPosition(Window window, string tag)
        {
            // A missing key or a missing Bounds value leaves the window as it is.
            RegistryKey mykey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\LanmeRia\\TI\\Window\\" + tag + "\\", false);
            if (mykey == null) return;
            var reg = mykey.GetValue("Bounds")?.ToString();
            mykey.Close();
            if (reg == null) return;
            var json = JsonConvert.DeserializeObject<WindowBounds>(reg);

            // Negative values are skipped, so a saved Left of -1200 keeps the window's current
            // Left.
            if (json.Left >= 0) window.Left = json.Left;
            if (json.Top >= 0) window.Top = json.Top;
            if (json.Height >= 0) window.Height = json.Height;
            if (json.Width >= 0) window.Width = json.Width;
            // Only the top-left corner is tested. With VirtualScreenTop 0 and VirtualScreenHeight
            // 1080, a Top of 1500 fails the test and is reset to 0 below.
            bool bScreenTop = window.Top >= SystemParameters.VirtualScreenTop &&
                window.Top <= SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight;
            bool bScreenLeft = window.Left >= SystemParameters.VirtualScreenLeft &&
                window.Left <= SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth;

            // Check window bounds. If off screen set to top left
            if (!bScreenTop) window.Top = 0;
            if (!bScreenLeft) window.Left = 0;
        }

        /// <summary>
        /// Nothing is shown when the title or text is null or empty, and the timeout is in
        /// milliseconds. The main window's DataContext must be a MainWindowStatusContext.
        /// </summary>
        private static void NotifyBalloonTip(string title, string text, int timeout = 5000, System.Windows.Forms.ToolTipIcon icon = System.Windows.Forms.ToolTipIcon.None)
        {
            if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(text))
            {
                (Application.Current.MainWindow.DataContext as DataContextClasses.MainWindowStatusContext).Notify.ShowBalloonTip(timeout, title, text, icon);
            }
        }

        /// <summary>
        /// The Info, Warning and Error variants pass the matching icon, and their timeout defaults
        /// to 5000 ms.
        /// </summary>
        public static void NotifyBalloonTipInfo(string title, string text, int timeout = 5000) { NotifyBalloonTip(title, text, timeout, System.Windows.Forms.ToolTipIcon.Info); }
        public static void NotifyBalloonTipWarning(string title, string text, int timeout = 5000) { NotifyBalloonTip(title, text, timeout, System.Windows.Forms.ToolTipIcon.Warning); }
        public static void NotifyBalloonTipError(string title, string text, int timeout = 5000) { NotifyBalloonTip(title, text, timeout, System.Windows.Forms.ToolTipIcon.Error); }
    }
}
