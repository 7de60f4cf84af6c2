// A stand-in for the NotifyIcon of the WPFTaskbarNotifier library, which no package registry
// serves. It has only the members that WindowPlace calls.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace WPFTaskbarNotifier
{
    /// <summary>
    /// Shows the application's icon in the tray while the element is loaded, with the title of
    /// its window as the tooltip, and raises MouseDoubleClick when the icon is double-clicked.
    /// </summary>
    public class NotifyIcon : FrameworkElement
    {
        private System.Windows.Forms.NotifyIcon TrayIcon_ = null;

        public event MouseButtonEventHandler MouseDoubleClick;

        public NotifyIcon()
        {
            Loaded += (sender, e) => ShowTrayIcon();
            Unloaded += (sender, e) => RemoveTrayIcon();
            Application.Current.Exit += (sender, e) => RemoveTrayIcon();
        }

        private void ShowTrayIcon()
        {
            if (TrayIcon_ != null)
                return;

            Window window = Window.GetWindow(this);
            TrayIcon_ = new System.Windows.Forms.NotifyIcon();
            TrayIcon_.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            TrayIcon_.Text = window != null ? window.Title : string.Empty;
            TrayIcon_.MouseDoubleClick += (sender, e) =>
            {
                if (MouseDoubleClick != null)
                    MouseDoubleClick(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left));
            };
            TrayIcon_.Visible = true;
        }

        private void RemoveTrayIcon()
        {
            if (TrayIcon_ == null)
                return;

            TrayIcon_.Visible = false;
            TrayIcon_.Dispose();
            TrayIcon_ = null;
        }
    }
}
