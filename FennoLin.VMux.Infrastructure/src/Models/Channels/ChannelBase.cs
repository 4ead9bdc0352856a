/*
 * Abstract base for one channel of a device. It holds the channel's identity, its links to parent
 * device, port, port config and parser, and the latest measurement text, and most setters raise
 * PropertyChanged so bound views follow. Subclasses supply the connection lifecycle,
 * enable/disable, measurement requests and the hook run after each virtual channel number write.
 * The virtual channel number setter is the one guarded property: it is frozen while the mux
 * executor's port is open and kept within 1 to 99. IsAlive raises both PropertyChanged and
 * IsAliveChangedEvent, but only when its value actually changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Windows.Input;
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Annotations;
using FennoLin.VMux.Infrastructure.Interfaces;
using ANT_Managed_Library;
using FennoLin.VMux.Infrastructure.Common;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    /// <summary>Class representing a channel of a device</summary>
    public abstract class ChannelBase : IChannel, INotifyPropertyChanged, IConnect, IDisposable
    {       
        #region Fields       
        private int _channelNumber;
        private int _virtualChannelNumber;
        private string _deviceName;
        private string _telegramString;
        protected bool _isActive;
        private bool _isAlive;
        private string _serialNumber;
        private string _idNumber;
        private ICommand _enableDisableCommand;
        /// <summary>
        /// Nothing in this class assigns the executor. When it is set and reports its port open,
        /// writes to VirtualChannelNumber are ignored.
        /// </summary>
        protected IVirtualMuxExecutor VirtualMuxExecutor;
        private Unit _measureUnit;

        /// <summary>
        /// Every PropertyChanged raised by this instance also reaches LogPropertyChanged, because
        /// the handler is attached before any setter can run.
        /// </summary>
        protected ChannelBase()
        {
            PropertyChanged += LogPropertyChanged;
        }

        private void LogPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            
        }
        
        private ParserTypes _deviceType;
        private IParser _parser;
        private string _measurement;
        private ulong _address;
        private IDevice _parentDevice;
        private ICommunication _communicationPort;
        private IPortConfig _portConfig;
        #endregion  Fields

        #region Properties

        /// <summary>
        /// VirtualChannelNumber's setter calls this hook after raising its notification, so
        /// subclasses can rebuild whatever depends on the number. Both shown subclasses leave it
        /// empty.
        /// </summary>
        protected abstract void SetVirtualChannelAsTelegramString();

        /// <summary>
        /// The setter is protected and raises no change notification, so a subclass should assign
        /// the command in its constructor, before any view binds to it.
        /// </summary>
        [JsonIgnore]
        public ICommand EnableDisableCommand
        {
            get => _enableDisableCommand;
            protected set
            {
                _enableDisableCommand = value;
            }
        }

        /// <summary>
        /// JsonIgnore keeps this runtime link, like MeasureUnit, Measurement and IsAlive, out of
        /// System.Text.Json output. The plain identity properties are still written.
        /// </summary>
        [JsonIgnore]
        public IDevice ParentDevice
        {
            get => _parentDevice;
            set
            {
                _parentDevice = value;
                OnPropertyChanged();
            }
        }
        [JsonIgnore]
        public Unit MeasureUnit
        {
            get => _measureUnit;
            set
            {
                _measureUnit = value;
                OnPropertyChanged();
            }
        }
        
        public int ChannelNumber
        {
            get => _channelNumber;
            set
            {
                _channelNumber = value;
                OnPropertyChanged();
            }
        }

        public int VirtualChannelNumber
        {
            get => _virtualChannelNumber;
            set
            {
                // While the executor's port is open, the write is dropped entirely: no
                // notification is raised and the telegram hook does not run.
                if (VirtualMuxExecutor != null &&VirtualMuxExecutor.IsPortOpen) // virtual channel no. cannot change while mux is reading
                    return;
                // The old value is kept so that an out-of-range write can be undone. For example,
                // setting 100 when the number is 5 leaves it at 5. PropertyChanged still fires and
                // the hook still runs afterwards.
                var old = _virtualChannelNumber;
                _virtualChannelNumber = value;     
                if (_virtualChannelNumber <= 0 | _virtualChannelNumber >= 100)
                    _virtualChannelNumber = old;
                OnPropertyChanged();
                SetVirtualChannelAsTelegramString();                                              
            }
        }

        /// <summary>
        /// Unlike most properties, DeviceType and Parser raise no PropertyChanged.
        /// </summary>
        public ParserTypes DeviceType
        {
            get => _deviceType;
            set => _deviceType = value;
        }

        public string DeviceName
        {
            get => _deviceName;
            set
            {
                _deviceName = value;
                OnPropertyChanged();
            }
        }

        public ICommunication CommunicationPort
        {
            get => _communicationPort;
            set
            {
                _communicationPort = value;
                OnPropertyChanged();
            }
        }

        public ulong Address
        {
            get => _address;
            set
            {
                _address = value;
                OnPropertyChanged();
            }
        }

        public string TelegramString
        {
            get => _telegramString;
            set
            {
                _telegramString = value;
                OnPropertyChanged();
            }
        }

        public IParser Parser
        {
            get => _parser;
            set => _parser = value;
        }

        /// <summary>
        /// This setter raises PropertyChanged only. It never calls OnIsActiveChanged, so
        /// IsActiveChangedEvent fires only if an override raises it.
        /// </summary>
        public virtual bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnPropertyChanged();
            }
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set
            {
                _serialNumber = value;
                OnPropertyChanged();
            }
        }

        public string IdNumber
        {
            get => _idNumber;
            set
            {
                _idNumber = value;
                OnPropertyChanged();
            }
        }

        [JsonIgnore]
        public string Measurement
        {
            get => _measurement;
            set
            {
                _measurement = value;
                OnPropertyChanged();
            }
        }
        [JsonIgnore]
        public bool IsAlive
        {
            get => _isAlive;
            set
            {
                // The equality guard means subscribers see only real transitions, never repeats of
                // the same state.
                if (_isAlive == value)
                    return;
                _isAlive = value;
                OnPropertyChanged();
                // The channel itself is passed as sender, with the new state as the argument.
                OnIsAliveChanged(this,value);
            }
        }
        #endregion Properties

        #region Event and Event Handlers

        public event PropertyChangedEventHandler PropertyChanged;

        public event dDeviceNotificationHandler DeviceNotification;
        public event dRawChannelResponseHandler rawChannelResponse;
        public event dChannelResponseHandler channelResponse;

        public event EventHandler<string> DataReceivedEvent;
        public event EventHandler<bool> IsActiveChangedEvent;
        public event EventHandler<bool> IsAliveChangedEvent;

        [NotifyPropertyChangedInvocator]
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
           PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Lets subclasses raise DataReceivedEvent with the payload they produced, such as a parsed
        /// measurement or a raw reply.
        /// </summary>
        protected virtual void OnDataReceived(object sender, string s)
        {
            DataReceivedEvent?.Invoke(sender,s);
        }

        protected virtual void OnIsActiveChanged(object sender, bool b)
        {
            IsActiveChangedEvent?.Invoke(sender,b);
        }

        protected virtual void OnIsAliveChanged(object sender, bool b) {
            IsAliveChangedEvent?.Invoke(sender,b);
        }

        public IPortConfig PortConfig {
            get {
                return _portConfig;
            }
            set {
                _portConfig = value;
                OnPropertyChanged();
            }
        }

        #endregion Event and Event Handlers

        #region Methods

        /// <summary>
        /// The remaining lifecycle and measurement operations are left to each concrete channel.
        /// </summary>
        public abstract void Dispose();
        public abstract void InitializeChannel();
        public abstract void GetMeasurement(string baseID = null);
        public abstract void Connect();
        public abstract void Disconnect();
        public abstract void Enable();
        public abstract void Disable();

        #endregion Methods
       
    }
}
