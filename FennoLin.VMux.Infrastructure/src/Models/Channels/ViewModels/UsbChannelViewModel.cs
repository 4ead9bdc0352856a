/*
 * Binds one USB probe channel's serial-port settings and connection state to a WPF view. The
 * constructor stores the channel, port factory and settings. Initialize then fills the port,
 * data-bit, baud and parity choices, builds the connect and measurement commands, and listens for
 * port-list changes. Choosing a port name runs UpdatePort, which unregisters the previous port
 * from the factory and registers a new one for the channel. ConnectCommand then opens or closes
 * that port and routes received text into Measurement. A "-" entry stands for no port and is kept
 * first in the port list.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using System;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace FennoLin.VMux.Infrastructure.Models.Channels.ViewModels
{
    public class UsbChannelViewModel : CommonNotification
    {
        #region Variables

        /// <summary>
        /// Placeholder meaning no port is chosen; every check against it uses Contains, so it is a
        /// substring match rather than equality.
        /// </summary>
        private readonly string _defaultComName;
        private readonly IPortFactory _portFactory;
        private readonly IAppSettings _appSettings;

        private readonly UsbProbeChannel _usbProbeChannel;

        private string _imageSource;
        private ICommand _connectCommand;
        private ICommand _requestMeasurementCommand;
        private ObservableCollection<int> _dataBits;
        private ObservableCollection<int> _dataBauds;
        private ObservableCollection<Parity> _parities;

        private bool _isSelected;
        private bool _isError;
        private string _errorMessage;
        private string _measurement;
        private bool _isConnected;
        private string _comportName;
        /// <summary>
        /// Keeps the last requested port name even when UpdatePort rejects it; _comportName holds
        /// the name actually in effect.
        /// </summary>
        private string _newComportName;
        /// <summary>
        /// _dataBit and _dataBaud only record the last value set; the DataBit and DataBaud getters
        /// read the channel's PortConfig instead.
        /// </summary>
        private int _dataBit;
        private int _dataBaud;
        private Parity _parity;
        private string _serialNumber;
        private ObservableCollection<string> _comportNames;


        #endregion


        #region Properties
        public UsbProbeChannel UsbProbeChannel => _usbProbeChannel;
        public string ImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                _imageSource = value;
            }
        }
        public ObservableCollection<string> ComportNames
        {
            get
            {
                return this._comportNames;
            }
            private set
            {
                this._comportNames = value;
                OnPropertyChanged("ComportNames");
            }
        }
        public ICommand ConnectCommand
        {
            get
            {
                return _connectCommand;
            }
            private set
            {
                _connectCommand = value;
            }
        }
        public ICommand RequestMeasurementCommand
        {
            get
            {
                return _requestMeasurementCommand;
            }
            private set
            {
                _requestMeasurementCommand = value;
            }
        }
        public ObservableCollection<int> DataBits
        {
            get
            {
                return this._dataBits;
            }
            private set
            {
                this._dataBits = value;
            }
        }
        public ObservableCollection<int> DataBauds
        {
            get
            {
                return this._dataBauds;
            }
            private set
            {
                this._dataBauds = value;
            }
        }
        public ObservableCollection<Parity> Parities
        {
            get
            {
                return this._parities;
            }
            private set
            {
                this._parities = value;
            }
        }
        #endregion

        #region Constructor
        public UsbChannelViewModel(UsbProbeChannel usbProbeChannel, IPortFactory portFactory, IAppSettings appSettings)
        {
            _defaultComName = "-";
            _usbProbeChannel = usbProbeChannel;
            _portFactory = portFactory;
            _appSettings = appSettings;

            ErrorMessage = string.Empty;

            Initialize();
        }
        #endregion


        #region PublicMethods
        #endregion

        #region PrivateMethods
        private void Initialize()
        {
            ComportNames = new ObservableCollection<string>(this._portFactory.GetPortNames().OrderBy(i => i));
            DataBits = new ObservableCollection<int>(this._appSettings.DataBitList);
            DataBauds = new ObservableCollection<int>(this._appSettings.DataBaudList);
            Parities = new ObservableCollection<Parity>(Enum.GetValues(typeof(Parity)).Cast<Parity>());
            this.ConnectCommand = new ActionCommand(OnConnectExecute, CanConnect);
            this.RequestMeasurementCommand = new ActionCommand(OnRequestMeasurement, CanRequestMeasurement);
            // The names are sorted before the placeholder is inserted at index 0, so "-" stays
            // first whatever the sort order.
            this.ComportNames.Insert(0, _defaultComName);
            // Sets the field directly, bypassing the ComportName setter, so construction registers
            // and unregisters no port.
            this._comportName = _defaultComName;
            // The port factory calls back whenever its port list changes; OnPortNamesChanged
            // rebuilds ComportNames in response.
            this._portFactory.ComportPortNamesChanged += OnPortNamesChanged;
        }

        private void OnRequestMeasurement(object b)
        {
            if (UsbProbeChannel == null) return;

            // The flag is set before sending; if no communication port is assigned, the
            // null-conditional chain sends nothing but the flag remains set.
            UsbProbeChannel.IsDeviceIdRequested = true;
            this.UsbProbeChannel?.CommunicationPort?.SendMessageToPort(this.UsbProbeChannel.TelegramString);
        }

        private bool CanRequestMeasurement(object b)
        {
            return IsConnected;
        }

        private void OnPortNamesChanged(ComportCollectionChangedArgs obj)
        {
            // Invoke runs the rebuild synchronously on the application dispatcher, so the bound
            // collection is replaced on the UI thread whichever thread raised the event.
            Application.Current.Dispatcher.Invoke(Update_comport_names);
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        public bool IsError
        {
            get
            {
                return this._isError;
            }
            set
            {
                this._isError = value;
                OnPropertyChanged("IsError");
            }

        }
        public string ErrorMessage
        {
            get
            {
                return this._errorMessage;
            }
            set
            {
                this._errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }
        public string Measurement
        {
            get
            {
                return this._measurement;
            }
            set
            {
                this._measurement = value;
                OnPropertyChanged("Measurement");
            }
        }
        public bool IsConnected
        {
            get
            {
                return this._isConnected;
            }
            set
            {
                this._isConnected = value;
                OnPropertyChanged("IsConnected");
            }
        }
        public string ComportName
        {
            get
            {
                return this._comportName;
            }
            set
            {
                this.ErrorMessage = string.Empty;
                this._newComportName = value;

                // A null or empty selection clears ErrorMessage and then returns without touching
                // the port or raising a change.
                if (string.IsNullOrEmpty(this._newComportName)) return;

                // Both branches raise ComportName, so on failure the view re-reads _comportName
                // and the selection falls back. That can be "-" when UpdatePort reset the field
                // before registration failed.
                if (!this.UpdatePort(this._comportName, this._newComportName))
                {
                    OnPropertyChanged("ComportName");
                }
                else
                {
                    this._comportName = this._newComportName;
                    OnPropertyChanged("ComportName");
                }
            }
        }
        public int DataBit
        {
            // The value shown comes from the channel's PortConfig, and the setter writes through
            // to it, so the view always reflects the channel's configuration.
            get { return UsbProbeChannel.PortConfig.DataBits; }
            set
            {
                _dataBit = value;
                OnPropertyChanged("DataBit");
                UsbProbeChannel.PortConfig.DataBits = _dataBit;
            }
        }
        public int DataBaud
        {
            get { return UsbProbeChannel.PortConfig.DataBaud; }
            set
            {
                _dataBaud = value;
                OnPropertyChanged("DataBaud");
                UsbProbeChannel.PortConfig.DataBaud = _dataBaud;
            }
        }
        public Parity SelectedParity
        {
            get { return this._parity; }
            set
            {
                this._parity = value;
                this.SetChannelParity();
                OnPropertyChanged("SelectedParity");
            }
        }
        private void SetChannelParity()
        {
            // Parity is applied only when the channel's port is a ComPort with an open underlying
            // Port object; otherwise the selection stays only in _parity and PortConfig is not
            // updated.
            if (UsbProbeChannel.CommunicationPort is ComPort communicationPort &&
                communicationPort.Port != null)
            {
                UsbProbeChannel.PortConfig.Parity = this._parity;
                communicationPort.Parity = this._parity;
            }
        }
        public string SerialNumber
        {
            get
            {
                return this._serialNumber;
            }
            set
            {
                this._serialNumber = value;
                OnPropertyChanged("SerialNumber");
                // The serial number is pushed into the channel on every set, after the view is
                // notified.
                UsbProbeChannel.SerialNumber = this._serialNumber;
            }
        }
        private bool CanConnect(object b)
        {
            // Connecting is disabled while the selection is "-" or any name containing "-".
            return !ComportName.Contains(this._defaultComName);
        }
        private void OnConnectExecute(object obj)
        {
            // Removing the handler first means repeated connect and disconnect cycles never attach
            // it twice; only the connect branch adds it back.
            UsbProbeChannel.DataReceivedEvent -= OnDataReceivedEvent;

            IsError = false;
            ErrorMessage = string.Empty;

            if (IsConnected)
            {
                try
                {
                    UsbProbeChannel.Disconnect();
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    IsError = true;
                }

                // IsConnected is cleared even when Disconnect throws, so the next execution always
                // attempts a connect.
                IsConnected = false;
            }
            else
            {
                UsbProbeChannel.DataReceivedEvent += OnDataReceivedEvent;
                try
                {
                    UsbProbeChannel.Connect();
                    // The connected state follows the port's IsPortOpen after Connect, rather than
                    // assuming success whenever no exception is raised.
                    IsConnected = UsbProbeChannel.CommunicationPort.IsPortOpen;
                }
                catch (PortIsAlreadyInUseException e)
                {
                    ErrorMessage = e.Message;
                    IsError = true;
                    IsConnected = false;
                }
                catch (NullReferenceException e)
                {
                    ErrorMessage = e.Message;
                    IsError = true;
                    IsConnected = false;
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    IsConnected = false;
                }
            }
        }
        private void OnDataReceivedEvent(object sender, string e)
        {
            // Each received string replaces Measurement and raises its change notification;
            // nothing is accumulated.
            Measurement = e;
        }
        public override void Dispose()
        {
            // Detaches only the data-received handler from the channel.
            UsbProbeChannel.DataReceivedEvent -= this.OnDataReceivedEvent;
        }
        /// <summary>
        /// Switches the channel from portName to newPortName and returns false if any step throws,
        /// with the message placed in ErrorMessage. Example: from "-" to "COM3", unregistering is
        /// skipped, PortConfig.PortName becomes "COM3", a port is registered and assigned, and
        /// parity is reapplied.
        /// </summary>
        private bool UpdatePort(string portName, string newPortName)
        {
            var result = true;
            try
            {
                ErrorMessage = string.Empty;

                // A previous real port is released from the factory before the new one is
                // registered; when the previous selection was "-", there is nothing to release.
                if (!portName.Contains(this._defaultComName))
                {
                    if (SelectedParity != Parity.None &&
                        UsbProbeChannel.CommunicationPort is ComPort communicationPort &&
                        communicationPort.Port != null)
                    {
                        // Before unregistering, the old port's parity is reset to None whenever a
                        // non-None parity is selected.
                        communicationPort.Port.Parity = Parity.None;
                    }

                    this._portFactory.UnregisterCommunicationPortByDevice(UsbProbeChannel);
                }

                // The effective name is reset to "-" before registering, so if registration
                // throws, the view falls back to no port rather than the old one.
                this._comportName = _defaultComName;
                UsbProbeChannel.PortConfig.PortName = newPortName;

                if (!newPortName.Contains(this._defaultComName))
                {
                    ICommunication comPort = this._portFactory.RegisterCommunicationPortByDevice(UsbProbeChannel);

                    UsbProbeChannel.CommunicationPort = comPort;

                    // Reapplies the stored parity selection to the newly registered port.
                    this.SetChannelParity();
                }
            }
            catch (PortIsAlreadyInUseException e)
            {
                // Port-in-use and null-reference failures are logged as warnings, while any other
                // exception is logged as an error with the exception attached; all three return
                // false.
                result = false;
                ErrorMessage = e.Message;
                MessageLogger<UsbChannelViewModel>.LogWarning(e.Message);
            }
            catch (NullReferenceException e)
            {
                result = false;
                ErrorMessage = e.Message;
                MessageLogger<UsbChannelViewModel>.LogWarning(e.Message);
            }
            catch (Exception e)
            {
                result = false;
                ErrorMessage = e.Message;
                MessageLogger<UsbChannelViewModel>.LogError(e, "UpdatePort main exception");
            }

            return result;
        }

        private void Update_comport_names()
        {
            ComportNames = new ObservableCollection<string>(this._portFactory.GetPortNames().OrderBy(i => i));
            this.ComportNames.Insert(0, _defaultComName);
            // After replacing the list, ComportName is re-raised so the bound selection is matched
            // again against the new items.
            OnPropertyChanged("ComportName");
        }
        #endregion
    }
}
