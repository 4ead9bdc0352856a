/*
 * Edits the device picked in the collection view: it receives the DeviceSelectionMessage, swaps in
 * that device and raises change notifications for every public property so all bindings re-read
 * it. Baud rate, data bits and name are passed straight to the device. Choosing a port name copies
 * the current baud and bits into the device's PortConfig and registers a communication port
 * through the port factory, showing any factory exception in a dialog. The port-name, newline,
 * baud and data-bits lists are filled once at construction, and port names are refilled when the
 * comport repository raises Update. The executor's port-open state is marshalled onto the
 * dispatcher and disables configuration and channel editing while a port is open.
 */
namespace FennoLin.VMux.Desktop.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using FennoLin.Common.HelperClasses;
    using FennoLin.Common.Logger;
    using FennoLin.VMux.Core;
    using FennoLin.VMux.Core.Enums;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Desktop.Helper;
    using FennoLin.VMux.Infrastructure.Common;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;
    using FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;
    using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
    using GongSolutions.Wpf.DragDrop;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Properties;

    public class DeviceDetailViewModel : CommonNotification, IDeviceDetailViewModel, IDisposable
    {
        private readonly IPortFactory _portFactory;
        private readonly IAppSettings _appSettings;
        private readonly IChannelCreator _channelCreator;
        private IDropTarget _channelDropHandler;
        private readonly IComportRepository _comportRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly INewLineItemRepository _newLineRepository;
        private readonly IDialogService _dialogService;
        private readonly IVirtualMuxExecutor _virtualMuxExecutor;
        private IDevice _device;
        /// <summary>
        /// Backing field for IsPortOpen; the channel CanExecute methods read it directly.
        /// </summary>
        private bool _isPortOpen;

        public DeviceDetailViewModel(IComportRepository comportRepository, IEventAggregator eventAggregator, IDialogService dialogService,
            IAppSettings appSettings, IChannelCreator channelCreator, IPortFactory portFactory,
            INewLineItemRepository newLineRepository, IVirtualMuxExecutor virtualMuxExecutor)
        {
            _comportRepository = comportRepository;
            _eventAggregator = eventAggregator;
            _dialogService = dialogService;
            _appSettings = appSettings;
            _channelCreator = channelCreator;
            _portFactory = portFactory;
            _newLineRepository = newLineRepository;
            _virtualMuxExecutor = virtualMuxExecutor;

            AddChannelCommand = new ActionCommand(OnExecuteAddChannelCommand, OnCanExecuteAddChannelCommand);
            RemoveChannelCommand = new ActionCommand(OnExecuteRemoveChannelCommand, OnCanExecuteRemoveChannelCommand);
            ConfigDeviceCommand = new ActionCommand(OnExecuteConfigDeviceCommand, OnCanExecuteConfigDeviceCommand);

            // Initialize runs before the Update subscription, so ComportNames already exists when
            // UpdatePortComboBoxNames clears and refills it.
            Initialize();

            _comportRepository.Update += OnComportRepositoryUpdate;
            _virtualMuxExecutor.PortOpenChanged += OnVirtualMuxExecutor_PortOpenChanged;
            // The collection view publishes this message only for non-null selections, so that
            // path never sets Device to null.
            _eventAggregator.GetEvent<DeviceSelectionMessage>().Subscribe(DeviceSelectionMessageReceived);
        }

        private void DeviceSelectionMessageReceived(IDevice obj)
        {
            Device = obj;
        }

        public IDropTarget ChannelDropHandler
        {
            get => _channelDropHandler ?? (_channelDropHandler = new ChannelDropHandler());
            set
            {
                _channelDropHandler = value;
                OnPropertyChanged(nameof(ChannelDropHandler));
            }
        }

        public bool IsPortOpen
        {
            get => _isPortOpen;
            set
            {
                if (_isPortOpen == value) return;
                _isPortOpen = value;
                OnPropertyChanged(nameof(IsPortOpen));
            }
        }

        // Update UI
        private void OnComportRepositoryUpdate(object sender, ComportCollectionChangedArgs e)
        {
            try
            {
                // Events raised by senders that are not an IComportRepository are ignored.
                if (!(sender is IComportRepository))
                    return;
                // BeginInvoke only queues the refresh, so the catch covers scheduling, not
                // exceptions thrown later while the list is refilled on the dispatcher.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) UpdatePortComboBoxNames);
            }
            catch (Exception err)
            {
                MessageLogger<DeviceDetailViewModel>.LogError(err, "Comport Repository Update Exception Handling");
            }
        }

        // Update UI
        private void OnVirtualMuxExecutor_PortOpenChanged(object sender, bool e)
        {
            // The property is set on the dispatcher so its change notification reaches bindings on
            // the UI thread; the setter ignores repeated values.
            Application.Current.Dispatcher.BeginInvoke((Action)(() => IsPortOpen = e));
        }

        #region Command Actions

        private void OnExecuteConfigDeviceCommand(object obj)
        {
            _channelCreator.SetDeviceConfigViewModel(Device);
        }

        private bool OnCanExecuteConfigDeviceCommand(object arg)
        {
            // Device configuration is allowed only while no port is open.
            return !IsPortOpen;
        }

        private void UpdatePortComboBoxNames()
        {
            // The refill keeps the repository's order, while Initialize sorts; for example, names
            // "COM3","COM1" first show as COM1, COM3 and after an Update show as COM3, COM1.
            ComportNames.Clear();
            foreach (var newItem in _comportRepository.GetComportNames())
            {
                ComportNames.Add(newItem);
            }
        }
        #endregion
       

        #region Dependancy Properties

        public ICommand AddChannelCommand { get; private set; }
        public ICommand RemoveChannelCommand { get; private set; }
        public ICommand ConfigDeviceCommand { get; set; }
        
        public ObservableCollection<object> Channels { get; set; }

        public IDevice Device
        {
            get => _device;
            set
            {
                // Reselecting the same instance returns early without refreshing bindings.
                if (_device == value)
                    return;
                _device = value;
                if (_device == null)
                {
                    // With no device, Channels is replaced by a new empty list, so the last
                    // device's own collection is left untouched.
                    Channels = new ObservableCollection<object>();
                }
                else
                {
                    // Channels points to the device's own collection, so channel changes made on
                    // that collection appear in bound lists.
                    Channels = _device.Channels;
                }
                // Notifies every public property at once, because almost all of them read through
                // Device.
                UpdateControlUi();
            }
        }

        public IChannel SelectedChannel { get; set; }
        public ObservableCollection<int> DataBaudList { get; set; }

        public ObservableCollection<string> ComportNames { get; set; }

        public ObservableCollection<string> NewLineItemNames { get; set; }

        public ObservableCollection<int> DataBitsList { get; set; }
       

        public int DataBaud
        {
            // Without a registered port the first DataBaudList entry is shown, or 0 if the list is
            // empty; for a list of 9600 and 115200 that is 9600.
            get => Device?.CommunicationPort != null ? Device.CommunicationPort.DataBaud : DataBaudList.FirstOrDefault();
            set
            {
                if (Device == null || Device.CommunicationPort == null)
                    return;
                // An unchanged value returns before raising a notification.
                if (Device.CommunicationPort.DataBaud == value)
                    return;

                Device.CommunicationPort.DataBaud = value;
                OnPropertyChanged(nameof(DataBaud));
            }
        }

        public int DataBits
        {
            // Same fallback as DataBaud, using the first DataBitsList entry or 0.
            get => Device?.CommunicationPort != null ? Device.CommunicationPort.DataBits : DataBitsList.FirstOrDefault();
            set
            {
                if (Device == null || Device.CommunicationPort == null)
                    return;
                if (Device.CommunicationPort.DataBits == value)
                    return;

                Device.CommunicationPort.DataBits = value;
                OnPropertyChanged(nameof(DataBits));
            }
        }

        public IEnumerable<ParserTypes> DeviceTypes => Enum.GetValues(typeof(ParserTypes)).Cast<ParserTypes>();

        public ParserTypes DeviceType
        {
            // Reads Device directly with no null check, unlike the neighbouring properties.
            get => Device.DeviceType;
            set
            {
                Device.DeviceType = value;
                OnPropertyChanged(nameof(DeviceType));
            }
        }

        private string _deviceName;
        public string DeviceName
        {
            // Each read refreshes _deviceName from Device, so the setter's equality check compares
            // against the name most recently read.
            get { return _deviceName = Device == null ? string.Empty : Device.DeviceName; }
            set
            {
                if (_deviceName == value)
                    return;
                _deviceName = value;
                OnPropertyChanged(nameof(DeviceName));
                if (Device == null) return;
                Device.DeviceName = _deviceName;
            }
        }

        public string ComportName
        {
            get
            {
                if (Device?.CommunicationPort == null)
                    return string.Empty;
                return Device.CommunicationPort.PortName;
            }
            set
            {
                if (Device == null) return;
                if (string.IsNullOrEmpty(value))
                    return;

                if (Device.CommunicationPort == null)
                {
                    Device.PortConfig.PortName = value;
                    // With no CommunicationPort, the DataBaud and DataBits getters return the
                    // first entries of their lists, so a newly registered port starts with those
                    // defaults.
                    Device.PortConfig.DataBaud = DataBaud;
                    Device.PortConfig.DataBits = DataBits;

                    try
                    {
                        var comport = _portFactory.RegisterCommunicationPortByDevice(Device);
                        // The factory result is only used when it is not null; otherwise
                        // CommunicationPort stays null and the combo box goes on showing
                        // an empty name.
                        if (comport != null)
                        {
                            Device.CommunicationPort = comport;
                        }

                        // The notification is raised even when the factory returned null, so
                        // bindings re-read the still-empty name.
                        OnPropertyChanged(nameof(ComportName));
                    }
                    catch (Exception e)
                    {
                        // Factory exceptions are shown to the user as an error dialog.
                        _dialogService.ShowMessage(e.Message, Resources.Error, DialogButton.Ok, DialogImage.Error);
                    }
                }
                else
                {
                    // A new port is registered only when the name actually differs from the
                    // current port's name.
                    if (Device.CommunicationPort.PortName != value)
                    {
                        try
                        {
                            // always apply the lates settings to the portconfig of the device
                            Device.PortConfig.DataBaud = DataBaud;
                            Device.PortConfig.DataBits = DataBits;
                            // change the port name
                            Device.PortConfig.PortName = value;
                            // Registers a port for the updated PortConfig; on success it replaces
                            // the device's CommunicationPort.
                            var comport = _portFactory.RegisterCommunicationPortByDevice(Device);

                            if (comport != null)
                            {
                                Device.CommunicationPort = comport;
                            }
                        }
                        catch (Exception e)
                        {
                            _dialogService.ShowMessage(e.Message, Resources.Error, DialogButton.Ok, DialogImage.Error);
                            // On failure this return skips the ComportName notification below.
                            return;
                        }
                    }

                    // Raised even when the chosen name matched the current port name.
                    OnPropertyChanged(nameof(ComportName));
                }
            }
        }
        #endregion

        #region Helper

        private void UpdateControlUi()
        {
            // GetProperties returns the public instance and static properties of the runtime type,
            // including inherited ones, so each gets a PropertyChanged call.
            foreach (var property in GetType().GetProperties())
            {
                OnPropertyChanged(property.Name);
            }
        }

        private void Initialize()
        {
            // Port names are sorted only for this first fill.
            ComportNames = new ObservableCollection<string>(_comportRepository.GetComportNames().OrderBy(i => i));
            NewLineItemNames = new ObservableCollection<string>(_newLineRepository.GetNewLineItemNames());

            // The settings lists supply the choices and the fallback values used by DataBits and
            // DataBaud.
            DataBitsList = new ObservableCollection<int>(_appSettings.DataBitList);
            DataBaudList = new ObservableCollection<int>(_appSettings.DataBaudList);
        }
        #endregion

        #region Add Channel

        private bool OnCanExecuteRemoveChannelCommand(object obj)
        {
            // Removal needs a device, at least one channel, a selected channel, and no open port.
            return Device != null && Channels != null && Channels.Count > 0 && SelectedChannel != null &&
                   !_isPortOpen;
        }

        private void OnExecuteRemoveChannelCommand(object obj)
        {
            // The channel is removed through the device, which owns the collection that Channels
            // points to.
            Device.RemoveChannel(SelectedChannel);
        }

        private bool OnCanExecuteAddChannelCommand(object obj)
        {
            // Adding needs a device with a channel collection and no open port.
            return Device != null && Device.Channels != null && !_isPortOpen;
        }

        private void OnExecuteAddChannelCommand(object obj)
        {
            // The channel creator decides what kind of channel to add from the device.
            _channelCreator.AddNewChannelByDeviceType(Device);
        }
        #endregion

        public override void Dispose()
        {
            // Detaches all three subscriptions made in the constructor, each guarded against a
            // null source.
            _eventAggregator?.GetEvent<DeviceSelectionMessage>().Unsubscribe(DeviceSelectionMessageReceived);
            if (_virtualMuxExecutor != null)
                _virtualMuxExecutor.PortOpenChanged -= OnVirtualMuxExecutor_PortOpenChanged;
            if (_comportRepository != null)
                _comportRepository.Update -= OnComportRepositoryUpdate;
        }
    }
}
