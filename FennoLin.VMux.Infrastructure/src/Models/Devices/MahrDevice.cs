/*
 * Models a device whose channels are MahrChannel objects, read through the parser the factory
 * returns for ParserTypes.Mahr. The constructor stores its services, gets that parser and runs
 * Initialize, which takes a port from the port factory if none is set, prepares the port and
 * channels, and subscribes to the virtual multiplexer port state event. Connect routes the port's
 * executor messages to the base handler and each channel's raw text into
 * Channel_DataReceivedEvent, which parses it, stores it on the channel and raises it through
 * OnDataReceived. Dispose unhooks and disposes the channels, drops the subscription and disposes
 * the port.
 */
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;

namespace FennoLin.VMux.Infrastructure.Models.Devices
{
    public class MahrDevice : DeviceBase
    {
        private readonly IPortFactory _portFactory;
        private readonly IAppSettings _appSettings;
        private readonly IEventAggregator _eventAggregator;

        public MahrDevice(
            IDeviceStringParseFactory deviceStringParseFactory,
            IPortFactory portFactory,
            IAppSettings appSettings,
            IEventAggregator eventAggregator)
        {
            DeviceType = ParserTypes.Mahr;
            MainDeviceType = MainDeviceTypes.Mahr;
            DeviceName = "MAHR iStick";

            _portFactory = portFactory;
            _appSettings = appSettings;
            _eventAggregator = eventAggregator;

            Parser = deviceStringParseFactory.GetParserByParserType(DeviceType);
            Initialize();
        }

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine(DeviceName);

            foreach (MahrChannel item in Channels.Cast<MahrChannel>())
            {
                result.AppendLine($"Channel name : {item.DeviceName} channel number : {item.ChannelNumber} virtual number : {item.VirtualChannelNumber}");
            }

            return result.ToString();
        }

        /// <summary>
        /// Sealed, so the call from the constructor cannot reach an override in a further subclass.
        /// Unsubscribing before subscribing leaves a single subscription when Initialize runs more
        /// than once.
        /// </summary>
        public sealed override void Initialize()
        {
            IsConnected = false;

            if (CommunicationPort == null)
            {
                CommunicationPort = _portFactory.RegisterCommunicationPortByDevice(this);
            }

            // The null-conditional covers a factory that returned no port; Connect then throws on
            // that null port.
            CommunicationPort?.InitializePort();

            InitializeChannels();

            _eventAggregator.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
            _eventAggregator.GetEvent<VirtualMuxPortStateChangedEvent>().Subscribe(VirtualMuxPortStateChanged);
        }

        public override void Connect()
        {
            if (CommunicationPort == null)
            {
                throw new NullReferenceException(nameof(CommunicationPort));
            }

            // Removing before adding keeps each handler attached once when Connect is called
            // repeatedly.
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler += OnVirtualMuxExecutorReceivedEventHandler;

            // Cast throws InvalidCastException if Channels holds anything other than a
            // MahrChannel.
            foreach (MahrChannel channel in Channels.Cast<MahrChannel>())
            {
                channel.DataReceivedEvent -= Channel_DataReceivedEvent;
                channel.DataReceivedEvent += Channel_DataReceivedEvent;

                channel.Connect();
            }
        }

        private void Channel_DataReceivedEvent(object sender, string e)
        {
            if (!(sender is MahrChannel channel))
            {
                return;
            }

            string result = Parser.ParseChannel(channel, e);

            // Empty parser output, and output containing "no valid", is dropped, so such input
            // leaves channel.Measurement unchanged and raises no DataReceived.
            if (string.IsNullOrEmpty(result))
            {
                return;
            }

            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(result);

            if (stringBuilder.ToString().Contains("no valid"))
            {
                return;
            }

            // Measurement keeps the plain parsed value; with IsMessageExtended only the outgoing
            // string gains the serial number, e.g. parsed "1.25" with serial "A7" is sent as "1.25
            // A7".
            channel.Measurement = stringBuilder.ToString();

            if (_appSettings.IsMessageExtended)
            {
                stringBuilder.Append(" " + channel.SerialNumber);
            }

            OnDataReceived(stringBuilder.ToString());
        }

        public override void Disconnect()
        {
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;

            // OfType skips channels of other types here, unlike the Cast used in Connect and
            // Dispose.
            foreach (MahrChannel channel in Channels.OfType<MahrChannel>())
            {
                channel.DataReceivedEvent -= Channel_DataReceivedEvent;
                channel.Disconnect();
                channel.IsAlive = false;
            }
        }

        public override void AddNewChannel(IChannel channel)
        {
            // A channel reports a request it could not send through the device's parser.
            channel.Parser = Parser;
            Channels.Add(channel);
            OnDeviceChannelsChanged();
        }

        public override void RemoveChannel(IChannel channel)
        {
            // The channel is disposed before it leaves the collection, and the base RemoveChannel
            // is not called.
            channel.Dispose();
            Channels.Remove(channel);

            OnDeviceChannelsChanged();
        }

        public override void Dispose()
        {
            // Channels are disposed but stay in the collection.
            foreach (MahrChannel channel in Channels.Cast<MahrChannel>())
            {
                channel.DataReceivedEvent -= Channel_DataReceivedEvent;
                channel.Dispose();
            }

            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);

            CommunicationPort?.Dispose();
        }
    }
}
