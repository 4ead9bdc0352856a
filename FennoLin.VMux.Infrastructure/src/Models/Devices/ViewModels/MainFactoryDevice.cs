/*
 * Wraps one IDevice as a bindable entry that lets the user pick a serial port, data bits and baud
 * rate, and binds the device to the chosen port through the port factory. The constructor fills
 * PortNames from the factory with a "-" placeholder at index 0 and subscribes to the factory's
 * port-list change event, which Dispose removes again. Setting PortName runs UpdatePort, which
 * releases the previous registration, stores a fresh port config on the device and registers the
 * new port. The setter records the new name only when that succeeds. Derived classes supply the
 * concrete device through the protected constructor.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Protocols.Globals;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    public abstract class MainFactoryDevice : CommonNotification
    {
        /// <summary>
        /// Placeholder entry meaning "no port chosen". UpdatePort treats any port name containing
        /// it as no port and skips unregistering or registering for that side.
        /// </summary>
        protected readonly string SelectOne;
        /// <summary>
        /// The constructor dereferences this factory straight away, so a null factory throws there
        /// rather than later.
        /// </summary>
        protected IPortFactory _portFactory;
        protected IAppSettings _appSettings;

        #region  [  Properties  ]

        private IDevice _device;

        public IDevice Device
        {
            get => _device;
            protected set => _device = value;
        }

        private ObservableCollection<string> _portNames;

        public ObservableCollection<string> PortNames
        {
            get => _portNames;
            set
            {
                _portNames = value;
                OnPropertyChanged(nameof(PortNames));
            }
        }

        /// <summary>
        /// These lists are read from the settings on every get. The chosen values land in DataBit
        /// and DataBaud, which UpdatePort copies into each new port config.
        /// </summary>
        public IEnumerable<int> DataBits => _appSettings.DataBitList;

        public IEnumerable<int> DataBauds => _appSettings.DataBaudList;

        #endregion

        #region  [  Constructor  ]

        protected MainFactoryDevice(IDevice device, IPortFactory portFactory, IAppSettings appSettings)
        {
            SelectOne = "-";

            _portFactory = portFactory;
            _appSettings = appSettings;

            Device = device;

            // PortName reads back this placeholder until a port has been bound successfully.
            _preSelectedPortName = SelectOne;
            // The names are sorted with the default string comparer, so "COM10" sorts before
            // "COM2". The placeholder is inserted afterwards so it always stays first.
            PortNames = new ObservableCollection<string>(_portFactory.GetPortNames().OrderBy(i => i));
            PortNames.Insert(0, SelectOne);

            // Dispose removes this handler. While it stays attached, the factory's event keeps a
            // reference to this instance.
            _portFactory.ComportPortNamesChanged += OnPortNamesChanged;
        }

        #endregion

        #region  [  EventHandling  ]

        private void OnPortNamesChanged(ComportCollectionChangedArgs eArgs)
        {
            // Invoke runs the replacement on the application's UI dispatcher and blocks the
            // raising thread until it finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The whole collection is replaced rather than edited, so the PortNames setter
                // raises one change notification. Unlike the constructor, this list keeps the
                // order in which GetPortNames returns the names.
                PortNames = new ObservableCollection<string>(_portFactory.GetPortNames());
                PortNames.Insert(0, SelectOne);
            });
        }

        #endregion

        #region [  Properties  ]


        private string _imageSource;

        public string ImageSource
        {
            get => _imageSource;
            // Unlike the other settable properties here, this setter raises no PropertyChanged.
            set => _imageSource = value;
        }

        private bool _selectedDevice;

        public bool SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                _selectedDevice = value;
                OnPropertyChanged(nameof(SelectedDevice));
            }
        }

        private string _errorMessage;

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        private int _dataBit;
        public int DataBit
        {
            get => _dataBit;
            set
            {
                _dataBit = value;
                OnPropertyChanged(nameof(DataBit));
            }
        }

        private int _dataBaud;
        public int DataBaud
        {
            get => _dataBaud;
            set
            {
                _dataBaud = value;
                OnPropertyChanged(nameof(DataBaud));
            }
        }

        private string _preSelectedPortName;
        private string _selectedPortName;
        /// <summary>
        /// The getter returns the last successfully bound name, not the last requested one. A
        /// rejected selection therefore reads back as the previous value or as the placeholder.
        /// </summary>
        public string PortName
        {
            get => _preSelectedPortName;
            set
            {
                // Null or empty input is ignored without any notification, so the bound control
                // keeps showing whatever it held.
                if (string.IsNullOrEmpty(value)) return;

                ErrorMessage = string.Empty;
                _selectedPortName = value;

                // On failure the notification still fires so a bound view re-reads the getter and
                // drops the rejected name. ErrorMessage already holds the reason, set by
                // UpdatePort.
                if (!UpdatePort(_preSelectedPortName, _selectedPortName))
                {
                    OnPropertyChanged(nameof(PortName));
                    return;
                }
                _preSelectedPortName = _selectedPortName;
                OnPropertyChanged(nameof(PortName));
            }
        }

        #endregion

        #region  [  Methods  ]

        /// <summary>
        /// Rebinds Device from the port named portName to newPortName and returns false if any step
        /// throws. On failure it sets ErrorMessage and clears Device.CommunicationPort. Example:
        /// "-" to "COM3" skips unregistering and registers COM3, while "COM3" to "-" unregisters
        /// and registers nothing.
        /// </summary>
        protected bool UpdatePort(string portName, string newPortName)
        {
            var result = true;

            var newConfig = new VirtualPortConfig()
            {
                DataBaud = DataBaud,
                DataBits = DataBit,
                NewLineCharString = GlobalStrings.Cr,
                NewLineCharStringOut = GlobalStrings.CrLf,
                PortName = newPortName,
                ReadTimeOut = -1,
                WriteTimeOut = 500
            };

            try
            {
                ErrorMessage = string.Empty;

                // Contains, not equality, so any name holding the placeholder text counts as "no
                // port".
                if (!portName.Contains(SelectOne))
                {
                    //Release the previously registered port before the new one is bound
                    var unregisterState =
                        _portFactory.UnregisterCommunicationPortByDevice(Device);
                    
                    // Device.PortConfig is replaced only below, so this log line names the old
                    // port.
                    MessageLogger<MainFactoryDevice>.LogVerbose(nameof(UpdatePort), Device.DeviceName ?? "", 
                        $"Unregister com port: {Device.PortConfig.PortName} successful? Result: {unregisterState.ToString()}");
                }

                // Reset before registering: if registration throws after this point, the PortName
                // setter does not overwrite the field, and PortName then reads as the placeholder.
                _preSelectedPortName = SelectOne;

                // Set before registering so the registration call, which receives the whole
                // device, already sees the new port name and line settings.
                Device.PortConfig = newConfig;

                //Set new registered port
                if (!newPortName.Contains(SelectOne))
                {
                    var newPort = _portFactory.RegisterCommunicationPortByDevice(Device);
                    Device.CommunicationPort = newPort;

                    MessageLogger<MainFactoryDevice>.LogVerbose(nameof(UpdatePort), Device.DeviceName ?? "", 
                        $"Com port: {Device.PortConfig.PortName} registered successful");
                }
            }
            catch (PortIsAlreadyInUseException ePort)
            {
                // All three handlers do the same work: return false, surface the message and clear
                // the device's port. They differ only in what they log.
                result = false;
                ErrorMessage = ePort.Message;
                Device.CommunicationPort = null;

                MessageLogger<MainFactoryDevice>.LogError(ePort,
                    nameof(UpdatePort), Device.DeviceName ?? "", $"PortIsAlreadyInUseException: ");
            }
            catch (NullReferenceException eNull)
            {
                result = false;
                ErrorMessage = eNull.Message;
                Device.CommunicationPort = null;

                MessageLogger<MainFactoryDevice>.LogError(eNull,
                    nameof(UpdatePort), Device.DeviceName ?? "",  eNull.Message);
            }
            catch (Exception e)
            {
                result = false;
                ErrorMessage = e.Message;
                Device.CommunicationPort = null;

                MessageLogger<MainFactoryDevice>.LogError(e,
                    nameof(UpdatePort), Device.DeviceName ?? "", $"UpdatePort main exception");
            }

            return result;
        }

        /// <summary>
        /// Detaches from the factory event so later port-list changes no longer reach this
        /// instance. Device may be null here, hence the null-conditional in the log call.
        /// </summary>
        public override void Dispose()
        {
            if (_portFactory != null)
            {
                _portFactory.ComportPortNamesChanged -= OnPortNamesChanged;
            }
            MessageLogger<MainFactoryDevice>.LogVerbose(nameof(Dispose), Device?.DeviceName ?? "",
                "Main device factory disposed");


        }

        #endregion
    }
}
