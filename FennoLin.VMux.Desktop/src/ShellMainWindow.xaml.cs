using System;
using System.ComponentModel;
using System.Windows;
using FennoLin.Common.Logger;
using FennoLin.VMux.Desktop.Properties;
using FennoLin.VMux.Desktop.ViewModels;
using FennoLin.VMux.Core;
using Microsoft.Practices.Unity;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Drawing;

namespace FennoLin.VMux.Desktop
{
    /// <summary>
    /// Interaction logic for ShellMainWindow.xaml
    /// </summary>
    public partial class ShellMainWindow : Window
    {
        private NotifyIcon notifyIcon;
        private WindowState _state;
        private bool _isIconInitFailed;

        /// <summary>
        /// The saved placement is read into the properties first and applied after
        /// InitializeComponent, so XAML defaults do not override it; the window always starts in
        /// Normal state.
        /// </summary>
        public ShellMainWindow()

        {
            // Restore properties
            WindowTop = Settings.Default.WindowTop;
            WindowLeft = Settings.Default.WindowLeft;
            WindowHeight = Settings.Default.WindowHeight;
            WindowWidth = Settings.Default.WindowWidth;

            InitializeComponent();

            Top = WindowTop;
            Left = WindowLeft;
            Height = WindowHeight;
            Width = WindowWidth;
            WindowState = WindowState.Normal;

            InitializeNotifyIcon();
        }

        private void InitializeNotifyIcon()
        {
            var path = AppDirectorySystemInfo.AppPath + "VMux.ico";

            notifyIcon = new NotifyIcon
            {
                Text = Properties.Resources.AppName,
                BalloonTipIcon = ToolTipIcon.Info,
                BalloonTipTitle = Properties.Resources.AppName,
                BalloonTipText = Properties.Resources.BallonTipText
            };

            try
            {
                // A missing or unreadable icon file is logged and flagged instead of failing
                // window creation; the window then stays visible when minimised, since a tray
                // entry without an icon cannot be clicked to restore it.
                notifyIcon.Icon = new Icon(path);
            }
            catch (Exception exception)
            {
                MessageLogger<ShellMainWindow>.LogError(exception, nameof(InitializeNotifyIcon), "VMUX Icon init failed ");
                _isIconInitFailed = true;
            }

            notifyIcon.Click += OnNotifyIconClick;
        }

        private void OnNotifyIconClick(object sender, EventArgs eventArgs)
        {
            Show();
            // _state holds the last non-minimised state, so restoring returns to Normal or
            // Maximized as before.
            WindowState = _state;
        }
        #region Properties

        /// <summary>
        /// InterfaceReference to hold the ShellViewModel
        /// </summary>
        [Dependency]
        public ShellViewModel ShellViewModel
        {
            get => (ShellViewModel)DataContext;
            set => DataContext = value;
        }

        #endregion Properties

        #region Overrides

        /// <summary>
        /// Placement is saved from the last tracked Normal-state values, not the current bounds, so
        /// closing while minimised or maximised keeps the restored size.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            //Save window placement and size
            Settings.Default.WindowTop = WindowTop;
            Settings.Default.WindowLeft = WindowLeft;
            Settings.Default.WindowHeight = WindowHeight;
            Settings.Default.WindowWidth = WindowWidth;
            Settings.Default.Save();

            if (notifyIcon != null)
            {
                notifyIcon.Click -= OnNotifyIconClick;
                notifyIcon.Dispose();
                notifyIcon = null;
            }
           
            ShellViewModel?.Closing();
        }

        #endregion Overrides

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ShellViewModel?.VMuxViewModel != null)
            {
                // The hide request minimises the window, which then goes through OnStateChanged
                // and its tray rules.
                ShellViewModel.VMuxViewModel.HideWindowAction += OnHideWindowView;
            }

            ShellViewModel?.OnLoaded();
        }

        private void OnHideWindowView()
        {
            WindowState = WindowState.Minimized;
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            if (ShellViewModel?.VMuxViewModel == null)
            {
                return;
            }

            // Without tray mode, minimising behaves as usual and the tray icon is never shown.
            if (!ShellViewModel.VMuxViewModel.IsSystray)
            {
                return;
            }

            // System tray is enabled!

            // Minimize the window
            if (WindowState == WindowState.Minimized)
            {
                if (!_isIconInitFailed)
                {
                    Hide();
                }

                notifyIcon.Visible = true;
                notifyIcon?.ShowBalloonTip(1200);
            }
            else
            {
                _state = WindowState;
                notifyIcon.Visible = false;
            }
        }

        private void OnPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateTrayIconVisibility();
        }

        /// <summary>
        /// Shows the tray icon when the window is hidden and hides it otherwise
        /// </summary>
        private void UpdateTrayIconVisibility()
        {
            // The tray icon is shown exactly when the window is hidden.
            ApplyIconVisibility(!IsVisible);
        }

        private void ApplyIconVisibility(bool isVisible)
        {
            if (notifyIcon == null)
            {
                return;
            }

            notifyIcon.Visible = isVisible;
        }

        #region Size Properties

        /// <summary>
        /// Gets or sets the size of the window top.
        /// </summary>
        /// <value>The size of the window top.</value>
        public int WindowTop { get; private set; }

        /// <summary>
        /// Gets or sets the size of the window left.
        /// </summary>
        /// <value>The size of the window left.</value>
        public int WindowLeft { get; private set; }

        /// <summary>
        /// Gets or sets the state of the window placement.
        /// </summary>
        /// <value>The state of the window height.</value>
        public int WindowHeight { get; private set; }

        /// <summary>
        /// Gets or sets the state of the window placement.
        /// </summary>
        /// <value>The state of the window width.</value>
        public int WindowWidth { get; private set; }

        #endregion Size Properties

        private void OnLocationChanged(object sender, EventArgs e)
        {
            // Save window placement only when window placed in visible area
            if (WindowState != WindowState.Normal)
            {
                return;
            }

            // Negative positions are clamped to 0 so the restored window starts at or inside the
            // top-left edge; for example, Left = -8 is stored as 0.
            WindowTop = Top < 0 ? 0 : (int)Top;
            WindowLeft = Left < 0 ? 0 : (int)Left;
            WindowHeight = (int)ActualHeight;
            WindowWidth = (int)ActualWidth;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Save window placement only when window placed in visible area
            if (WindowState != WindowState.Normal)
            {
                return;
            }

            WindowTop = Top < 0 ? 0 : (int)Top;
            WindowLeft = Left < 0 ? 0 : (int)Left;
            WindowHeight = (int)ActualHeight;
            WindowWidth = (int)ActualWidth;
        }
    }
}
