/*
 * Connects a twin measuring station, which reports through the ManageCommunication Communication
 * event, to the virtual mux device model. Initialize hooks that event and the aggregator's
 * port-state event; Connect opens CommunicationPort and hooks its data and executor events.
 * Incoming box and cap events are kept only when their box identity matches Description. Matching
 * events then connect or disconnect channels, or format a new measurement as a "NNMW ±value"
 * string passed to OnDataReceived. Executor requests carry a virtual channel number and trigger
 * GetMeasurement on the matching channels, with 0 meaning every active channel; Dispose detaches
 * the handlers and disconnects an open port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using Microsoft.Practices.Prism.PubSubEvents;
using ZalroLio;
using ZalroLio.CM;

namespace FennoLin.VMux.Infrastructure.Models.Devices
{
    public class TesaTwinDevice : DeviceBase
    {
        private readonly IAppSettings _appSettings;
        private readonly ManageCommunication _manageCommunication;
        private readonly IEventAggregator _eventAggregator;

        private bool _new_in_communication_isShowingCustomEvent;

        /// <summary>
        /// Without dependencies Initialize only builds the channels: the communication hook logs a
        /// warning and the null-conditional aggregator calls are skipped.
        /// </summary>
        public TesaTwinDevice()
        {
            Initialize();
        }

        /// <summary>
        /// The fields are assigned before Initialize because Initialize reads _manageCommunication
        /// and _eventAggregator to attach handlers.
        /// </summary>
        public TesaTwinDevice(IDeviceStringParseFactory deviceStringParseFactory, IAppSettings appSettings, ManageCommunication manageCommunication, IEventAggregator eventAggregator)
        {
            _appSettings = appSettings;
            _manageCommunication = manageCommunication;
            _eventAggregator = eventAggregator;

            DeviceType = ParserTypes.TesaTwin;
            // DeviceType must already be set here, because the parser is looked up by it.
            Parser = deviceStringParseFactory.GetParserByParserType(DeviceType);
            DeviceName = "TWIN STATION";
            Initialize();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so Initialize runs before DeviceName and
        /// Description are assigned. Description becomes "manufacturer product" (for example "A"
        /// and "B" give "A B"), and it is the key that incoming box and cap events are matched
        /// against.
        /// </summary>
        public TesaTwinDevice(string deviceName, string productName, string manufacturerName, Common.VirtualPortConfig portConfig) : this()
        {
            DeviceName = deviceName;
            Description = $"{manufacturerName} {productName}";
            DeviceType = ParserTypes.TesaTwin;
            PortConfig = portConfig;
        }

        public override string ToString()
        {
            return "TESA TWIN STATION";
        }

        public sealed override void Initialize()
        {
            InitializeTesaManager();
            InitializeChannels();

            // Unsubscribing first keeps a single subscription even when Initialize runs more than
            // once.
            _eventAggregator?.GetEvent<Core.VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);
            _eventAggregator?.GetEvent<Core.VirtualMuxPortStateChangedEvent>().Subscribe(VirtualMuxPortStateChanged);
        }

        private void InitializeTesaManager()
        {
            if (_manageCommunication != null)
            {
                // Removing before adding leaves exactly one handler, since Connect calls this
                // method again after Initialize has already run it.
                _manageCommunication.Communication -= CommunicationEvent;
                _manageCommunication.Communication += CommunicationEvent;

                MessageLogger<TesaTwinDevice>.LogVerbose("InitializeTesaManager", DeviceName, "TesaManager initialized");
            }
            else
            {
                MessageLogger<TesaTwinDevice>.LogWarning("InitializeTesaManager", DeviceName, "Can not initialize tesa manager because object _manageCommunication is null");
            }
        }

        public override void Connect()
        {
            // Throws with the property name when no port has been assigned.
            if (CommunicationPort == null)
            {
                throw new NullReferenceException(nameof(CommunicationPort));
            }

            InitializeTesaManager();
            CommunicationPort.Connect();

            // The port handlers are attached only after the port's Connect returns. The
            // remove-then-add order prevents duplicate delivery when Connect is repeated.
            CommunicationPort.ComportDataReceived -= OnCommunicationPortDataReceived;
            CommunicationPort.ComportDataReceived += OnCommunicationPortDataReceived;

            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedData;
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler += OnVirtualMuxExecutorReceivedData;

            // Reached only when no step above threw, so a failed port connect leaves IsConnected
            // unchanged.
            IsConnected = true;
        }

        /// <summary>
        /// Passes the port text on, with the sending cap channel's serial number appended when
        /// extended messages are on. For example, "01MW +1.2" from a channel with serial "S1"
        /// becomes "01MW +1.2 S1".
        /// </summary>
        private void OnCommunicationPortDataReceived(object o, object data)
        {
            var sb = new StringBuilder(data.ToString());
            if (_appSettings.IsMessageExtended)
            {
                if (o is TesaTwinCapChannel channel)
                {
                    sb.Append(" " + channel.SerialNumber);
                }
            }

            OnDataReceived(sb.ToString());
        }

        private void CommunicationEvent(EVENT_ID eventId, object payload)
        {
            // A payload is either a single cap or a list of strings; any other type is silently
            // ignored.
            if (payload is Cap cap)
            {
                ProcessCapData(eventId, cap);
            }

            if (payload is List<string> list)
            {
                ProcessListData(eventId, list);
            }
        }

        /// <summary>
        /// The list carries the box identity at index 0, and the slot text at index 1 for cap
        /// events. The identity is compared with Description lower-cased and ordinally, and a
        /// mismatch drops the event.
        /// </summary>
        private void ProcessListData(EVENT_ID eventId, List<string> list)
        {
            if (string.CompareOrdinal(list[0].ToLower(), Description.ToLower()) != 0)
            {
                return;
            }

            switch (eventId)
            {
                case EVENT_ID.BOX_ADDED:
                    // Box add and remove are forwarded through the port as messages tagged with
                    // Description.
                    CommunicationPort.SendMessage(this, Description, "BOX_ADDED");
                    break;
                case EVENT_ID.BOX_REMOVED:
                    CommunicationPort.SendMessage(this, Description, "BOX_REMOVED");
                    break;
                case EVENT_ID.CAP_ADDED:
                {
                    // The slot text is converted to a slot and then to a byte, and compared with
                    // ChannelNumber. Every channel with that number is connected, and none is when
                    // no number matches.
                    foreach (var channel in Channels.Cast<TesaTwinCapChannel>().Where(x => x.ChannelNumber == ZalroLio.Conversions.SlotToByte(ZalroLio.Conversions.StringToSlot(list[1]))))
                    {
                        channel.Connect();
                    }
                    break;
                }
                case EVENT_ID.CAP_REMOVED:
                {
                    foreach (var channel in Channels.Cast<TesaTwinCapChannel>().Where(x => x.ChannelNumber == ZalroLio.Conversions.SlotToByte(ZalroLio.Conversions.StringToSlot(list[1]))))
                    {
                        channel.Disconnect();
                    }
                    break;
                }
                case EVENT_ID.CAP_DATA:
                {
                    // In list form, cap data is only logged. A logging failure is caught so it
                    // does not escape into the communication event.
                    try
                    {
                        MessageLogger<TesaTwinDevice>.LogVerbose("ProcessListData", DeviceName, "CAP DATA received in list format DEVICE : " + list[0] + " DATA : " + list[1]);
                    }
                    catch (Exception exception)
                    {
                        MessageLogger<TesaTwinDevice>.LogError(exception, "ProcessListData", DeviceName, "Can not write log message");
                    }

                    break;
                }
                // IDs strictly between BOX_REMOVED and CAP_ADDED in enum order are ignored. Any
                // other unhandled ID throws, and the exception reaches whoever raised the
                // Communication event.
                case EVENT_ID otherEventId when otherEventId > EVENT_ID.BOX_REMOVED && otherEventId < EVENT_ID.CAP_ADDED:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(eventId), eventId, null);
            }
        }

        private void ProcessCapData(EVENT_ID eventId, Cap cap)
        {
            // Caps belonging to another box are ignored; the parent serial is compared with
            // Description case-insensitively under the current culture.
            if (!string.Equals(cap.ParentSerialNumber, Description, StringComparison.CurrentCultureIgnoreCase))
            {
                return;
            }

            IChannel channel = null;
            // If several channels share the cap's Id, the last match in Channels is the one used.
            foreach (var item in Channels.Cast<TesaTwinCapChannel>().Where(x => string.Equals(x.IdNumber, cap.Id, StringComparison.CurrentCultureIgnoreCase)))
            {
                channel = item;
            }

            if (channel == null)
            {
                MessageLogger<TesaTwinCapChannel>.LogWarning("ProcessCapData", DeviceName, $"Cap is not in channel list! EVENT ID : {eventId} ,  Cap : {cap.Id}  Slot : {ZalroLio.Conversions.SlotToString(cap.Slot)} ");
                return;
            }

            // Every handled event refreshes ChannelNumber from the cap's slot, and that is the
            // value the list-form cap events later match on.
            switch (eventId)
            {
                case EVENT_ID.CAP_ADDED:
                    channel.Connect();
                    channel.ChannelNumber = ZalroLio.Conversions.SlotToByte(cap.Slot);
                    break;
                case EVENT_ID.CAP_REMOVED:
                    channel.Disconnect();
                    channel.ChannelNumber = ZalroLio.Conversions.SlotToByte(cap.Slot);
                    break;
                case EVENT_ID.CAP_DATA:
                    {
                        if (cap.IsNewMeasurement)
                        {
                            // NOTE when the device is connected and we change the filter option it is possible that we have no new measurement but a empty value. therefore we have to check if it is a new measurement
                            var receivedDataBuilder = new StringBuilder().Append(channel.VirtualChannelNumber.ToString("D2")).Append("MW ");

                            // The value is formatted with at least three integer digits and
                            // exactly four decimals (1.5 gives "001.5000") before it is parsed.
                            // The line is prefixed with the two-digit virtual channel and "MW ".
                            // The parser output is appended as is when it starts with '-',
                            // otherwise after a '+'. Channel 3 therefore yields "03MW +" followed
                            // by the parsed text.
                            var parsedValue = Parser.Parse(this, cap.MeasuredValue.ToString("00#.##00"));
                            if (parsedValue[0].Equals('-'))
                            {
                                receivedDataBuilder.Append(parsedValue);
                            }
                            else
                            {
                                receivedDataBuilder.Append("+");
                                receivedDataBuilder.Append(parsedValue);
                            }
                            OnDataReceived(receivedDataBuilder.ToString());
                        }

                        channel.Connect(); //Need to keep the channel active so the port number etc stays updated. In case we want to switch to measurement without having to change manually

                        channel.ChannelNumber = ZalroLio.Conversions.SlotToByte(cap.Slot);
                        break;
                    }
                default:
                    // Unlisted event IDs are logged and ignored here, unlike the list path, which
                    // throws.
                    MessageLogger<TesaTwinCapChannel>.LogWarning("ProcessCapData", DeviceName, $"EVENT ID {eventId} of CAP : {cap} is outside of function switch ");
                    break;
            }
        }

        /// <summary>
        /// The executor sends the channel number as text, and text that is not an integer is
        /// ignored. 0 requests a measurement from every active channel; any other number selects
        /// the channels whose VirtualChannelNumber equals it.
        /// </summary>
        private void OnVirtualMuxExecutorReceivedData(object sender, string virtualChannelNumber)
        {
            MessageLogger<TesaTwinDevice>.LogVerbose("OnVirtualMuxExecutorReceivedData", DeviceName, "try to get measurement of virtual channel : " + virtualChannelNumber);
            if (!int.TryParse(virtualChannelNumber, out var virtualChannelNumberInt))
            {
                return;
            }

            if (virtualChannelNumberInt == 0)
            {
                foreach (var channel in Channels.Cast<TesaTwinCapChannel>().Where(x => x.IsActive))
                {
                    channel.GetMeasurement(Description);
                }

                MessageLogger<TesaTwinDevice>.LogVerbose("OnVirtualMuxExecutorReceivedData", DeviceName, "Get measurement of all channels");
            }
            else
            {
                foreach (var channel in Channels.Cast<TesaTwinCapChannel>().Where(n => n.VirtualChannelNumber.Equals(virtualChannelNumberInt)))
                {
                    channel.GetMeasurement(Description);
                }
            }
        }

        /// <summary>
        /// Only the port handlers are detached; the ManageCommunication subscription stays, so cap
        /// events keep updating channels while the device is disconnected.
        /// </summary>
        public override void Disconnect()
        {
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedData;
            CommunicationPort.ComportDataReceived -= OnCommunicationPortDataReceived;
            CommunicationPort.Disconnect();
            IsConnected = false;

            MessageLogger<TesaTwinDevice>.LogVerbose("Disconnect", DeviceName, "Device disconnected !");
        }

        public override void AddNewChannel(IChannel channel)
        {
            // Appended without a duplicate check, so the same channel can be added twice.
            Channels.Add(channel);
        }
        /// <summary>
        /// Releases both event subscriptions. Disconnect is called only when a port exists and is
        /// open, which avoids closing a port that was never opened.
        /// </summary>
        public override void Dispose()
        {
            MessageLogger<TesaTwinDevice>.Log("Dispose", DeviceName, "Device is disposing ...");
            _eventAggregator?.GetEvent<Core.VirtualMuxPortStateChangedEvent>().Unsubscribe(VirtualMuxPortStateChanged);

            if (_manageCommunication != null)
            {
                _manageCommunication.Communication -= CommunicationEvent;
            }

            if (CommunicationPort != null)
            {
                if (CommunicationPort.IsPortOpen) { Disconnect(); }
            }
        }
    }
}
