/*
 * Drives the tray icon's menu. Four commands minimize or hide the main WPF window, restore it,
 * exit the application, and toggle the multiplexer connection through the shared executor.
 * IsPortOpen mirrors the executor's port state. It is refreshed after each toggle and also from
 * the executor's PortOpenChanged event, so changes made elsewhere show up here too. Exiting first
 * resolves the shell view model from the service locator and runs its Closing before shutting
 * down. Connection problems, including port availability messages, are shown in a single error
 * dialog instead of being passed on.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace FennoLin.VMux.Desktop.ViewModels
{
    /// <summary>
    /// View model of the tray icon: shows, hides and closes the main window and connects the devices
    /// </summary>
    [Serializable]
    public class NotifyIconViewModel : CommonNotification, INotifyIconViewModel
    {
        /// <summary>
        /// Marked NonSerialized, so this field and the repository field are skipped when the class
        /// is serialized and are null on a deserialized instance.
        /// </summary>
        [NonSerialized] private readonly IDialogService _dialogService;
        private readonly IAppSettings _appSettings;
        [NonSerialized] private readonly IComportRepository _comportRepository;
        private readonly IVirtualMuxExecutor _virtualMuxExecutor;

        public IVirtualMuxExecutor VirtualMuxExecutor => _virtualMuxExecutor;

        public System.Windows.Input.ICommand ShowWindowCommand { get; private set; }

        public System.Windows.Input.ICommand HideWindowCommand { get; private set; }

        public System.Windows.Input.ICommand ExitApplicationCommand { get; private set; }

        public System.Windows.Input.ICommand ConnectDeviceCommand { get; private set; }

        #region IsPortOpen

        private bool _isPortOpen;

        public bool IsPortOpen
        {
            get { return _isPortOpen; }
            set
            {
                _isPortOpen = value;
                OnPropertyChanged(nameof(IsPortOpen));
            }
        }

        #endregion

        public NotifyIconViewModel(IVirtualMuxExecutor virtualMuxExecutor, IDialogService dialogService, IAppSettings appSettings, IComportRepository comportRepository)
        {
            _dialogService = dialogService;
            _appSettings = appSettings;
            _comportRepository = comportRepository;
            _virtualMuxExecutor = virtualMuxExecutor;
            // Subscribes before the initial read below, so a state change raised in between still
            // reaches IsPortOpen.
            VirtualMuxExecutor.PortOpenChanged += OnPortOpenChanged;
            InitializeCommands();
            IsPortOpen = VirtualMuxExecutor.IsPortOpen;
        }

        private void InitializeCommands()
        {
            ShowWindowCommand = new ActionCommand(OnShowWindow, OnCanShowWindow);
            HideWindowCommand = new ActionCommand(OnHideWindow, OnCanHideWindow);
            ExitApplicationCommand = new ActionCommand(OnExitApplication, OnCanExitApplication);
            ConnectDeviceCommand = new ActionCommand(OnConnectDevice, OnCanExecuteConnectDevice);
        }

        private void OnExitApplication(object e)
        {
            // Closing detaches the shell's handlers and disposes the mux view model and executor,
            // so it runs before Shutdown. The null-conditional skips it when no instance comes
            // back.
            ShellViewModel shellVm = ServiceLocator.Current.GetInstance<ShellViewModel>();
            shellVm?.Closing();

            System.Windows.Application.Current.Shutdown();
        }

        private bool OnCanExitApplication(object e)
        {
            return true;
        }

        private void OnHideWindow(object e)
        {
            // Always minimizes first. The setting then decides whether the window also leaves the
            // taskbar (hidden, reachable only from the tray) or stays visible as a minimized
            // window.
            System.Windows.Application.Current.MainWindow.WindowState = WindowState.Minimized;

            if (_appSettings != null && _appSettings.IsSystray)
            {
                System.Windows.Application.Current.MainWindow.Visibility = Visibility.Hidden;
            }
            else
            {
                System.Windows.Application.Current.MainWindow.Visibility = Visibility.Visible;
            }
        }

        private bool OnCanHideWindow(object e)
        {
            // Hide is enabled only while the window is visible, so it turns off once tray-only
            // mode has hidden the window.
            return System.Windows.Application.Current.MainWindow.Visibility == Visibility.Visible;
        }

        private void OnShowWindow(object e)
        {
            // WindowState has only Normal, Minimized and Maximized, so execution continues only
            // for an existing, minimized window. A window already on screen is left untouched.
            if (
                System.Windows.Application.Current.MainWindow == null ||
                System.Windows.Application.Current.MainWindow.WindowState == WindowState.Maximized ||
                System.Windows.Application.Current.MainWindow.WindowState == WindowState.Normal)
            {
                return;
            }

            // Restoring always maximizes, whatever size the window had before. Show and Activate
            // then bring a hidden window back and give it focus.
            System.Windows.Application.Current.MainWindow.Visibility = Visibility.Visible;
            System.Windows.Application.Current.MainWindow.WindowState = WindowState.Maximized;
            System.Windows.Application.Current.MainWindow.Show();
            System.Windows.Application.Current.MainWindow.Activate();
        }

        private bool OnCanShowWindow(object e)
        {
            return true;
        }

        /// <summary>
        /// Toggles the connection: an open port is disconnected, and a closed one is connected only
        /// after the availability check passes.
        /// </summary>
        private void OnConnectDevice(object obj)
        {
            try
            {
                if (VirtualMuxExecutor.IsPortOpen == true)
                {
                    VirtualMuxExecutor.Disconnect();

                }
                else
                {
                    // A failed check has already shown its own dialog. Returning here also skips
                    // the IsPortOpen refresh below.
                    if (CheckPortsAvailable() == false) return;
                    VirtualMuxExecutor.Connect();
                }

                // Re-reads the executor rather than assuming the toggle succeeded.
                IsPortOpen = VirtualMuxExecutor.IsPortOpen;
            }
            catch (AggregateException ex)
            {
                // Puts each inner exception's message on its own line so all failures appear in
                // one dialog. For example, two inner failures give a two-line message.
                StringBuilder sb = new StringBuilder();
                foreach (Exception innerException in ex.InnerExceptions)
                {
                    sb.AppendLine(innerException.Message);
                }
                _dialogService.ShowException(sb.ToString(), DialogImage.Error);
            }
            catch (Exception ex)
            {
                _dialogService.ShowException(ex.Message, DialogImage.Error);
            }
        }

        private bool OnCanExecuteConnectDevice(object e)
        {
            // Connecting needs a configured port and at least one device. The first test keeps the
            // others from dereferencing a null executor.
            return VirtualMuxExecutor != null &&
                   VirtualMuxExecutor.Port != null &&
                   VirtualMuxExecutor.Devices.Count > 0;
        }

        private bool CheckPortsAvailable()
        {
            // Each returned string describes one problem. A null or empty list means the ports are
            // usable and the method returns true.
            List<string> portAvailableMessage =
                CommunicationPortHelper.CheckArePortsAvailable(VirtualMuxExecutor, _comportRepository);

            if (portAvailableMessage != null && portAvailableMessage.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string message in portAvailableMessage)
                {
                    sb.AppendLine(message);
                }

                _dialogService.ShowException(sb.ToString(), DialogImage.Error);

                return false;
            }

            return true;
        }

        public override void Dispose()
        {
        }

        private void OnPortOpenChanged(object sender, bool isPortOpenChangedArgs)
        {
            // Ignores senders that are not an executor, then copies the new state so the tray
            // follows connects and disconnects started anywhere.
            if (!(sender is IVirtualMuxExecutor))
            {
                return;
            }

            IsPortOpen = isPortOpenChangedArgs;
        }
    }
}
