/*
 * Acts as the shell's view model, holding the executor, settings and child view models it receives
 * and exposing them for binding. The constructor stores them and wires the executor's port-state
 * and error events plus the validation helper's trial-days event. It then runs a first port
 * availability check and finally subscribes to the COM port repository's update event. Repository
 * updates and executor errors are moved onto the WPF dispatcher before rechecking ports or showing
 * a dialog. UpdateChannelsCommand pushes channel changes only while the port is closed, and
 * Closing detaches handlers and disposes the mux view model and executor at exit.
 */
using System;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Infrastructure;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;
using FennoLin.VMux.Infrastructure.Models;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Unity;

namespace FennoLin.VMux.Desktop.ViewModels
{
    /// <summary>
    /// ShellViewModel der Viewmodel der als Shel dient 
    /// </summary>
    public class ShellViewModel : CommonNotification
    {
        #region Private Member
        /// <summary>
        /// Controller indicating if the view model is being initialized right now
        /// </summary>
        bool _inLoading = false;

        readonly IDialogService _dialogService;
        private readonly IComportRepository _comportRepository;
        private readonly IValidationHelper _validationHelper;

        #endregion

        #region IsConfigMode var and property

        private bool _isConfigMode;

        public bool IsConfigMode
        {
            get { return _isConfigMode; }
            set
            {
                if (_isConfigMode == value)
                {
                    return;
                }

                _isConfigMode = value;
                OnPropertyChanged(nameof(IsConfigMode));
            }
        }
        #endregion
        #region IsChannelCollectionChanged var and property
        private bool _isChannelCollectionChanged;

        public bool IsChannelCollectionChanged
        {
            get { return _isChannelCollectionChanged; }
            set
            {
                if (_isChannelCollectionChanged == value)
                {
                    return;
                }

                _isChannelCollectionChanged = value;
                OnPropertyChanged(nameof(IsChannelCollectionChanged));
            }
        }
        #endregion
        #region fields

        private IAppSettings _appSettings;
        private IVirtualMuxExecutor _virtualMuxExecutor;
        private IDeviceAddViewModel _deviceAddViewModel;
        private IDeviceCollectionViewModel _deviceCollectionViewModel;
        private IDeviceDetailViewModel _deviceDetailViewModel;
        private IVMuxViewModel _vMuxViewModel;
        private System.Windows.Input.ICommand _updateChannelsCommand;

        #endregion

        #region Konstruktor

        /// <summary>
        /// Konstruktor der ShellViewModel
        /// </summary>
        /// <param name="virtualMuxExecutor"></param>
        /// <param name="appSettings"></param>
        /// <param name="dialogService"></param>
        /// <param name="deviceAddViewModel"></param>
        /// <param name="deviceCollectionViewModel"></param>
        /// <param name="deviceDetailViewModel"></param>
        /// <param name="vMuxViewModel"></param>
        /// <param name="comportRepository"></param>
        /// <param name="validationHelper"></param>
        public ShellViewModel(
            IVirtualMuxExecutor virtualMuxExecutor,
            IAppSettings appSettings,
            IDialogService dialogService,
            IDeviceAddViewModel deviceAddViewModel,
            IDeviceCollectionViewModel deviceCollectionViewModel,
            IDeviceDetailViewModel deviceDetailViewModel,
            IVMuxViewModel vMuxViewModel,
            IComportRepository comportRepository, IValidationHelper validationHelper)
        {
            
                // Only these three arguments are checked. The repository and validation helper are
                // dereferenced further down, so they must not be null either.
                if (dialogService == null || virtualMuxExecutor == null || appSettings == null)
                {
                    throw new ArgumentNullException();
                }

                _dialogService = dialogService;
                _comportRepository = comportRepository;
                _validationHelper = validationHelper;
                IsConfigMode = true;
                _inLoading = true;
                AppSettings = appSettings;
                VirtualMuxExecutor = virtualMuxExecutor;
                DeviceAddViewModel = deviceAddViewModel;
                DeviceCollectionViewModel = deviceCollectionViewModel;
                DeviceDetailViewModel = deviceDetailViewModel;
                VMuxViewModel = vMuxViewModel;

                // Commands and handlers are set up only after every dependency is stored, because
                // HandleEvents reads VirtualMuxExecutor and the validation helper.
                InitializeCommands();
                HandleEvents();
                _inLoading = false;

                // Subscribed last, after the initial check in HandleEvents. From then on, each
                // repository change triggers another availability check.
                _comportRepository.Update += ComportRepositoryOnUpdate;

                MessageLogger<ShellViewModel>.Log($"{AppSettings}");
        }

        private void ComportRepositoryOnUpdate(object sender, ComportCollectionChangedArgs eventArgs)
        {
            // Invoke runs the body synchronously on the UI thread, so the raising thread waits
            // until the check finishes. Bound properties such as IsBuyButtonVisible are read and
            // changed on that thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Events of type None are skipped only while the buy button is hidden. While it is
                // visible, every repository event, None included, leads to a recheck.
                if (eventArgs.ComportMonitorEventType == ComportMonitorEventType.None && IsBuyButtonVisible == false)
                    return;

                try
                {
                    if (sender is IComportRepository == false)
                        return;
                    _validationHelper?.CheckPortAvailable();
                }
                catch (Exception e)
                {
                    // Exceptions from the check are logged and swallowed so they do not escape the
                    // dispatcher callback.
                    MessageLogger<ShellViewModel>.LogError(e, "ComportRepositoryOnUpdate exception occurred");
                }
            });
        }

        private void OnExecutorErrorMessageChanged(object sender, string errorMessage)
        {
            // Shows the executor's error text on the UI thread. The null-conditional skips it when
            // there is no dialog service.
            System.Windows.Application.Current.Dispatcher.Invoke(() => { _dialogService?.ShowException(errorMessage, DialogImage.Error); });
        }

        /// <summary>
        /// Handling events
        /// </summary>
        private void HandleEvents()
        {
            VirtualMuxExecutor.PortOpenChanged += OnPortOpenChanged;
            _validationHelper.TrialDaysVisibleChangedEvent += OnTrialDaysVisibleChanged;

            // The trial-days handler is attached just above, so any trial-days change raised by
            // this first check already reaches OnTrialDaysVisibleChanged.
            _validationHelper.CheckPortAvailable();

            // Removing before adding keeps this instance subscribed at most once, even if
            // HandleEvents runs again.
            VirtualMuxExecutor.ErrorMessageChanged -= OnExecutorErrorMessageChanged;
            VirtualMuxExecutor.ErrorMessageChanged += OnExecutorErrorMessageChanged;
        }

        private void OnTrialDaysVisibleChanged(object sender, bool e)
        {
            // Reads the helper's current state instead of the event argument. When not visible,
            // the count shows "0" and the buy button is hidden.
            if (!_validationHelper.TrialDaysVisible)
            {
                TrialDays = "0";
                IsBuyButtonVisible = false;
                return;
            }

            // Example: a helper reporting 14 trial days sets TrialDays to "14" and shows the buy
            // button.
            TrialDays = _validationHelper.TrialDays.ToString();
            IsBuyButtonVisible = true;
        }

        /// <summary>
        /// Initialize the commands
        /// </summary>
        private void InitializeCommands()
        {
            UpdateChannelsCommand = new ActionCommand(OnUpdateChannels, OnCheckUpdateChannels);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Sets and gets the AppSettings property.
        /// </summary>
        public IAppSettings AppSettings
        {
            get { return _appSettings; }
            private set
            {
                _appSettings = value;
            }
        }

        /// <summary>
        /// Sets and gets the VirtualMuxExecutor property.
        /// </summary>
        public IVirtualMuxExecutor VirtualMuxExecutor
        {
            get { return _virtualMuxExecutor; }
            set
            {
                _virtualMuxExecutor = value;
            }
        }

        /// <summary>
        /// Sets and gets the DeviceAddViewModel property.
        /// </summary>
        public IDeviceAddViewModel DeviceAddViewModel
        {
            get { return _deviceAddViewModel; }
            private set
            {
                _deviceAddViewModel = value;
            }
        }

        /// <summary>
        /// Sets and gets the DeviceCollectionViewModel property.
        /// </summary>
        public IDeviceCollectionViewModel DeviceCollectionViewModel
        {
            get { return _deviceCollectionViewModel; }
            private set
            {
                _deviceCollectionViewModel = value;
            }
        }

        /// <summary>
        /// Sets and gets the DeviceDetailViewModel property.
        /// </summary>
        public IDeviceDetailViewModel DeviceDetailViewModel
        {
            get { return _deviceDetailViewModel; }
            private set
            {
                _deviceDetailViewModel = value;
            }
        }

        /// <summary>
        /// Sets and gets the VMuxViewModel property.
        /// </summary>
        public IVMuxViewModel VMuxViewModel
        {
            get { return _vMuxViewModel; }
            private set
            {
                _vMuxViewModel = value;
            }
        }

        /// <summary>
        /// Sets and gets the UpdateChannelsCommand property.
        /// </summary>
        public System.Windows.Input.ICommand UpdateChannelsCommand
        {
            get { return _updateChannelsCommand; }
            set
            {
                _updateChannelsCommand = value;
            }
        }
        #endregion

        #region OnUpdateChannels Method

        private void OnUpdateChannels(object e)
        {
            try
            {
                VirtualMuxExecutor.UpdateChannels();
                // Cleared only after UpdateChannels returns, so after any failure the
                // pending-change flag stays set.
                IsChannelCollectionChanged = false;
            }
            catch (VirtualChannelException ex)
            {
                // Both handlers show the same message to the user. They differ only in the log
                // text.
                _dialogService.ShowException(ex.Message, DialogImage.Error);
                MessageLogger<ShellViewModel>.LogError(ex, "OnUpdateChannel", "Virtualchannel Exception Handling ");
            }
            catch (Exception ex)
            {
                _dialogService.ShowException(ex.Message, DialogImage.Error);
                MessageLogger<ShellViewModel>.LogError(ex, "OnUpdateChannel", "Exception Handling ");
            }
        }

        private bool OnCheckUpdateChannels(object e)
        {

            // Enabled only with an executor holding at least one device and a closed port, so this
            // command cannot update channels while the connection is open.
            return VirtualMuxExecutor != null && VirtualMuxExecutor.Devices.Count > 0 && IsPortOpen == false;
        }
        #endregion

        #region IsPortOpen
        private bool _isPortOpen;

        public bool IsPortOpen
        {
            get { return _isPortOpen; }
            set
            {
                // There is no equality check, so every assignment raises PropertyChanged, even
                // with an unchanged value.
                _isPortOpen = value;
                OnPropertyChanged(nameof(IsPortOpen));
            }
        }

        #endregion
        #region TrialDays
        private string _trialDays;

        public string TrialDays
        {
            get { return _trialDays; }
            set
            {
                _trialDays = value;
                OnPropertyChanged(nameof(TrialDays));
            }
        }

        #endregion
        #region IsBuyButtonVisible

        private bool _isBuyButtonVisible;

        public bool IsBuyButtonVisible
        {
            get { return _isBuyButtonVisible; }
            set
            {
                _isBuyButtonVisible = value;
                OnPropertyChanged(nameof(IsBuyButtonVisible));
            }
        }
        #endregion
        #region Methods

        public void OnLoaded()
        {
            MessageLogger<ShellViewModel>.Log("Start method OnLoaded ...");

            // Forwards the view's loaded notification to the mux view model received in the
            // constructor.
            VMuxViewModel.OnLoaded();
        }

        public void Closing()
        {
            // The tray's exit command calls this before shutting the application down.
            MessageLogger<ShellViewModel>.Log(nameof(Closing), "ShellViewModel", "Closing app started ...");
            if (_validationHelper != null)
            {
                _validationHelper.TrialDaysVisibleChangedEvent -= OnTrialDaysVisibleChanged;
            }

            // The error handler is removed before the executor is disposed, so messages raised
            // during disposal no longer open dialogs.
            VirtualMuxExecutor.ErrorMessageChanged -= OnExecutorErrorMessageChanged;
            VMuxViewModel.Dispose();
            VirtualMuxExecutor.Dispose();
        }

        #endregion

        #region IDisposable Member

        public override void Dispose()
        {
           
        }
        #endregion

        #region PortOpenChanged

        private void OnPortOpenChanged(object sender, bool isPortOpenChangedArgs)
        {
            // Same filter as in the tray view model: only executor senders update IsPortOpen,
            // which OnCheckUpdateChannels reads to enable or disable channel updates.
            if (!(sender is IVirtualMuxExecutor))
            {
                return;
            }

            IsPortOpen = isPortOpenChangedArgs;
        }
        #endregion
    }
}
