/*
 * A single-channel USB probe that owns a communication port obtained from a port factory. It
 * watches the factory's port insertion and removal notifications for its configured port name. On
 * insertion it registers a port and reconnects; on removal it disconnects and clears the port.
 * Connect wires the data and open-state handlers. Incoming data is either passed through raw as
 * the reply to RequestDeviceName or parsed into Measurement and re-raised through
 * DataReceivedEvent. GetMeasurement sends the telegram when the port is open and otherwise
 * produces a timeout reply through the parser. Dispose disconnects, unsubscribes from the factory
 * and unregisters the port.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text.Json.Serialization;
using System.Windows;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Models.Devices;
using FennoLin.VMux.Protocols.Globals;
using FTD2XX_NET;

namespace FennoLin.VMux.Infrastructure.Models.Channels 
{
    /// <summary>
    /// Class representing a usb probe channel
    /// </summary>
    public sealed class UsbProbeChannel : ChannelBase
    {
        #region Fields

        /// <summary>
        /// This is the source of ports and port-change notifications. The subscription made in the
        /// constructor lasts until Dispose removes it.
        /// </summary>
        private readonly IPortFactory _portFactory;
        /// <summary>
        /// This is a one-shot flag. RequestDeviceName sets it, and the next received data clears it
        /// and is treated as the ID reply instead of a measurement.
        /// </summary>
        private bool _isDeviceIdRequested;

        #endregion

        #region Properties

        [JsonIgnore] public IPortFactory PortFactory => _portFactory;

        [JsonIgnore]
        public bool IsDeviceIdRequested
        {
            get => _isDeviceIdRequested;
            set => _isDeviceIdRequested = value;
        }

        #endregion Properties

        #region ctor
        /// <summary>
        /// DeviceType must be assigned before the parser lookup, because the parser is chosen by
        /// that type. The channel starts active, and it stays subscribed to port changes until
        /// Dispose.
        /// </summary>
        public UsbProbeChannel(IPortFactory portFactory, IDeviceStringParseFactory deviceStringParseFactory)
        {
            DeviceType = ParserTypes.PeterHirtUsb;
            DeviceName = @"-";

            _portFactory = portFactory;
            Parser = deviceStringParseFactory.GetParserByParserType(DeviceType);
            IsActive = true;
            EnableDisableCommand = new ActionCommand(EnableDisableExecute,
                b => true);

            PortFactory.ComportPortNamesChanged += OnPortNamesChanged;
        }

        private void OnPortNamesChanged(ComportCollectionChangedArgs obj)
        {
            // A channel without a configured port name ignores every insertion and removal.
            if (PortConfig == null || string.IsNullOrEmpty(PortConfig.PortName)) return;
            switch (obj.ComportMonitorEventType) {
                case ComportMonitorEventType.Insertion:
                    // Only reacts when one of the changed port names equals this channel's
                    // configured port name; other devices' ports are ignored.
                    if (!obj.DifferentComPortList.Any(b=>string.Equals(b, PortConfig.PortName, StringComparison.OrdinalIgnoreCase)))return;
                    // Invoke blocks until the UI thread has registered the port. Any exception is
                    // logged and not passed on.
                    Application.Current.Dispatcher.Invoke(() =>{
                        try {
                            CommunicationPort = PortFactory.RegisterCommunicationPortByDevice(this);
                            // The port is reopened only when the parent device reports the VMux as
                            // connected. Otherwise it stays registered but closed until Connect is
                            // called.
                            if (ParentDevice.IsVMuxConnected)
                                Connect();
                        } catch (Exception e) {
                            MessageLogger<UsbProbeChannel>.LogError(e,nameof(OnPortNamesChanged),DeviceName ?? "","Exception occurred while getting comport!");
                        }
                    });
                    break;

                case ComportMonitorEventType.Removal:
                    if (!obj.DifferentComPortList.Any(b=>string.Equals(b, PortConfig.PortName, StringComparison.OrdinalIgnoreCase)))return;
                    // Disconnect must run before the port is cleared, because Disconnect returns
                    // early when CommunicationPort is null.
                    Disconnect();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        try {
                            CommunicationPort = null;
                        } catch (Exception e) {
                            MessageLogger<ValvanexDevice>.LogError(e,nameof(OnPortNamesChanged),DeviceName ?? "","Exception occurred while setting communication port to null!");
                        }

                    });
                    break;
                default:
                    // Only insertion and removal are handled; any other event type throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion ctor

        #region Command
        private void EnableDisableExecute(object obj)
        {
            if (IsActive)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
        #endregion Command

        #region Methods
        /// <summary>
        /// Does nothing in case of the usb probe as a single channel does not have a channel number
        /// </summary>
        protected override void SetVirtualChannelAsTelegramString() { }

        public override void Dispose()
        {
            Disconnect();
            PortFactory.ComportPortNamesChanged -= OnPortNamesChanged;

            // Before the port is unregistered, the underlying serial port's parity is reset to
            // None, but only when the port is a ComPort with a port object.
            if (CommunicationPort is ComPort comPort && comPort.Port != null)
            {
                comPort.Port.Parity = Parity.None;
            }
            var state = PortFactory.UnregisterCommunicationPortByDevice(this);
            MessageLogger<UsbProbeChannel>.Log(nameof(Dispose), DeviceName, "usb probe channel disposed. Communication port unregistration result: " + state.ToString());
        }      

        public override void InitializeChannel()
        {            
             CommunicationPort?.InitializePort();
            MessageLogger<UsbProbeChannel>.Log(nameof(InitializeChannel), DeviceName, $"Channel initialized");                                                                                                       
        }

        public override void GetMeasurement(string baseId = null)
        {
            // With no port, or a closed one, nothing is sent. Instead a timeout reply is built
            // from the two-digit channel number (7 gives "07") followed by the global timeout
            // string, parsed, and raised as received data.
            if (CommunicationPort == null || !CommunicationPort.IsPortOpen)
            {
                MessageLogger<UsbProbeChannel>.LogWarning(nameof(GetMeasurement), DeviceName,
                    "Usb probe channel port is not open.");

                var message = Parser.ParseChannel(this,
                    $"{VirtualChannelNumber:D2}" + GlobalStrings.ChannelTimeOutString);
                // An empty parse result means no timeout reply exists for this channel, so nothing
                // is raised.
                if (string.IsNullOrEmpty(message))
                {
                    MessageLogger<UsbProbeChannel>.LogVerbose(nameof(GetMeasurement), DeviceName, $"Virtual channel no. {VirtualChannelNumber}. Instrument is down and the global timeout channel string will not be send because the protocol does not support channel numbers > 9");
                    return;
                }
                OnDataReceived(this,message);

                return;
            }

            // TelegramString is sent as it stands. This class's telegram hook never changes it, so
            // it holds whatever was last assigned.
            CommunicationPort.SendMessageToPort(TelegramString);
        }

        public override void Connect()
        {
            if(CommunicationPort == null) return;
            // Removing each handler before adding it means repeated Connect calls leave exactly
            // one subscription of each.
            CommunicationPort.ComportDataReceived -= OnComportDataReceived;
            CommunicationPort.ComportDataReceived += OnComportDataReceived;           
            CommunicationPort.PortOpenChangedHandler -= OnPortOpenChanged;
            CommunicationPort.PortOpenChangedHandler += OnPortOpenChanged;
            CommunicationPort.Connect();
        }

        private void OnPortOpenChanged(object sender, bool b)
        {
            // The port's open/closed state is mirrored into IsAlive on the UI thread,
            // synchronously.
            Application.Current.Dispatcher.Invoke(() => { IsAlive = b; });

        }

        public override void Disconnect()
        {
            if(CommunicationPort == null) return;
            // The data handler is removed before closing, but the open-state handler is removed
            // after, so a close notification raised during Disconnect can still set IsAlive.
            CommunicationPort.ComportDataReceived -= OnComportDataReceived;
            CommunicationPort.Disconnect();
            CommunicationPort.PortOpenChangedHandler -= OnPortOpenChanged;
        }

        public override void Enable()
        {
            IsActive = true;
        }

        public override void Disable()
        {
            IsActive = false;
        }

        public void RequestDeviceName()
        {

            if(CommunicationPort == null) return;
            // An open port is closed first. The flag is set before reconnecting so that the first
            // reply counts as the ID. IsAlive is read directly from the port because this path
            // does not attach the open-state handler.
            if(CommunicationPort.IsPortOpen) CommunicationPort.Disconnect();

            CommunicationPort.ComportDataReceived -= OnComportDataReceived;
            CommunicationPort.ComportDataReceived += OnComportDataReceived;
            IsDeviceIdRequested = true;
            CommunicationPort.Connect();
            IsAlive = CommunicationPort.IsPortOpen;
            CommunicationPort.SendMessageToPort("id?");
           

        }

        private void OnComportDataReceived(object sender, object e)
        {
            try {
                // Only the first message after a request is passed through raw and unparsed; the
                // flag is cleared before raising it.
                if (IsDeviceIdRequested)
                {             
                    IsDeviceIdRequested = false;
                    OnDataReceived(this, e.ToString());
                }
                else
                {
                    // Trailing spaces are trimmed before parsing, and an empty parse result is
                    // dropped silently.
                    var parsedMeasurement = Parser.ParseChannel(this, e.ToString().TrimEnd(' '));
                    if (string.IsNullOrEmpty(parsedMeasurement))
                        return;

                    // InvokeAsync only queues the Measurement update, so DataReceivedEvent can
                    // fire on the receiving thread before Measurement changes.
                    Application.Current.Dispatcher.InvokeAsync(() => Measurement = parsedMeasurement);
                    OnDataReceived(this, parsedMeasurement);

                }
            } catch (Exception ex) {
                // Exceptions are logged here, so none escapes to the code that raised the data
                // event.
                MessageLogger<UsbProbeChannel>.LogError(ex, nameof(OnComportDataReceived), DeviceName, "Exception Handling. ");
            }

        }


        #endregion
    }
}
