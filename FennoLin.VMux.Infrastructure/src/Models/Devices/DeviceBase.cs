using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json.Serialization;

namespace FennoLin.VMux.Infrastructure.Models.Devices
{
    /// <summary>
    /// Represents the base class for a device.
    /// </summary>
    public abstract class DeviceBase : CommonNotification, IDevice
    {
        private string _deviceName;

        private ParserTypes _deviceType;
        protected string _newLineItem;
        protected string _newLineItemOut;
        protected bool _isLoadEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether the device is connected.
        /// </summary>
        [JsonIgnore]
        public virtual bool IsConnected
        {
            get { return _isConnected; }
            protected set
            {
                _isConnected = value;
            }
        }

        /// <summary>
        /// Toggle to Load or Save
        /// </summary>
        public virtual bool IsLoadEnabled
        {
            get
            {
                return _isLoadEnabled;
            }
            set
            {
                _isLoadEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Backing field for the "IsConnected" property.
        /// </summary>
        private bool _isConnected;

        /// <summary>
        /// Event triggered when the device type changes.
        /// </summary>
        public event EventHandler<ParserTypes> ParsetypeChanged = delegate { };

        /// <summary>
        /// Event triggered when the device channels are changed.
        /// </summary>
        public event EventHandler DeviceChannelsChanged = delegate { };

        /// <summary>
        /// Event triggered when data is received from the device.
        /// </summary>
        public event EventHandler<string> DataReceived = delegate { };

        /// <summary>
        /// Gets or sets a value indicating whether the VMux is connected.
        /// </summary>
        [JsonIgnore]
        public bool IsVMuxConnected
        {
            get { return _isVMuxConnected; }
            protected set
            {
                _isVMuxConnected = value;
                OnPropertyChanged();
            }
        }

        public virtual string NewLineItem
        {
            get
            {
                return _newLineItem;
            }
            set
            {
                _newLineItem = value;
            }
        }

        public virtual string NewLineItemOut
        {
            get
            {
                return _newLineItemOut;
            }
            set
            {
                _newLineItemOut = value;
            }
        }

        /// <summary>
        /// Backing field for the "IsVMuxConnected" property.
        /// </summary>
        private bool _isVMuxConnected;

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        public string DeviceName
        {
            get
            {
                // Both null and empty names show as "-", so the getter never returns null or empty
                // even though the setter accepts them.
                if (!string.IsNullOrEmpty(_deviceName))
                {
                    return _deviceName;
                }

                return "-";
            }
            set
            {
                // Assigning the same name again raises no PropertyChanged.
                if (_deviceName == value)
                {
                    return;
                }

                _deviceName = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the port configuration for the device.
        /// </summary>
        public IPortConfig PortConfig { get; set; }

        /// <summary>
        /// Gets or sets the device type for the device which represents the scale which is connected
        /// </summary>
        public ParserTypes DeviceType
        {
            get
            {
                return _deviceType;
            }
            set
            {
                // ParsetypeChanged fires only on a real change; setting the current type again is
                // silent.
                if (_deviceType == value)
                {
                    return;
                }

                _deviceType = value;
                ParsetypeChanged(this, _deviceType);
            }
        }

        private MainDeviceTypes _mainDeviceType;

        /// <summary>
        /// Gets or sets the main device type for the device which is about the high level connection
        /// </summary>
        public MainDeviceTypes MainDeviceType
        {
            get { return _mainDeviceType; }
            protected set { _mainDeviceType = value; }
        }

        public IParser Parser { get; set; }

        /// <summary>
        /// Gets or sets the description of the device.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the channels of the device which is connected to the scale
        /// </summary>
        public virtual ObservableCollection<object> Channels { get; protected set; }

        private Guid _id;
        public Guid Guid
        {
            get { return _id; }
            set
            {
                _id = value;
            }
        }

        private ICommunication _communication;

        public ICommunication CommunicationPort
        {
            get { return _communication; }
            set
            {
                _communication = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Protected constructor for the Device class.
        /// </summary>
        protected DeviceBase()
        {
            // Every instance gets a fresh Guid here; a stored value has to be assigned through the
            // setter after construction.
            Guid = Guid.NewGuid();
            MainDeviceType = MainDeviceTypes.None;
        }

        /// <summary>
        /// Connects the device or put on readable state
        /// </summary>
        public abstract void Connect();

        /// <summary>
        /// Disconnects the device.
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Refreshes the device.
        /// </summary>
        public virtual void Refresh()
        {
            OnDeviceChannelsChanged();
        }

        /// <summary>
        /// Adds a new channel to the device.
        /// </summary>
        /// <param name="channel">The channel to add.</param>
        public abstract void AddNewChannel(IChannel channel);

        /// <summary>
        /// Removes a channel from the device.
        /// </summary>
        /// <param name="channel">The channel to remove.</param>
        public virtual void RemoveChannel(IChannel channel)
        {
            // Channels are stored as object, so removal depends on reference or Equals on the
            // stored item. An item that is not present is ignored, but listeners are still
            // notified.
            Channels.Remove(channel);
            OnDeviceChannelsChanged();
        }

        /// <summary>
        /// Returns a string representation of the device.
        /// </summary>
        /// <returns>A string representation of the device.</returns>
        public abstract override string ToString();

        /// <summary>
        /// Initializes the device.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Disposes of the device object.
        /// </summary>
        public override void Dispose()
        {
        }

        /// <summary>
        /// Handles the state change of the virtual multiplexer port.
        /// </summary>
        /// <param name="isOpen">A value indicating whether the port is open.</param>
        protected virtual void VirtualMuxPortStateChanged(bool isOpen)
        {
            IsVMuxConnected = isOpen;
        }

        /// <summary>
        /// Initializes the channels of the device.
        /// </summary>
        protected virtual void InitializeChannels()
        {
            // Channels may be unset when a derived constructor calls Initialize; an empty
            // collection is created so the later loops and Cast calls have a collection to work
            // on.
            if (Channels == null)
            {
                Channels = new ObservableCollection<object>();
            }

            foreach (IChannel channel in Channels)
            {
                channel.InitializeChannel();
            }
        }

        /// <summary>
        /// The event is initialised with an empty delegate, so raising it needs no null check even
        /// with no subscribers.
        /// </summary>
        protected virtual void OnDeviceChannelsChanged()
        {
            DeviceChannelsChanged(this, EventArgs.Empty);
        }

        protected virtual void OnDataReceived(string e)
        {
            DataReceived(this, e);
        }

        /// <summary>
        /// Multiplexer commands arrive as text. A plain number requests readings, "D00" disables
        /// every channel and "E00" enables every channel. A three-character "E" or "D" followed by
        /// two digits enables or disables one virtual channel. Any other text is ignored.
        /// </summary>
        protected virtual void OnVirtualMuxExecutorReceivedEventHandler(object sender, string e)
        {
            // A purely numeric command is checked first, so "00" and "0" both count as number 0
            // and never reach the enable or disable branches.
            if (int.TryParse(e, out int virtualChannelNumber))
            {
                // Channel 0 is a broadcast: every active channel is asked for a measurement.
                // Inactive channels are skipped.
                if (virtualChannelNumber == 0)
                {
                    var actions = Channels.Cast<IChannel>().Where(n => n.IsActive);
                    foreach (IChannel channel in actions)
                        channel.GetMeasurement(null);
                }
                else
                {
                    // Several channels may share a virtual channel number; each active match is
                    // asked. A number with no matching active channel does nothing.
                    foreach (IChannel channel in Channels.Cast<IChannel>().Where(n => n.VirtualChannelNumber.Equals(virtualChannelNumber) && n.IsActive))
                        channel.GetMeasurement(null);
                }
            }
            else if (e.ToUpper().Contains("D00"))
            {
                foreach (IChannel channel in Channels.Cast<IChannel>())
                    channel.Disable();
            }
            else if (e.ToUpper().Contains("E00"))
            {
                foreach (IChannel channel in Channels.Cast<IChannel>())
                    channel.Enable();
            }
            else if (e.ToUpper().Contains("E") && e.Length == 3)
            {
                // A command such as "EAB" has no numeric part and is dropped.
                if (!int.TryParse(e.Substring(1, 2), out int virtualChannelNumber2))
                    return;

                foreach (IChannel channel in Channels.Cast<IChannel>().Where(x => x.VirtualChannelNumber == virtualChannelNumber2))
                    channel.Enable();
            }
            else if (e.ToUpper().Contains("D") && e.Length == 3)
            {
                if (!int.TryParse(e.Substring(1, 2), out int virtualChannelNumber2))
                    return;

                foreach (IChannel channel in Channels.Cast<IChannel>().Where(x => x.VirtualChannelNumber == virtualChannelNumber2))
                    channel.Disable();
            }
        }
    }
}
