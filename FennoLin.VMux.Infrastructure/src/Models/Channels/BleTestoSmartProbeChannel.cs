/*
 * Turns notifications from a Testo smart probe over Bluetooth LE into channel readings:
 * temperature on this channel and a second value, such as humidity, on a companion channel.
 * Connecting subscribes to notifications on the Tx characteristic and then writes a fixed series
 * of request messages to the Rx characteristic. The bytes of each notification go to
 * TestoProtocolParser. Its TestoMainEvent is dispatched by event-args type to handlers, which
 * update bound properties on the WPF dispatcher. GetMeasurementAsync formats the cached values
 * through the Testo device-string parser and raises OnDataReceived for each channel, or sends a
 * timeout string when the probe is unreachable.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Infrastructure.Models.Devices;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Testo;
using FennoLin.VMux.Protocols.Testo.Events;
using FennoLin.VMux.Protocols.Testo.Globals;
using System;
using System.Threading.Tasks;
using System.Windows;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    /// <summary>
    /// 
    /// Testo Smart Probe
    /// 
    /// The device has two measure values temperature and humidity. temperature will be the primary
    /// channel and humidity will be the additional channel
    /// 
    /// </summary>
    public class BleTestoSmartProbeChannel : BleWinChannel
    {
        #region Constructor

        /// <summary>
        /// The companion channel is created here because Enable and Disable call it without a null
        /// check; its setter is private, so only this class can replace it.
        /// </summary>
        public BleTestoSmartProbeChannel(IDeviceStringParseFactory deviceStringParseFactory): base()
        {
            // Parser init
            Parser = deviceStringParseFactory.GetParserByParserType(ParserTypes.Testo);
            ProtocolParser = new TestoProtocolParser();
            // This handler is detached in Dispose.
            ProtocolParser.TestoMainEvent += OnTestoMainEvent;
            // Both cached values start at 0.0, not NaN, so GetMeasurementAsync passes the NaN
            // checks and reports 0.0 until the probe sends a real reading.
            additionalChannelValue = 0.0;
            temperature = 0.0;

            // Commands
            EnableDisableCommand = new ActionCommand(SwitchEnableDisableCommand, EnableDisableCommandCanExecute);

            // Channel
            AdditionalChannel = new BleTestoSmartAdditionalChannel();

        }

        #endregion
        #region Properties & Fields

        /// <summary>
        /// These fields back the bindable properties below; each setter raises OnPropertyChanged.
        /// </summary>
        private bool buttonClicked;
        private bool hasAdditionalChannel;
        private double additionalChannelValue;
        private string additionalChannelName;
        private ClimateElements additionalChannelEnum;
        private double temperature;

        /// <summary>
        /// The additional channel of the probe, e.g. humidity.
        /// It is added to the channel collection of the BleWinDevice.
        /// </summary>
        public BleTestoSmartAdditionalChannel AdditionalChannel { get; private set; }

        /// <summary>
        /// Add into the BleWinDevice channel collection the testo smart probe additional channel
        /// </summary>
        /// <param name="bleWinDevice"></param>
        public void AddAdditionalChannelToDevice(BleWinDevice bleWinDevice)
        {
            // The additional device is not discovered it must be set 
            if (AdditionalChannel == null)
                AdditionalChannel = new BleTestoSmartAdditionalChannel();

            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(AddAdditionalChannelToDevice), DeviceName,
                "TESTO add additional channel to device");
            // Only the separator is set here; the AdditionalChannelName setter later appends the
            // description reported by the probe, for example "Probe - Humidity".
            AdditionalChannel.DeviceName = DeviceName + " - ";
            // The companion takes the next virtual channel number: if this channel is 3, the
            // companion becomes 4.
            AdditionalChannel.VirtualChannelNumber = VirtualChannelNumber + 1;
            // This adds the current instance without checking whether the collection already holds
            // it.
            bleWinDevice.Channels.Add(AdditionalChannel);
        }

        // Protocol
        protected TestoProtocolParser ProtocolParser { get; set; }

        /// <summary>
        /// Toggled when the button of the testo smart probe is clicked
        /// </summary>
        public bool ButtonClicked
        {
            get => buttonClicked;
            set
            {
                buttonClicked = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set when the additional channel is available
        /// </summary>
        public bool HasAdditionalChannel
        {
            get => hasAdditionalChannel;
            set
            {
                hasAdditionalChannel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Additional channel value e.g. Humidity
        /// </summary>
        public double AdditionalChannelValue
        {
            get => additionalChannelValue;
            set
            {
                additionalChannelValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Additional channel name e.g. Humidity
        /// </summary>
        public string AdditionalChannelName
        {
            get => additionalChannelName;
            set
            {
                // Every humidity notification passes through here, so the companion's DeviceName
                // is rebuilt each time from the current DeviceName plus the reported description.
                additionalChannelName = value;
                if (AdditionalChannel != null)
                    AdditionalChannel.DeviceName = DeviceName + " - " + value;

                // Enum.TryParse is case-sensitive here and also accepts numeric text such as "2".
                // If the description matches no ClimateElements name, or is null, the previous
                // enum value is kept.
                if (Enum.TryParse(value, out ClimateElements element))
                    AdditionalChannelEnum = element;

                OnPropertyChanged();
            }
        }

        public ClimateElements AdditionalChannelEnum
        {
            get => additionalChannelEnum;
            set
            {
                // An equal value returns early, so no change notification is raised.
                if (additionalChannelEnum == value) return;
                additionalChannelEnum = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Temperature value
        /// </summary>
        public double Temperature
        {
            get => temperature;
            set
            {
                temperature = value;
                OnPropertyChanged();
            }
        }
        #endregion
        #region Methods

        #region Protocol events

        /// <summary>
        /// Events form TestoProtocol parser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTestoMainEvent(object sender, TestoMainEventArgs e)
        {
            // Type of testo event
            TypeSwitch.Do(e, 
                    TypeSwitch.Case<TestoBatteryLevelEventArgs>(() => OnBatteryLevelEvent(sender, e as TestoBatteryLevelEventArgs)),
                    TypeSwitch.Case<TestoButtonClickEventArgs>(() => OnButtonClickEvent(sender, e as TestoButtonClickEventArgs)),
                    TypeSwitch.Case<TestoAdditionalChannelEventArgs>(() => OnHumidityEvent (sender, e as TestoAdditionalChannelEventArgs)),
                    TypeSwitch.Case<TestoTemperatureEventArgs>(() => OnTemperatureEvent(sender, e as TestoTemperatureEventArgs))
                    );

            // The handlers are async void and queue their work on the dispatcher, so their
            // property updates may still be pending when this line logs.
            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(OnTestoMainEvent), DeviceName, $"Testo event type {e}");
        }

        /// <summary>
        /// Temperature measurement value
        /// </summary>
        /// <param name="b"></param>
        /// <param name="c"></param>
        private async void OnTemperatureEvent(object b, TestoTemperatureEventArgs c)
        {
            // The update is marshalled onto the WPF dispatcher so that bound views see the change
            // on their own thread; this requires Application.Current to exist.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Temperature = c.Value;
            });
        }

        /// <summary>
        /// Humidity measuring value
        /// </summary>
        /// <param name="b"></param>
        /// <param name="c"></param>
        private async void OnHumidityEvent(object b, TestoAdditionalChannelEventArgs c)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // The value is set before the name; the name setter also renames the companion
                // channel and maps the name to AdditionalChannelEnum.
                AdditionalChannelValue = c.Value;
                AdditionalChannelName = c.Description;
            });
        }
        /// <summary>
        /// The flag is read before it is flipped, so presses alternate. Trace: with the flag false,
        /// a press only toggles it to true; the next press sends a measurement and then toggles it
        /// back to false.
        /// </summary>
        private async void OnButtonClickEvent(object b, TestoButtonClickEventArgs c)
        {
            // Start a new measurement
            if (ButtonClicked)
            {
                // reading
                await GetMeasurementAsync();
            }

            // Despite its name, OpenTestoChannelWindow only flips ButtonClicked, and it runs on
            // the dispatcher.
            await Application.Current.Dispatcher.InvokeAsync(OpenTestoChannelWindow);
        }

        private void OpenTestoChannelWindow()
        {
            ButtonClicked = !ButtonClicked;
        }

        private void SetDeviceNotAvailable()
        {
            Measurement = "Device isn't available";
        }

        /// <summary>
        /// Innstance of battery level parameter
        /// </summary>
        /// <param name="b"></param>
        /// <param name="c"></param>
        private async void OnBatteryLevelEvent(object b, TestoBatteryLevelEventArgs c)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                HasBatteryService = true;
                // Math.Round with no midpoint mode uses banker's rounding, so 72.5 becomes 72 and
                // 73.5 becomes 74.
                BatteryLevel = (int)Math.Round(c.Value, digits: 0);
            });
        }
        #endregion
        /// <summary>
        /// The toggle command can always execute.
        /// </summary>
        private bool EnableDisableCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// IsActive decides the direction of the toggle.
        /// </summary>
        private void SwitchEnableDisableCommand(object obj)
        {
            if (IsActive)
                Disable();
            else
                Enable();
        }

        public override void Disable()
        {
            // The base channel changes state first, then the companion follows, so both stay in
            // step.
            base.Disable();
            AdditionalChannel.Disable();
        }

        public override void Enable()
        {
            base.Enable();
            AdditionalChannel.Enable();
        }

        public override async Task ConnectAsync()
        {
            // The Rx characteristic is the one written to, and the Tx characteristic delivers
            // notifications, as the methods below use them.
            await InitializeChannelAsync(TestoGlobals.TestoMainServiceUuid, TestoGlobals.TestoRxCharacteristicUuid, TestoGlobals.TestoTxCharacteristicUuid);
        }

        protected override async Task InitializeTxCharacteristicAsync()
        {
            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, "START ... ");
            // This is a precondition: the base initialisation must have found the Tx
            // characteristic.
            if (TxCharacteristic == null)
                throw new NullReferenceException("TxCharacteristic is null");

            // Readings arrive only through notifications. A characteristic without the Notify flag
            // throws here, and EnableAsync then marks the channel disconnected.
            var characteristicProperties = TxCharacteristic.CharacteristicProperties;
        
            // check if our characteristic supports notifications
            if (!characteristicProperties.HasFlag(GattCharacteristicProperties.Notify))
                throw new Exception("Testo Smart Probe Tx characteristic does not support notification! Property : " + characteristicProperties.ToString());

            try
            {
                // The subscription is made before the activation requests are written, so the
                // probe's replies to them can be received. The state change is guarded by
                // LockObject.
                await SubscribeCharacteristicForNotification(TxCharacteristic, TxCharacteristicOnValueChanged);
                lock (LockObject)
                    ChannelState = BleDeviceState.Connected;

            }
            catch (Exception ex)
            {
                MessageLogger<BleTestoSmartProbeChannel>.LogError(ex, nameof(InitializeTxCharacteristicAsync), DeviceName, "Exception Handling. ");
                // The exception is rethrown so that activation is skipped and the caller, such as
                // EnableAsync, can mark the channel disconnected.
                throw;
            }


            // Activate Testo Smart Probe
            try
            {
                // Activation failures are only logged; the channel stays in the Connected state.
                await ActivateChannelAsync();
            }
            catch (Exception ex)
            {
                MessageLogger<BleTestoSmartProbeChannel>.LogError(ex, nameof(WriteMessageToDeviceAsync), DeviceName, "Testo Smart Probe Exception Handling. ");
            }
            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, "... END");
        }

        /// <summary>
        /// Activate the channel reading
        /// </summary>
        /// <returns></returns>
        public async Task ActivateChannelAsync()
        {
            // The requests are sent in a fixed order with 100 ms gaps, at least 600 ms in total.
            // The returned status is not checked, so an Unreachable result does not stop the
            // sequence, but an exception does.
            await WriteMessageToDeviceAsync(TestoGlobals.TestoMainFirstConnectionRequest);
            await Task.Delay(100);
            await WriteMessageToDeviceAsync(TestoGlobals.TestoMainSecondConnectionRequest);
            await Task.Delay(100);
            await WriteMessageToDeviceAsync(TestoGlobals.TestoMainFirmwareRequestFirst);
            await Task.Delay(100);
            await WriteMessageToDeviceAsync(TestoGlobals.TestMainFirmwareRequestSecond);
            await Task.Delay(100);
            await WriteMessageToDeviceAsync(TestoGlobals.Test805MaterialEmissionRequestFirst);
            await Task.Delay(100);
            await WriteMessageToDeviceAsync(TestoGlobals.Test805MaterialEmissionRequestSecond);
            await Task.Delay(100);
            await WriteMessageToDeviceAsync(TestoGlobals.Testo805ActivationRequest);
        }

        protected async Task<GattCommunicationStatus> WriteMessageToDeviceAsync(Byte[] messageBytes)
        {
            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(WriteMessageToDeviceAsync), DeviceName, $" Start ...");

            // With no Rx characteristic or no live connection, the method returns Unreachable
            // instead of throwing.
            if (RxCharacteristic == null || IsAlive == false)
            {
                MessageLogger<BleTestoSmartProbeChannel>.LogWarning(nameof(WriteMessageToDeviceAsync), DeviceName, "RX is of type null or IsAlive is false.");
                return GattCommunicationStatus.Unreachable;
            }

            GattCommunicationStatus rxStatus;

            try
            {
                // CryptographicBuffer wraps the byte array in the IBuffer that WriteValueAsync
                // expects.
                var txBuffer = CryptographicBuffer.CreateFromByteArray(messageBytes);
                rxStatus = await RxCharacteristic.WriteValueAsync(txBuffer).AsTask();
            }
            catch (Exception ex)
            {
                MessageLogger<BleTestoSmartProbeChannel>.LogError(ex, nameof(WriteMessageToDeviceAsync), DeviceName, "Testo Smart Probe Exception Handling. ");
                // The write exception is logged and rethrown; ActivateChannelAsync's caller then
                // catches it and logs it again.
                throw;
            }

            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(WriteMessageToDeviceAsync), DeviceName, $" ...  END");
            return rxStatus;
        }

        protected override void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // Empty notifications are dropped before any parsing.
            if (args.CharacteristicValue.Length == 0)
                return;

            // Read notification
            var array = args.CharacteristicValue.ReadBufferToBytes();
            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(TxCharacteristicOnValueChanged), DeviceName, "VALUE " + array?.ByteArrayToHexString());

            try
            {
                // Parse failures are logged and swallowed, so one malformed packet does not escape
                // the GATT event handler.
                ProtocolParser.Parse(array);
            }
            catch (Exception ex)
            {
                MessageLogger<BleTestoSmartProbeChannel>.LogError(ex, nameof(TxCharacteristicOnValueChanged), DeviceName, "Exception Handling.");
            }
        }

        /// <summary>
        /// Initialisation runs only while IsActive. Any failure sets the state to Disconnected and
        /// IsAlive to false, which sends later writes and measurements down their unreachable
        /// paths.
        /// </summary>
        protected override async void EnableAsync()
        {
            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(EnableAsync), DeviceName, "START ... ");

            try
            {
                if (IsActive)
                    await InitializeTxCharacteristicAsync();
            }
            catch (BleWinSubscribeNotificationException ex)
            {
                // Both catch blocks do the same work; the specific one only changes the log text.
                MessageLogger<BleTestoSmartProbeChannel>.LogError(ex, nameof(EnableAsync), DeviceName, "BleWinSubscribeNotification Exception Handling. ");
                lock (LockObject)
                {
                    ChannelState = BleDeviceState.Disconnected;
                    IsAlive = false;
                }
            }
            catch (Exception ex)
            {
                MessageLogger<BleTestoSmartProbeChannel>.LogError(ex, nameof(EnableAsync), DeviceName, "Exception Handling");
                lock (LockObject)
                {
                    ChannelState = BleDeviceState.Disconnected;
                    IsAlive = false;
                }
            }

            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(EnableAsync), DeviceName, "... END");

        }

        protected override async void DisableAsync()
        {
            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(DisableAsync), DeviceName, "START ... ");

            try
            {
                // ObjectDisposedException is ignored silently, because the characteristic or
                // device is already disposed at that point.
                await UnsubscribeTxCharacteristic();
            }
            catch (ObjectDisposedException)
            {

            }
            catch (Exception ex)
            {
                MessageLogger<BleTestoSmartProbeChannel>.LogError(ex, nameof(DisableAsync), DeviceName, "Exception Handling. ");
            }

            MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(DisableAsync), DeviceName, " ... END");
        }

        protected override async Task GetMeasurementAsync()
        {
            if (RxCharacteristic == null || IsAlive == false)
            {
                MessageLogger<BleTestoSmartProbeChannel>.LogWarning(nameof(GetMeasurementAsync), DeviceName,
                    "RX is of type null or IsAlive is false.");

                // D2 pads the number to two digits: channel 5 gives "05" followed by the timeout
                // string, and 12 gives "12".
                var parsedDataZero =
                    Parser.ParseChannel(this, VirtualChannelNumber.ToString("D2") + GlobalStrings.ChannelTimeOutString);

                // An empty result from the parser means nothing is sent.
                if (string.IsNullOrEmpty(parsedDataZero))
                    MessageLogger<BleTestoSmartProbeChannel>.LogVerbose(nameof(GetMeasurementAsync), DeviceName,
                        $"Virtual channel no. {VirtualChannelNumber} Instrument is down and the global timeout channel string will not be send because the protocol does not support channel numbers > 9");
                else
                    OnDataReceived(this, parsedDataZero);
                return; 
            }

            // Testosmart channel data
            if (!Temperature.Equals(double.NaN))
            {
                // Parse value
                var parsedData = Parser.ParseChannel(this, Temperature.ToString("F1"));
                // The Equals check above works for NaN because double.Equals treats NaN as equal
                // to itself, unlike ==. "F1" uses the current culture and rounds: 21.46 gives
                // "21.5". An empty parse result returns early, so the additional value is skipped
                // as well.
                if (string.IsNullOrEmpty(parsedData)) return;
                // After the temperature is sent, the method waits 200 ms before it handles the
                // additional value.
                OnDataReceived(this, parsedData);
                // Wait the rest of time ...after all it is a slow testo smart probe
                await Task.Delay(millisecondsDelay: 200);
            }

            if (!AdditionalChannelValue.Equals(double.NaN))
            {
                // Parse value
                if (AdditionalChannel != null)
                {
                    // The additional value is parsed against the companion channel, so the parser
                    // uses that channel's number, not this one's.
                    var parsedData = Parser.ParseChannel(AdditionalChannel, AdditionalChannelValue.ToString("F1"));
                    if (string.IsNullOrEmpty(parsedData)) return;
                    OnDataReceived(AdditionalChannel, parsedData);
                }
            }
        }

        public override void Dispose()
        {
            // The parser handler is detached before the base is disposed, so later parses no
            // longer reach this channel.
            ProtocolParser.TestoMainEvent -= OnTestoMainEvent;
            base.Dispose();
        }

        #endregion

    }
}
