/*
 * Models a USB device that owns a UsbCommonPort created in its constructor and holds
 * UsbProbeChannel channels. It sets no Parser: Channel_DataReceivedEvent forwards each channel's
 * text as received, appending the channel's serial number when IsMessageExtended is set. Connect
 * opens the port before wiring and connecting the channels, and Disconnect closes the port before
 * releasing them.
 */
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Models.Channels;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Linq;
using System.Text;

namespace FennoLin.VMux.Infrastructure.Models.Devices
{
    public class UsbDevice : DeviceBase
    {
        private readonly IAppSettings _appSettings;
        private readonly IEventAggregator _eventAggregator;

        public UsbDevice(IAppSettings appSettings, IEventAggregator eventAggregator)
        {
            _appSettings = appSettings;
            _eventAggregator = eventAggregator;

            DeviceType = ParserTypes.UsbDevice;
            MainDeviceType = MainDeviceTypes.Usb;

            CommunicationPort = new UsbCommonPort();

            DeviceName = "USB";
            Description = "USB";

            Initialize();
        }

        /// <summary>
        /// Sealed because the constructor calls it. The port is created directly rather than
        /// through a factory and is not initialized here; the null-conditional calls let a null
        /// event aggregator pass without subscribing.
        /// </summary>
        public sealed override void Initialize()
        {
            IsConnected = false;

            InitializeChannels();

            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Subscribe(VirtualMuxPortStateChanged);
        }

        public override void Connect()
        {
            if (CommunicationPort == null)
            {
                throw new System.NullReferenceException(nameof(CommunicationPort));
            }

            // Detaching first keeps a single handler when Connect runs again.
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler += OnVirtualMuxExecutorReceivedEventHandler;

            CommunicationPort.Connect();

            // Cast throws InvalidCastException for any channel that is not a UsbProbeChannel.
            foreach (UsbProbeChannel channel in Channels.Cast<UsbProbeChannel>())
            {
                channel.DataReceivedEvent -= Channel_DataReceivedEvent;
                channel.DataReceivedEvent += Channel_DataReceivedEvent;
                channel.Connect();
            }
        }

        private void Channel_DataReceivedEvent(object sender, string e)
        {
            if (_appSettings.IsMessageExtended)
            {
                if (sender is IChannel channel)
                {
                    // For example "0.512" from a channel with serial "P3" is raised as "0.512 P3".
                    e += " " + channel.SerialNumber;
                }
            }

            OnDataReceived(e);
        }

        public override void Disconnect()
        {
            // Unlike Connect there is no null check, so a null port throws NullReferenceException
            // here.
            CommunicationPort.Disconnect();
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;

            foreach (UsbProbeChannel channel in Channels.Cast<UsbProbeChannel>())
            {
                channel.DataReceivedEvent -= Channel_DataReceivedEvent;
                channel.Disconnect();
            }
        }

        /// <summary>
        /// No parser is given to the channel, since the data handler passes text through unparsed.
        /// </summary>
        public override void AddNewChannel(IChannel channel)
        {
            Channels.Add(channel);
            OnDeviceChannelsChanged();
        }

        /// <summary>
        /// Disposes before removal; no DeviceChannelsChanged event is raised here, unlike
        /// AddNewChannel.
        /// </summary>
        public override void RemoveChannel(IChannel channel)
        {
            channel.Dispose();
            Channels.Remove(channel);
        }

        public override void Dispose()
        {
            // Channels are disposed but not unhooked from Channel_DataReceivedEvent or removed
            // from the collection.
            foreach (UsbProbeChannel channel in Channels.Cast<UsbProbeChannel>())
            {
                channel.Dispose();
            }

            CommunicationPort?.Dispose();
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine(DeviceName);

            foreach (IChannel item in Channels.Cast<IChannel>())
            {
                // The "channel number" text is filled from SerialNumber.
                result.AppendLine($"Channel name : {item.DeviceName} channel number : {item.SerialNumber} virtual number : {item.VirtualChannelNumber}");
            }

            return result.ToString();
        }
    }
}
