/*
 * Models a Valvanex device that sits between a virtual mux communication port and its Valvanex
 * channels. Commands from the port are parsed in OnVirtualMuxExecutorReceivedEventHandler and
 * become channel measurements, channel enable or disable, or load switching. Channel readings flow
 * back up through ValvanexChannelReceived to OnDataReceived. The port factory's port name
 * notifications drive reconnection: inserting the configured port registers a port and may connect
 * it, and removing it disconnects. Connect and Disconnect attach and detach port and channel
 * handlers in matching order, and Dispose undoes the constructor's subscriptions.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Linq;
using System.Threading;

namespace FennoLin.VMux.Infrastructure.Models.Devices
{
    public sealed class ValvanexDevice : DeviceBase, IValvanexDevice
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IPortFactory _portFactory;

        /// <summary>
        /// The early return for an unchanged value means a load command is sent only when the value
        /// actually changes; a change raises the property notification and then writes the enable
        /// or disable command to the port.
        /// </summary>
        public override bool IsLoadEnabled
        {
            get => _isLoadEnabled;
            set
            {
                if (_isLoadEnabled == value)
                    return;
                _isLoadEnabled = value; 
                OnPropertyChanged(nameof(IsLoadEnabled));
                SetIsLoadEnabled(_isLoadEnabled);
            }
        }

        /// <summary>
        /// Builds a device wired to the port factory and event aggregator, with a 9600 baud, 8 data
        /// bit config whose port name stays "-" until configured; the port name subscription made
        /// here is removed in Dispose.
        /// </summary>
        public ValvanexDevice(IDeviceStringParseFactory deviceStringParseFactory, IEventAggregator eventAggregator,
            IPortFactory portFactory)
        {
            _eventAggregator = eventAggregator;
            _portFactory = portFactory;
            Parser = deviceStringParseFactory.GetParserByParserType(ParserTypes.Valvanex);
            // Initialize runs before PortConfig is assigned; it resets IsConnected, initializes
            // the channels and subscribes to the port state event.
            Initialize();

            MainDeviceType = MainDeviceTypes.Valvanex;
            DeviceType = ParserTypes.Valvanex;

            PortConfig = new VirtualPortConfig
            {
                DataBaud = 9600,
                DataBits = 8,
                NewLineCharString = GlobalStrings.Cr,
                NewLineCharStringOut = GlobalStrings.CrLf,
                WriteTimeOut = 500,
                ReadTimeOut = 500,
                PortName = "-"
            };

            _portFactory.ComportPortNamesChanged += OnPortNamesChanged;
        }

        /// <summary>
        /// Builds a device from names and a config only: no parser, aggregator or port factory is
        /// set and Initialize is not called, so port name changes are not followed and Dispose
        /// skips the unregister step.
        /// </summary>
        public ValvanexDevice(string deviceName, string productName, string manufacturerName, VirtualPortConfig portConfig)
        {
            DeviceName = deviceName;
            // For example manufacturer "M" and product "P" give the description "M P".
            Description = $"{manufacturerName} {productName}";
            MainDeviceType = MainDeviceTypes.Valvanex;
            DeviceType = ParserTypes.Valvanex;
            PortConfig = portConfig;
        }

        private void OnPortNamesChanged(ComportCollectionChangedArgs obj)
        {
            // With no configured port name there is nothing to match against the changed ports, so
            // the event is ignored.
            if (PortConfig == null || string.IsNullOrEmpty(PortConfig.PortName))
                return;

            switch (obj.ComportMonitorEventType)
            {
                case ComportMonitorEventType.Insertion:
                    // The match compares whole port names, so COM1 does not match COM10 or COM11.
                    if (obj.DifferentComPortList.Any(x => string.Equals(x, PortConfig.PortName, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Dispatcher.Invoke runs the registration synchronously on the
                        // application's UI thread; a failure there is logged and not passed back
                        // to the port factory.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                CommunicationPort = _portFactory.RegisterCommunicationPortByDevice(this);

                                // The port is connected only when the virtual mux side is already
                                // connected; otherwise registration alone prepares it for a later
                                // Connect.
                                if(IsVMuxConnected)
                                   Connect();
                            }
                            catch (Exception exception)
                            {
                                MessageLogger<ValvanexDevice>.LogError(exception, nameof(OnPortNamesChanged),
                                    DeviceName ?? "", "Exception occurred while getting comport!");
                            }
                        });
                    }

                    break;
                case ComportMonitorEventType.Removal:
                    if (obj.DifferentComPortList.Any(x => string.Equals(x, PortConfig.PortName, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Disconnect runs on the notifying thread before the port reference is
                        // cleared on the UI thread, so channels and handlers are detached while
                        // the port object still exists.
                        Disconnect();
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                CommunicationPort = null;
                            }
                            catch (Exception exception)
                            {
                                MessageLogger<ValvanexDevice>.LogError(exception, nameof(OnPortNamesChanged),
                                    DeviceName ?? "", "Exception occurred while setting communication port to null!");
                            }
                        });
                    }

                    break;
                default:
                    // Any event type other than insertion or removal raises an exception to the
                    // caller.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void Connect()
        {
            // Without a registered port there is nothing to open, so the device stays
            // disconnected.
            if (CommunicationPort == null) return;

            //Connect to port and unsubscribe and subscribe 
            CommunicationPort.Connect();
            // Removing the handler before adding it avoids a second subscription when Connect is
            // called repeatedly.
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;
            CommunicationPort.VirtualMuxExecutorReceivedEventHandler += OnVirtualMuxExecutorReceivedEventHandler;

            // Polls the open state every 100 ms, with each sleep coming before the attempts check,
            // so at most seven sleeps (about 700 ms) run and attempts is at most 6 when logged;
            // the method carries on even if the port never opens.
            var attempts = 0;
            while (!CommunicationPort.IsPortOpen)
            {
                Thread.Sleep(100);
                if (attempts > 5) 
                    break;
                attempts++;
            }

            var text = $"Port {CommunicationPort?.PortName} is open {CommunicationPort?.IsPortOpen} after {attempts} attempts ";
            MessageLogger<ValvanexDevice>.Log(text);

            // The enable load command is sent to the port on every connect, even if the load was
            // already enabled.
            if (IsLoadEnabled)
                SetIsLoadEnabled(true);
            else
                IsLoadEnabled = true;
            //To enable Communication
            foreach (var ch in Channels.OfType<ValvanexChannel>())
            {
                ch.InitializeChannel();
                // Same remove then add pattern, so each channel raises ValvanexChannelReceived
                // once per reading.
                ch.DataReceivedEvent -= ValvanexChannelReceived;
                ch.DataReceivedEvent += ValvanexChannelReceived;
                ch.Connect();
            }
        }

        //From the channels we will relay all of the values to the virtualmux
        private void ValvanexChannelReceived(object sender, string e)
        {
            OnDataReceived(e);
        }

        public override void Disconnect()
        {
            if (CommunicationPort == null) return;

            // Channels are detached and disconnected before the port handler is removed and the
            // port itself closed, the reverse of the order in Connect.
            foreach (var ch in Channels.OfType<ValvanexChannel>())
            {
                ch.DataReceivedEvent -= ValvanexChannelReceived;
                ch.Disconnect();
            }

            CommunicationPort.VirtualMuxExecutorReceivedEventHandler -= OnVirtualMuxExecutorReceivedEventHandler;
            CommunicationPort.Disconnect();
        }

        /// <summary>
        /// Interprets one message from the port: a number selects channels to measure, otherwise
        /// the upper-cased text is tested with Contains against each command in turn, so when a
        /// message matches several commands the first branch listed wins.
        /// </summary>
        protected override void OnVirtualMuxExecutorReceivedEventHandler(object sender, string e)
        {
            //Convert to channel number
            if (int.TryParse(e, out var selectedChannel))
            {
                // Channel 0 means all channels: every active channel is flagged as awaiting a
                // measurement and a single get-all command is sent to the port instead of one
                // request per channel.
                if (selectedChannel == 0)
                {
                    foreach (var ch in Channels.OfType<ValvanexChannel>().Where(ch => ch.IsActive))
                    {
                        ch.IsMeasurementRequested = true;
                    }

                    CommunicationPort.SendMessageToPort(EuroMuxGlobals.GetAllMeasurements);          
                    return;
                }

                // Cast throws if any channel is not a ValvanexChannel, unlike the OfType filter
                // used above.
                foreach (var ch in Channels.Cast<ValvanexChannel>().Where(n =>
                             n.VirtualChannelNumber.Equals(selectedChannel) && n.IsActive))
                {
                    // Any other number, including a negative one, requests a measurement only from
                    // active channels whose virtual number equals it; with no match nothing is
                    // requested.
                    ch.GetMeasurement(null);         
                }
            }
            else if (e.ToUpper().Contains(EuroMuxGlobals.DisableAllChannels))
            {
                // Enabling or disabling all channels only sets IsActive; unlike the single channel
                // commands, Enable and Disable are not called.
                foreach (var ch in Channels.Cast<ValvanexChannel>())
                    ch.IsActive = false;
            }
            else if (e.ToUpper().Contains(EuroMuxGlobals.EnableAllChannels))
            {
                foreach (var ch in Channels.Cast<ValvanexChannel>())
                    ch.IsActive = true;
            }
            else if (e.ToUpper().Contains(EuroMuxGlobals.EnableChannel) && e.Length == 3)
            {
                // A channel command is accepted only at exactly three characters, and characters 1
                // and 2 must parse as the channel number; for example a message ending in "07"
                // targets virtual channel 7.
                if (!int.TryParse(e.Substring(1, 2), out var channelNumber))
                {
                    MessageLogger<ValvanexDevice>.LogWarning(Description +
                                                           " Command ENABLE CHANNEL cannot parse message to channel number. Origin message : " + e);
                    return;
                }

                foreach (var ch in Channels.Cast<ValvanexChannel>().Where(x => x.VirtualChannelNumber == channelNumber))
                    ch.Enable();
            }
            else if (e.ToUpper().Contains(EuroMuxGlobals.DisableChannel) && e.Length == 3)
            {
                // Same three-character rule as the enable case; an unparsable number is logged as
                // a warning and no channel changes.
                if (!int.TryParse(e.Substring(1, 2), out var channelNumber))
                {
                    MessageLogger<ValvanexDevice>.LogWarning(Description +
                                                           " Command DISABLE CHANNEL cannot parse message to channel number. Origin message : " + e);
                    return;
                }

                foreach (var ch in Channels.Cast<ValvanexChannel>().Where(x => x.VirtualChannelNumber == channelNumber))
                    ch.Disable();
            }
            else if (e.ToUpper().Contains(EuroMuxGlobals.DisableLoad))
            {
                // Goes through the property, so the disable command is sent only when the value
                // actually changes.
                IsLoadEnabled = false;
            }
            else if (e.ToUpper().Contains(EuroMuxGlobals.EnableLoad))
            {
                IsLoadEnabled = true;
            }
        }

        private void SetIsLoadEnabled(bool isLoadEnabled)
        {
            // With no port the command is dropped, while the property value has still changed.
            CommunicationPort?.SendMessageToPort(isLoadEnabled
                ? EuroMuxGlobals.EnableLoad
                : EuroMuxGlobals.DisableLoad);
        }

        public override void AddNewChannel(IChannel channel)
        {
            // The channel is added without being initialized, subscribed or connected; a
            // ValvanexChannel is wired up only on the next Connect.
            Channels.Add(channel);
            OnDeviceChannelsChanged();
        }


        public override void Dispose()
        {
            // Channels are detached and disposed first, then Disconnect closes the port, then the
            // aggregator and port factory subscriptions from the constructor and Initialize are
            // removed.
            foreach (var ch in Channels.Cast<ValvanexChannel>())
            {
                ch.DataReceivedEvent -= ValvanexChannelReceived;
                ch.Dispose();
            }

            Disconnect();
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>()
                .Unsubscribe(VirtualMuxPortStateChanged);
            // Devices built without a port factory have no port registration or name subscription
            // to undo.
            if (_portFactory == null)
                return;

            try
            {
                _portFactory.ComportPortNamesChanged -= OnPortNamesChanged;
                // The unregister result is only logged; exceptions from unsubscribing or
                // unregistering are logged and not rethrown.
                var state = _portFactory.UnregisterCommunicationPortByDevice(this);
                MessageLogger<ValvanexDevice>.LogVerbose(nameof(Dispose), DeviceName,
                    $"unregister communication port! Result: {state}");
            }
            catch (Exception e)
            {
                MessageLogger<ValvanexDevice>.LogError(e, nameof(Dispose), "Main Exception Handling: ");
            }
        }

        /// <summary>
        /// Produces the device name followed by one line per channel with its name, channel number
        /// and virtual number.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine(DeviceName);

            foreach (var ch in Channels.Cast<ValvanexChannel>())
            {
                sb.AppendLine(
                    $"Channel name : {ch.DeviceName} channel number : {ch.ChannelNumber} virtual number : {ch.VirtualChannelNumber}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sealed so the call from the constructor cannot reach a further override; removing the
        /// handler before subscribing avoids a second VirtualMuxPortStateChanged subscription when
        /// Initialize runs again.
        /// </summary>
        public sealed override void Initialize()
        {
            IsConnected = false;
            CommunicationPort?.InitializePort();
            InitializeChannels();

            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>()
                .Unsubscribe(VirtualMuxPortStateChanged);
            _eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>()
                .Subscribe(VirtualMuxPortStateChanged);
        }
   
    }
}
