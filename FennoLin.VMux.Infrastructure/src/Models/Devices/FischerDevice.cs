/*
 * Represents a Fischer instrument that sends readings over one communication port, with its
 * channels listed for display. The constructor takes a Fischer parser, and Initialize sets up the
 * port and channels and subscribes to port-state events. Connect opens the port and attaches the
 * data handler, waits briefly for the port, then connects each channel. Each received block is
 * parsed into one message, which may get the first channel's serial number appended. Disconnect
 * and Dispose detach these handlers.
 */
using System.Linq;
using System.Text;
using System.Threading;
using FennoLin.VMux.Core.Interfaces;
using Microsoft.Practices.Prism.PubSubEvents;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Core;

namespace FennoLin.VMux.Infrastructure.Models.Devices
{
    public class FischerDevice : DeviceBase
    {
        private readonly IAppSettings _appSettings;

        private readonly IEventAggregator _eventAggregator;

        public FischerDevice(IDeviceStringParseFactory deviceStringParseFactory, IAppSettings appSettings, IEventAggregator eventAggregator)
        {
            _appSettings = appSettings;
            _eventAggregator = eventAggregator;
            Parser = deviceStringParseFactory.GetParserByParserType(Core.Enums.ParserTypes.Fischer);
            // DeviceType is taken from the parser's ParseName rather than set as a fixed enum
            // value.
            DeviceType = Parser.ParseName;
            MainDeviceType = Core.Enums.MainDeviceTypes.Fischer;
            Initialize();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(DeviceName);
            foreach (var c in Channels.Cast<FischerChannel>())
            {
                sb.AppendLine(
                    $"Channel name : {c.DeviceName} channel number : {c.ChannelNumber} virtual number : {c.VirtualChannelNumber}");
            }

            return sb.ToString();
        }

        public sealed override void Initialize()
        {
            CommunicationPort?.InitializePort();
            InitializeChannels();
            // Unsubscribing before subscribing keeps one handler if Initialize runs more than
            // once.
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Subscribe(VirtualMuxPortStateChanged);
        }

        /// <summary>
        /// With no port this returns silently. Handlers are removed before being added, so repeated
        /// calls attach each one once.
        /// </summary>
        public override void Connect()
        {
            if (CommunicationPort == null)
            {
                return;
            }

            CommunicationPort.Connect();
            CommunicationPort.ComportDataReceived -= CommunicationPortOnComportDataReceived;
            CommunicationPort.ComportDataReceived += CommunicationPortOnComportDataReceived;
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler += OnVirtualMuxExecutorReceivedEventHandler;
            // wait till port is open.
            var i = 0;
            // Polls every 100 ms. The break comes when i is already 6, so the wait lasts at most
            // seven sleeps (about 700 ms), and the channels are connected whether or not the port
            // opened.
            while (!CommunicationPort.IsPortOpen)
            {
                Thread.Sleep(100);
                if (i > 5)
                {
                    break;
                }

                i++;
            }

            // connect all channels. 
            foreach (var c in Channels.Cast<FischerChannel>())
            {
                // Each channel gets this device as its parent before it connects.
                c.ParentDevice = this;
                c.Connect();
            }
        }

        private void CommunicationPortOnComportDataReceived(object sender, object s)
        {
            // One reading is produced per port event by passing the raw data through the parser.
            var receiveBuffer = new StringBuilder(Parser.Parse(this, s.ToString()));
            var extendedMessage = _appSettings.IsMessageExtended;
            if (extendedMessage)
            {
                // The serial number comes from the first channel only; with no channels the
                // message is sent without one.
                var channel = Channels.Cast<FischerChannel>().FirstOrDefault();
                if (channel != null)
                {
                    receiveBuffer.Append(" " + channel.SerialNumber);
                }
            }

            OnDataReceived(receiveBuffer.ToString());
        }

        public override void Disconnect()
        {
            if (CommunicationPort == null)
            {
                return;
            }

            CommunicationPort.ComportDataReceived -= CommunicationPortOnComportDataReceived;
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;
            CommunicationPort.Disconnect();
        }

        /// <summary>
        /// With no port, Dispose returns before unsubscribing from the port-state event.
        /// </summary>
        public override void Dispose()
        {
            if (CommunicationPort == null)
            {
                return;
            }

            Disconnect();
            CommunicationPort.Dispose();
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
        }

        public override void AddNewChannel(IChannel channel)
        {
            Channels.Add(channel);
            OnDeviceChannelsChanged();
        }
    }
}
