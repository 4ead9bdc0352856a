/*
 * Lets the user pick a serial port, baud and data bits for one Valvanex device, talk to the device
 * through a send box and a message list, and then commit or roll back. Picking a port name
 * re-registers the device's port with the port factory at once, while the chosen baud and data
 * bits are copied onto the live port only on Apply. Connect opens or closes the live port and
 * writes received text into the timestamped message list on the UI thread. Changes to the
 * factory's port list rebuild the choices until Apply, Cancel or Dispose detaches that handler.
 * Selecting a different device or a true mux port state also runs the Cancel path.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Protocols.Globals;

using Microsoft.Practices.Prism.PubSubEvents;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    /// <summary>
    /// Edits one Valvanex device's port while its config view is shown. The start config is cloned
    /// so that Cancel can restore it. Apply or Cancel unsubscribes, disconnects and closes the
    /// view.
    /// </summary>
    public class ValvanexDeviceConfigViewModel : CommonConfigViewModel
    {
        #region 'Declarations'

        /// <summary>
        /// Placeholder entry meaning no port, set to "-" in the constructor and always listed first
        /// in PortNames; UpdatePort and OnApplyExecute treat any port name containing it as no
        /// port.
        /// </summary>
        private readonly string _noPortString;
        private readonly IAppSettings _appSettings;
        private readonly IPortFactory _portFactory;
        private readonly IViewService _viewService;
        /// <summary>
        /// Clone of the device's config taken when the editor opens; Cancel puts this object back
        /// as the device's PortConfig and registers a port from it again.
        /// </summary>
        private IPortConfig? _initPortConfig;
        /// <summary>
        /// Port registered by UpdatePort during this edit. It is null when none was registered or
        /// after the old port was unregistered; Apply and Cancel test it to see whether the port
        /// changed.
        /// </summary>
        private ICommunication? _effComPort;
        private IView? _closeView;
        private IView? _detailView;

        #region Commands
        private readonly ICommand _cancelCommand;
        private readonly ICommand _applyCommand;
        private readonly ICommand _sendCommand;
        private readonly ICommand _connectCommand;
        private readonly ICommand _clearMessageListCommand;

        public ICommand CancelCommand => this._cancelCommand;
        public ICommand ApplyCommand => this._applyCommand;
        public ICommand SendCommand => this._sendCommand;
        public ICommand ConnectCommand => this._connectCommand;
        public ICommand ClearMessageListCommand => this._clearMessageListCommand;

        #endregion

        private ObservableCollection<string> _messageList = default!;
        private string? _commandMessage;
        private bool _isPortActive;
        private ValvanexDevice _myDevice = default!;
        private string _errorMessage = default!;
        private int _dataBits;
        private int _baud;
        private string _portName = default!;
        /// <summary>
        /// Last name requested through the PortName setter, whether or not UpdatePort accepted it.
        /// </summary>
        private string _newPortName = default!;
        private ObservableCollection<string> _portNames = default!;

        /// <summary>
        /// Newest entries sit at index 0 because PrintMessage inserts at the front.
        /// </summary>
        public ObservableCollection<string> Messages
        {
            get => this._messageList;
            set
            {
                this._messageList = value;
                this.OnPropertyChanged(nameof(this.Messages));
            }
        }

        public string CommandMessage
        {
            // Returns an empty string while nothing has been typed, so echo and send never receive
            // null.
            get => this._commandMessage ?? string.Empty;
            set
            {
                this._commandMessage = value;
                this.OnPropertyChanged(nameof(this.CommandMessage));
            }
        }

        /// <summary>
        /// Becomes true after a successful open through ConnectCommand and false after a close
        /// through it.
        /// </summary>
        public bool IsPortActive
        {
            get => this._isPortActive;
            set
            {
                this._isPortActive = value;
                this.OnPropertyChanged(nameof(this.IsPortActive));
            }
        }

        public ObservableCollection<string> PortNames
        {
            get => this._portNames;
            set
            {
                this._portNames = value;
                this.OnPropertyChanged(nameof(this.PortNames));
            }
        }

        /// <summary>
        /// The choice lists are read from app settings on every access.
        /// </summary>
        public IEnumerable<int> DataBits
        {
            get
            {
                return this._appSettings.DataBitList;
            }
        }

        public IEnumerable<int> DataBauds
        {
            get
            {
                return this._appSettings.DataBaudList;
            }
        }

        public ValvanexDevice ValvanexDevice
        {
            get => this._myDevice;
            set
            {
                this._myDevice = value;
                this.OnPropertyChanged(nameof(this.ValvanexDevice));
            }
        }

        public string ErrorMessage
        {
            get => this._errorMessage;

            set
            {
                this._errorMessage = value;
                this.OnPropertyChanged(nameof(this.ErrorMessage));
            }
        }

        /// <summary>
        /// Only stores the value; it reaches the port config when a new port name goes through
        /// UpdatePort, and the live port when Apply copies it.
        /// </summary>
        public int DataBit
        {
            get => this._dataBits;
            set
            {
                this._dataBits = value;
                this.OnPropertyChanged(nameof(this.DataBit));
            }
        }

        public int DataBaud
        {
            get => this._baud;
            set
            {
                this._baud = value;
                this.OnPropertyChanged(nameof(this.DataBaud));
            }
        }

        public string PortName
        {
            get => this._portName;
            set
            {
                // Null or empty selections are ignored, such as a selector may send while its item
                // list is replaced.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                this.ErrorMessage = string.Empty;
                this._newPortName = value;

                // On failure the setter still raises PropertyChanged so the binding rereads
                // _portName, which UpdatePort may already have set to the no-port entry. E.g.
                // going from COM3 to a COM5 that is in use unregisters COM3, leaves "-" showing
                // and puts the exception text into ErrorMessage.
                if (this.UpdatePort(this._portName, this._newPortName) == false)
                {
                    this.OnPropertyChanged(nameof(this.PortName));
                    return;
                }
                // Only a successful update commits the new name.
                this._portName = this._newPortName;
                this.OnPropertyChanged(nameof(this.PortName));
            }
        }

        /// <summary>
        /// method to set the new port Name
        /// </summary>
        /// <param name="portName">current port name</param>
        /// <param name="newPortName">new port name</param>
        /// <returns>true if port has been updated</returns>
        private bool UpdatePort(string portName, string newPortName)
        {
            // The replacement config takes the current baud and data bits, so those edits travel
            // with a port change.
            var retValue = true;
            var newPortConfig = new VirtualPortConfig
            {
                DataBaud = this.DataBaud,
                DataBits = this.DataBit,
                NewLineCharString = GlobalStrings.Cr,
                NewLineCharStringOut = GlobalStrings.CrLf,
                PortName = newPortName,
                ReadTimeOut = -1,
                WriteTimeOut = 500
            };

            try
            {
                this.ErrorMessage = string.Empty;
                // prevent program error
                if (!portName.Contains(this._noPortString))
                {
                    // The old port is released whatever the new choice is; this is skipped when
                    // the old name is the no-port entry.
                    this._portFactory.UnregisterCommunicationPortByDevice(this.ValvanexDevice);
                    this._effComPort = null;
                    this.ValvanexDevice.CommunicationPort = null;
                }
                // Marks the editor as portless before registering, so if registration throws,
                // _portName stays the no-port entry.
                this._portName = this._noPortString;
                // The device holds the new config before it is passed to the factory for
                // registration.
                this.ValvanexDevice.PortConfig = newPortConfig;
                if (!newPortName.Contains(this._noPortString))
                {
                    var comPort = this._portFactory.RegisterCommunicationPortByDevice(this.ValvanexDevice);
                    this._effComPort = comPort;
                    this.ValvanexDevice.CommunicationPort = comPort;
                    _ = this.ConnectCommand.CanExecute(new object());
                }
            }
            catch (PortIsAlreadyInUseException ex)
            {
                // Each catch turns the failure into false plus an ErrorMessage for the view; the
                // in-use and null-reference cases log a warning, and anything else logs an error
                // with the exception.
                retValue = false;
                this.ErrorMessage = ex.Message;
                MessageLogger<ValvanexFactoryDevice>.LogWarning(nameof(this.UpdatePort), ex.Message);
            }
            catch (NullReferenceException ex)
            {
                retValue = false;
                this.ErrorMessage = ex.Message;
                MessageLogger<ValvanexFactoryDevice>.LogWarning(nameof(this.UpdatePort), ex.Message);
            }
            catch (Exception ex)
            {
                retValue = false;
                this.ErrorMessage = ex.Message;
                MessageLogger<ValvanexFactoryDevice>.LogError(ex, nameof(this.UpdatePort), $"{nameof(this.UpdatePort)} main exception");
            }
            return retValue;
        }
        #endregion

        public ValvanexDeviceConfigViewModel(IDevice device, IAppSettings appSettings, IPortFactory portFactory, IViewService viewService, IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            this._noPortString = "-";
            // Any device that isn't a ValvanexDevice makes construction throw a
            // NullReferenceException before any handler is attached.
            this.ValvanexDevice = device as ValvanexDevice ?? throw new NullReferenceException("expected type ValvanexDevice is not available");
            // The config must implement ICloneable and clone to a VirtualPortConfig, or the casts
            // throw; working from a copy keeps Cancel's restore point apart from later edits to
            // the device's config.
            this._initPortConfig = (VirtualPortConfig)((ICloneable)this.ValvanexDevice.PortConfig).Clone();
            this._portName = this._initPortConfig.PortName;
            this._newPortName = this._initPortConfig.PortName;
            this._baud = this._initPortConfig.DataBaud;
            this._dataBits = this._initPortConfig.DataBits;
            this._appSettings = appSettings;
            this._portFactory = portFactory;
            this._viewService = viewService;
            this.Messages = new ObservableCollection<string>();
            // Port names are listed before the commands and the port-list handler exist, so the
            // first list is ready when the view is created and bound.
            this.ListPorts();
            this._cancelCommand = new ActionCommand(this.OnCancelExecute, this.OnCancelCanExecute);
            this._applyCommand = new ActionCommand(this.OnApplyExecute, this.OnApplyCanExecute);
            this._sendCommand = new ActionCommand(this.OnSendExecute, this.OnSendCanExecute);
            this._connectCommand = new ActionCommand(this.OnConnectExecute, this.OnConnectCanExecute);
            this._clearMessageListCommand = new ActionCommand(this.OnClearMessageListExecute, this.OnClearMessageListCanExecute);
            // This subscription is removed again in Apply, Cancel and Dispose.
            this._portFactory.ComportPortNamesChanged += this.OnPortNamesChanged;
            // The view gets this instance as its DataContext only after all state is set.
            this.CreateDetailView();
        }

        private void OnClearMessageListExecute(object obj)
        {
            this.Messages.Clear();
        }

        /// <summary>
        /// Clear is enabled only while the list holds entries.
        /// </summary>
        private bool OnClearMessageListCanExecute(object arg)
        {
            return this.Messages.Count > 0;
        }

        protected override void DeviceSelectionMessageChanged(IDevice device)
        {
            // A selection of the same device, compared by Guid, keeps the editor open; any other
            // device runs the Cancel path and discards the edits.
            if (device.Guid == this.ValvanexDevice.Guid)
            {
                return;
            }
            this.OnCancelExecute(null);
        }

        protected override void VirtualMuxPortStateChanged(bool obj)
        {
            // Only a true state closes the editor through Cancel; false is ignored.
            if (obj)
            {
                this.OnCancelExecute(null);
            }
        }

        private void OnConnectExecute(object obj)
        {
            // Acts as a toggle: a closed port is opened, an open one is closed.
            if (!this.ValvanexDevice.CommunicationPort.IsPortOpen)
            {
                try
                {
                    // The data handler is attached before Connect so replies to the command sent
                    // right after are caught. If Connect throws, the catch only logs, so the
                    // handler stays attached and IsPortActive keeps its old value.
                    this.ValvanexDevice.CommunicationPort.ComportDataReceived += this.OnComportDataReceived;
                    this.ValvanexDevice.CommunicationPort.Connect();
                    this.IsPortActive = true;
                    // A fixed command string is sent once, right after opening.
                    this.ValvanexDevice.CommunicationPort.SendMessageToPort("E00");
                } // main exception handling
                catch (Exception ex)
                {
                    MessageLogger<ValvanexDeviceConfigViewModel>.LogError(ex, nameof(this.OnConnectExecute), this.ValvanexDevice?.DeviceName, "Main exception handling at connecting");
                }
            }
            else
            {
                try
                {
                    // The handler is detached before Disconnect so no further data reaches the
                    // list.
                    this.ValvanexDevice.CommunicationPort.ComportDataReceived -= this.OnComportDataReceived;
                    this.ValvanexDevice.CommunicationPort.Disconnect();
                    this.IsPortActive = false;
                } // main exception handling
                catch (Exception ex)
                {
                    MessageLogger<ValvanexDeviceConfigViewModel>.LogError(ex, nameof(this.OnConnectExecute), this.ValvanexDevice?.DeviceName, "Main exception handling at disconnecting");
                }
            }
        }

        private void PrintMessage(string message)
        {
            // Data events may arrive off the UI thread, so the bound collection is changed through
            // the dispatcher, and Invoke blocks the caller until the insert is done. A line reads
            // like "14:03:07.125 reply", and the newest line comes first.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            this.Messages.Insert(0, $"{DateTime.Now:HH:mm:ss.fff} {message}")));
        }

        private void OnComportDataReceived(object? sender, object e)
        {
            this.PrintMessage(e.ToString());
        }

        private void OnSendExecute(object obj)
        {
            // The typed text is echoed to the list first; with no port set it is still echoed, but
            // the null-conditional skips the send.
            this.PrintMessage(this.CommandMessage);
            this.ValvanexDevice.CommunicationPort?.SendMessageToPort(this.CommandMessage);
        }

        private bool OnSendCanExecute(object arg)
        {
            // Send needs a registered and open port, while Connect needs only a registered one.
            return this.ValvanexDevice.CommunicationPort != null && this.ValvanexDevice.CommunicationPort.IsPortOpen;
        }

        private bool OnConnectCanExecute(object arg)
        {
            return this.ValvanexDevice.CommunicationPort != null;
        }

        /// <summary>
        /// Method to get a list of comport names which are not used by other virtual device ports
        /// </summary>
        private void ListPorts()
        {
            // OrderBy uses string order, so "COM10" comes before "COM2"; the no-port entry is then
            // put in front. Replacing the collection raises PortNames' change.
            this.PortNames = new ObservableCollection<string>(this._portFactory.GetPortNames().OrderBy(i => i));
            this.PortNames.Insert(0, this._noPortString);
        }

        /// <summary>
        /// Port changed handling
        /// </summary>
        /// <param name="obj">args</param>
        private void OnPortNamesChanged(ComportCollectionChangedArgs obj)
        {
            // Runs on the UI thread because the event may come from another thread. After the
            // rebuild, PortName is announced again so the selector finds the current name in the
            // new list.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                this.ListPorts();
                this.OnPropertyChanged(nameof(this.PortName));
            }));
        }

        /// <summary>
        /// method to disconnect a com port
        /// </summary>
        private void Disconnect()
        {
            // Does nothing unless a port exists and is open.
            if (!(this.ValvanexDevice.CommunicationPort != null && this.ValvanexDevice.CommunicationPort.IsPortOpen))
            {
                return;
            }
            // detach the event
            this.ValvanexDevice.CommunicationPort.ComportDataReceived -= this.OnComportDataReceived;
            // actual disconnection
            this.ValvanexDevice.CommunicationPort.Disconnect();
            MessageLogger<ValvanexDeviceConfigViewModel>.LogVerbose(nameof(this.Disconnect), (this.ValvanexDevice?.DeviceName ?? ""), $"Disconnect invoked. IsOutSideEvent: {this.IsOutSideEvent}");
        }


        #region COMMAND EXECUTES


        private void OnApplyExecute(object obj)
        {
            // Detaching first keeps port-list refreshes from reaching an editor that is closing.
            this._portFactory.ComportPortNamesChanged -= this.OnPortNamesChanged;
            this.Disconnect();
            // Puts the port registered during this edit back on the device before its settings are
            // copied.
            if (this._effComPort != null)
            {
                this.ValvanexDevice.CommunicationPort = this._effComPort;
            }
            // has port a connection
            if (this.ValvanexDevice.CommunicationPort != null)
            {
                // sets the port params
                this.ValvanexDevice.CommunicationPort.DataBaud = this.DataBaud;
                // Baud and data bits chosen in the view reach the live port only here.
                this.ValvanexDevice.CommunicationPort.DataBits = this.DataBit;
                // set no port active declared?
                if (this.PortName.Contains(this._noPortString) && this._effComPort is null)
                {
                    // With the no-port entry chosen and no port registered in this edit, the
                    // device is left portless with an empty config name.
                    this.ValvanexDevice.CommunicationPort = null;
                    this.ValvanexDevice.PortConfig.PortName = string.Empty;
                }
                else
                {
                    // Otherwise the config is rewritten from the live port, so the saved config
                    // matches what the port uses.
                    this.ValvanexDevice.PortConfig.PortName = this.ValvanexDevice.CommunicationPort.PortName;
                    this.ValvanexDevice.PortConfig.DataBaud = this.ValvanexDevice.CommunicationPort.DataBaud;
                    this.ValvanexDevice.PortConfig.DataBits = this.ValvanexDevice.CommunicationPort.DataBits;
                    this.ValvanexDevice.PortConfig.ReadTimeOut = this.ValvanexDevice.CommunicationPort.ReadTimeOut;
                    this.ValvanexDevice.PortConfig.WriteTimeOut = this.ValvanexDevice.CommunicationPort.WriteTimeout;
                    this.ValvanexDevice.PortConfig.NewLineCharString = this.ValvanexDevice.CommunicationPort.NewLineChar;
                    this.ValvanexDevice.PortConfig.NewLineCharStringOut = this.ValvanexDevice.CommunicationPort.NewLineCharOut;
                }
            }
            // As in Cancel, the view is removed before the close event is raised.
            this.RemoveDetailView();
            this.OnCloseActionEvent();
        }

        private bool OnApplyCanExecute(object arg) => true;

        private void OnCancelExecute(object obj)
        {
            this._portFactory.ComportPortNamesChanged -= this.OnPortNamesChanged;
            this.Disconnect();
            // Restores only when the port changed: a port was registered in this edit, or the
            // current name differs from the start. E.g. started on COM3 and picked "-": no port
            // was registered, but "-" differs from COM3, so COM3 is registered again.
            if (this._effComPort != null || this._portName != this._initPortConfig?.PortName)
            {
                try
                {
                    //unregister old port
                    this._portFactory.UnregisterCommunicationPortByDevice(this.ValvanexDevice);
                    // take care about initial values
                    this.ValvanexDevice.PortConfig = (IPortConfig)this._initPortConfig;
                    // register current port
                    this.ValvanexDevice.CommunicationPort = this._portFactory.RegisterCommunicationPortByDevice(this.ValvanexDevice);
                }
                catch (PortIsAlreadyInUseException ex)
                {
                    // Any failure while restoring leaves the device without a port; the exception
                    // is only logged and the editor still closes.
                    MessageLogger<ValvanexDeviceConfigViewModel>.LogError(ex, nameof(this.OnCancelExecute), "PortIsAlreadyInUseException: ");
                    this.ValvanexDevice.CommunicationPort = null;
                }
                catch (NullReferenceException ex)
                {
                    MessageLogger<ValvanexDeviceConfigViewModel>.LogError(ex, nameof(this.OnCancelExecute), "NullReferenceException: ");
                    this.ValvanexDevice.CommunicationPort = null;
                }
                catch (Exception ex)
                {
                    MessageLogger<ValvanexDeviceConfigViewModel>.LogError(ex, nameof(this.OnCancelExecute), "Main Exception Handling: ");
                    this.ValvanexDevice.CommunicationPort = null;
                }
            }
            this.RemoveDetailView();
            this.OnCloseActionEvent();
        }

        private bool OnCancelCanExecute(object arg) => true;
        #endregion

        #region IViewAware

        /// <summary>
        /// Valvanex Config View tobe shown at Detail region
        /// </summary>
        private void CreateDetailView()
        {
            // The config view is placed in the device detail region with this instance as its
            // DataContext.
            this._viewService.InitializeView<IValvanexConfigView>($"{ValvanexGlobals.ValvanexConfigView}", "DeviceDetailRegion").DataContext = this;
        }

        /// <summary>
        /// Removes the Valvanex detail view out of the region
        /// </summary>
        private void RemoveDetailView()
        {
            this._viewService.RemoveDetailOrConfigView<IValvanexDeviceView>($"{ValvanexGlobals.ValvanexConfigView}", EuroMuxGlobals.ValvanexMuxView, "DeviceDetailRegion");
        }
        #endregion

        #region IDisposable

        public override void Dispose()
        {
            // Also unsubscribes here, so a Dispose without Apply or Cancel doesn't leave the
            // factory holding this instance through its event.
            base.Dispose();
            if (this._portFactory != null)
            {
                this._portFactory.ComportPortNamesChanged -= this.OnPortNamesChanged;
            }
            this._detailView = null;
            MessageLogger<ValvanexDeviceConfigViewModel>.LogVerbose(nameof(this.Dispose), (this.ValvanexDevice?.DeviceName ?? ""), "... object disposed");
        }

        #endregion
    }
}
