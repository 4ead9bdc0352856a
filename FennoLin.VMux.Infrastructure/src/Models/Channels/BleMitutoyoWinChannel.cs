/*
 * Runs a Mitutoyo instrument over Bluetooth LE on Windows as a measurement channel. ConnectAsync
 * retries until the device opens and the main service's Rx and Tx characteristics are found. It
 * then keeps subscribing to Tx notifications and requesting a measurement until the channel state
 * reads Connected. Each Tx notification is read as bytes and handed to a Mitutoyo protocol parser
 * on a worker task. The parser's measurement event is formatted and passed through the channel
 * parser, then published to the Measurement property and to data subscribers. A sequence byte is
 * shared between the two directions: each reading stores the instrument's sequence, and the next
 * request sends it plus one.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Mitutoyo;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;
using System.Windows;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class BleMitutoyoWinChannel : BleWinChannel
    {
        /// <summary>
        /// The channel owns this parser; its event is attached in the constructor and detached in
        /// Dispose.
        /// </summary>
        private readonly MitutoyoProtocolParser mitutoyoProtocolParser;
        /// <summary>
        /// Holds the last sequence the instrument reported. GetMeasurementAsync increments it
        /// before sending, so a report with sequence 5 makes the next request carry 6; as a byte it
        /// wraps from 255 to 0.
        /// </summary>
        private byte _nmSequence;

        public BleMitutoyoWinChannel(IDeviceStringParseFactory deviceStringParseFactory)
        {
            this.mitutoyoProtocolParser = new MitutoyoProtocolParser();
            this.mitutoyoProtocolParser.MitutoyoMainEvent += MitutoyoProtocolParserOnMainEvent;
            // This parser formats both measurement reports and the timeout string sent when the
            // instrument is unavailable.
            this.Parser = deviceStringParseFactory.GetParserByParserType(ParserTypes.Mitutoyo);
            // The can-execute predicate always returns true, so the command can always run and
            // simply toggles the channel.
            this.EnableDisableCommand = new ActionCommand(EnableDisable, b => true);
        }

        /// <summary>
        /// The argument is ignored; an active channel is disabled and an inactive one enabled.
        /// </summary>
        private void EnableDisable(object b)
        {
            if (this.IsActive)
            {
                this.Disable();
                return;
            }

            this.Enable();
        }

        private void MitutoyoProtocolParserOnMainEvent(object? sender, MitutoyoMainEventArgs m)
        {
            // Only measurement events are handled; any other MitutoyoMainEventArgs subtype matches
            // no case and does nothing.
            TypeSwitch.Do(m,
                TypeSwitch.Case<MitutoyoMeasurementEventArgs>(() =>
                    OnMeasurementEventAsync(sender, m as MitutoyoMeasurementEventArgs)));
        }

        /// <summary>
        /// Raised from inside the parser call, so it runs on the worker task started in
        /// TxCharacteristicOnValueChanged rather than on the UI thread.
        /// </summary>
        private async void OnMeasurementEventAsync(object? sender, MitutoyoMeasurementEventArgs m)
        {
            var function = nameof(OnMeasurementEventAsync);
            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, $"Unit: {m.Unit.ToString()} DecimalPoint: {m.DecimalPoint} MeasurementRaw: {m.MeasurementRaw} Measurement: {m.Measurement}");

            // The cast keeps only the low 8 bits of the instrument's sequence, which is what the
            // next request increments.
            this._nmSequence = (byte)m.Sequence;

            // The value gets as many fixed decimals as the instrument reported, e.g. 12.5 with
            // DecimalPoint 3 becomes "12.500" in the current culture. A null or empty report from
            // the parser means nothing is published.
            var report = this.Parser.ParseChannel(this, m.Measurement.ToString($"F{m.DecimalPoint}"));

            if (!String.IsNullOrEmpty(report))
            {
                // Measurement is set through the WPF dispatcher because this code runs on a worker
                // thread; OnDataReceived fires only after that update has completed.
                await Application.Current.Dispatcher.InvokeAsync(()=>Measurement = report);
                OnDataReceived(this, report);
            }
        }

        /// <summary>
        /// Subscribes to Tx notifications. On success it sets the channel state to Connected under
        /// the lock, which is what ends the wait loop in ConnectAsync. A failure or exception is
        /// only logged and leaves the state unchanged.
        /// </summary>
        protected override async Task InitializeTxCharacteristicAsync()
        {
            var function = nameof(InitializeTxCharacteristicAsync);
            // With no Tx characteristic yet there is nothing to subscribe to, so the state stays
            // as it is.
            if (this.TxCharacteristic == null)
            {
                MessageLogger<BleMitutoyoWinChannel>.LogWarning(function, this.DeviceName, "Tx characteristic is not available (null) ");
                return;
            }

            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "START ...");

            try
            {
                var isTxNotifySubscribedSuccessfully = await SubscribeCharacteristicForNotification(TxCharacteristic, TxCharacteristicOnValueChanged);
                if (isTxNotifySubscribedSuccessfully)
                {
                    lock (this.LockObject) this.ChannelState = BleDeviceState.Connected;
                }
                else
                {
                    MessageLogger<BleMitutoyoWinChannel>.LogWarning(function, this.DeviceName, "Can not subscribe tx characteristic for indication");
                }
            }
            catch (Exception e)
            {
                MessageLogger<BleMitutoyoWinChannel>.LogError(e, function, this.DeviceName, "Exception Handling. ");
                return;
            }

            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName,  "... END");
        }

        /// <summary>
        /// Connection flow idea:
        /// > 1 - try to connect
        /// > 2 - convert device id to bluetooth address
        /// > 3 - open bluetooth device
        /// > 4 - discover services
        /// > 5 - discover characteristics
        /// > 6 - Wait until all services characteristics are collected
        /// > 7 - Make a connection on Operation State level (connected indication)
        /// </summary>
        public override async Task ConnectAsync()
        {
            var function = nameof(ConnectAsync);
            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "START [2021 11 08]...");

            await Task.Delay(150);

            // Retries without limit and without a pause between attempts; any exception in an
            // attempt is logged, its device is disposed, and the next attempt starts from the
            // address lookup.
            while (true)
            {
                BluetoothLEDevice? bluetoothLeDevice = null;
                try
                {
                    MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "Async wait for connection");

                    // (1) and (2)
                    bluetoothLeDevice =
                        await Task.Run(() => BluetoothLEDevice.FromBluetoothAddressAsync(this.Address).AsTask());

                    // The lookup returns null when no device answers at the address; throwing
                    // turns that into a normal failed attempt.
                    if (bluetoothLeDevice == null)
                    {
                        MessageLogger<BleMitutoyoWinChannel>.LogWarning(function, this.DeviceName, "BluetoothLEDevice is null. Not connected.");
                        throw new Exception("Not connected!");
                    }

                    // Find all services and subscribe
                    foreach (var gattDeviceService in bluetoothLeDevice.GattServices)
                    {
                        // Only the service with the main UUID is searched. If several
                        // characteristics carry the same UUID, the last one found is kept.
                        if (gattDeviceService.Uuid == MitutoyoBleGlobals.MitutoyoMainServiceUuid) // is it Measuriment service?
                        {
                            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "Service & Characteristic discovery");

                            // (4) and (5)
                            var getCharacteristicsResult = await gattDeviceService.GetCharacteristicsAsync();
                            // A failed characteristic query skips the service silently; the Tx
                            // check below then decides the attempt.
                            if (getCharacteristicsResult.Status == GattCommunicationStatus.Success)
                            {
                                MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, $"Found {getCharacteristicsResult.Characteristics.Count} characteristics");

                                foreach (var characteristic in getCharacteristicsResult.Characteristics)
                                {
                                    if (characteristic.Uuid == MitutoyoBleGlobals.MitutoyoRxCharacteristicUuid) // is it Rx Char?
                                    {
                                        MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "RX (0xfff2) char found");
                                        // Written under the lock because GetMeasurementAsync and
                                        // InitializeTxCharacteristicAsync read these
                                        // characteristics.
                                        lock (this.LockObject) this.RxCharacteristic = characteristic;
                                    }

                                    if (characteristic.Uuid == MitutoyoBleGlobals.MitutoyoTxCharacteristicUuid) // is it Tx Char?
                                    {
                                        MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "TX (0xfff1) char found");
                                        lock (this.LockObject) this.TxCharacteristic = characteristic;
                                    }

                                }
                            }
                        }
                    }

                    // Without the Tx characteristic the wait below would never end, so this
                    // attempt fails and the device is disposed before the next one.
                    if (this.TxCharacteristic == null) throw new Exception("TX characteristic not found!");

                    // (6)
                    while (this.ChannelState != BleDeviceState.Connected)
                    {
                        await Task.Delay(150);
                        MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "We already subscribed at the GATT serivces - but the event hasn't occured yet.Waiting for 500ms...");
                        await InitializeTxCharacteristicAsync();
                        await this.GetMeasurementAsync();
                    }


                    // The device is stored only after the state is Connected; devices from failed
                    // attempts are disposed in the catch below instead.
                    lock (this.LockObject) this.BleDevice = bluetoothLeDevice;

                    // (7)
                    lock (this.LockObject)
                    {
                        // Re-asserts the Connected state already set by the successful
                        // subscription.
                        this.ChannelState = BleDeviceState.Connected;
                    }

                    // request for first measurement
                    MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "Request for first measurement. After that instrument behavior is too different");
                    // Its errors are caught and logged inside GetMeasurementAsync, so they cannot
                    // send ConnectAsync back into the retry loop.
                    await this.GetMeasurementAsync();

                    break;
                }
                catch (Exception e)
                {
                    MessageLogger<BleMitutoyoWinChannel>.LogError(e, function, this.DeviceName, "Exception Handling. ");
                    bluetoothLeDevice?.Dispose();
                }
            }

            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "... END");
        }

        /// <summary>
        /// Does nothing unless IsActive is true. A COM error and any other error both mark the
        /// channel Disconnected and not alive; the separate catch only changes the log text.
        /// </summary>
        protected override async void EnableAsync()
        {
            var function = nameof(EnableAsync);
            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "START ... ");
            try
            {
                if (!IsActive) return;
                await InitializeTxCharacteristicAsync();
            }
            catch (COMException cex)
            {
                MessageLogger<BleMitutoyoWinChannel>.LogError(cex, function, this.DeviceName, "SubscribeNotification Exception Handling. ");
                lock (this.LockObject)
                {
                    ChannelState = BleDeviceState.Disconnected;
                    IsAlive = false;
                }
            }
            catch (Exception e)
            {
                MessageLogger<BleMitutoyoWinChannel>.LogError(e, function, this.DeviceName, "Exception Handling. ");
                lock (this.LockObject)
                {
                    ChannelState = BleDeviceState.Disconnected;
                    IsAlive = false;
                }
            }
            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, " ... END");
        }

        /// <summary>
        /// A failed unsubscribe is only logged; unlike EnableAsync, the channel state and IsAlive
        /// are left unchanged.
        /// </summary>
        protected override async void DisableAsync()
        {
            var function = nameof(DisableAsync);
            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "START ...");

            try
            {
                await UnsubscribeTxCharacteristic();
            }
            catch (Exception e)
            {
                MessageLogger<BleMitutoyoWinChannel>.LogError(e, function, this.DeviceName, "Exception Handling. ");
            }

            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "... END");
        }

        protected override async void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // Empty notifications are ignored.
            if (args.CharacteristicValue.Length > 0)
            {
                var raw = args.CharacteristicValue.ReadBufferToBytes();

                MessageLogger<BleMitutoyoWinChannel>.LogVerbose(nameof(TxCharacteristicOnValueChanged), this.DeviceName, $"TX characteristics value changed => raw " + raw?.ByteArrayToHexString());

                try
                {
                    // Parsing runs on a thread-pool task. Parser exceptions are caught and logged
                    // as warnings, so one bad packet does not stop later notifications from being
                    // handled.
                    await Task.Run(() => { this.mitutoyoProtocolParser.Parse(raw); });
                }
                catch (Exception e)
                {
                    MessageLogger<BleMitutoyoWinChannel>.LogWarning(nameof(TxCharacteristicOnValueChanged), this.DeviceName, $"Error occurred while parsing raw bytes. Exception message : {e.Message}");
                }
            }
        }

        /// <summary>
        /// Has two paths. With a usable Rx characteristic and a live device it writes a measurement
        /// request. Otherwise it emits the channel's timeout string as if it were data.
        /// </summary>
        protected override async Task GetMeasurementAsync()
        {
            var function = nameof(GetMeasurementAsync);
            try
            {
                IBuffer? buff = null;

                if (this.RxCharacteristic == null || !IsAlive)
                {
                    MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, "Device is not connected");

                    // The timeout text is the two-digit channel number followed by the global
                    // timeout string, e.g. channel 3 gives "03" plus that string.
                    string? parsedChannels =
                        this.Parser.ParseChannel(this,
                            $"{this.VirtualChannelNumber:D2}{GlobalStrings.ChannelTimeOutString}");

                    // The parser returns empty when it cannot express this channel number, and
                    // then nothing is sent.
                    if (String.IsNullOrEmpty(parsedChannels))
                    {
                        MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, $"Virtual channel no. {this.VirtualChannelNumber}. Instrument is down and the global timeout channel string will not be send because the protocol does not support channel numbers > 9");
                        return;
                    }

                    OnDataReceived(this, parsedChannels);
                    return;
                }

                MessageLogger<BleMitutoyoWinChannel>.LogVerbose(function, this.DeviceName, $"Sequence counter: {this._nmSequence}");
                // The request is two bytes: 0x10 followed by the incremented sequence. The counter
                // advances even when the write then fails.
                buff = CryptographicBuffer.CreateFromByteArray(new byte[] { 0x10, ++this._nmSequence });

                try
                {
                    var result = await this.RxCharacteristic.WriteValueAsync(buff).AsTask();
                    // A non-success status is turned into an exception so the inner catch logs it;
                    // the failure never leaves this method.
                    if (result != GattCommunicationStatus.Success)
                    {
                        throw new Exception("Can not request measurement! State " + result);
                    }
                }
                catch (Exception e)
                {
                    MessageLogger<BleMitutoyoWinChannel>.LogError(e, function, this.DeviceName, "Get measurement async failed. ");
                }
            }
            catch (Exception e)
            {
                MessageLogger<BleMitutoyoWinChannel>.LogError(e, function, this.DeviceName, "Exception Handling. ");
            }
        }

        public override void Dispose()
        {
            MessageLogger<BleMitutoyoWinChannel>.LogVerbose(nameof(Dispose), DeviceName, "START");
            // Detaching first stops the parser from forwarding measurements to this channel once
            // the base class has released its resources.
            this.mitutoyoProtocolParser.MitutoyoMainEvent -= MitutoyoProtocolParserOnMainEvent;

            base.Dispose();
        }
    }
}
