using System;
using System.Text;
using System.Threading.Tasks;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Globals;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    /// <summary>
    ///     Implements the basic functionality that all tesa BLE devices have in common
    /// </summary>
    public class BleTesaWinChannel : BleWinChannel
    {
        #region ctor

        public BleTesaWinChannel(Core.Interfaces.IDeviceStringParseFactory deviceStringParseFactory)
        {
            Parser = deviceStringParseFactory.GetParserByParserType(Core.Enums.ParserTypes.BleTesa);

            EnableDisableCommand = new ActionCommand(p =>
                {
                    // Without this "if" in the case of Tesa BLE channels calling Enable again can add a new subscription to the characteristics
                    // Therefore "switching" the EnableDisableCommand changes state to only enable/disable when the state is such
                    if (IsActive)
                        Disable();
                    else
                        Enable();
                }, p => true
            );
        }

        #endregion



        #region Public Methods / Functions

        /// <summary>
        ///     Retrieves the device and creates the native Windows device
        ///     so that we can pair and communicate with it.
        /// </summary>
        public override async Task ConnectAsync()
        {
            BleDevice = await Windows.Devices.Bluetooth.BluetoothLEDevice.FromBluetoothAddressAsync(Address)
                .AsTask();

            // A device that can't be reached is only logged; its characteristics are left
            // uninitialised, which makes later polls report the timeout reading.
            if (BleDevice == null)
            {
                MessageLogger<BleTesaWinChannel>.LogWarning("ConnectAsync", DeviceName, "Could not connect to the device");
            }
            else
            {
                await InitializeChannelAsync(TesaBleGlobals.TesaMainServiceUuid, TesaBleGlobals.TesaRxCharacteristicUuid, TesaBleGlobals.TesaTxCharacteristicUuid);
            }
        }

        #endregion



        #region Protected Methods / Functions

        /// <summary>
        ///     Overridden because in the case of Tesa BLE channels the order of initialization is different compared to other BLE instruments
        ///     We need to initialize the Tx characteristic and retrieve measurements only when the channel becomes active
        /// </summary>
        protected override async void EnableAsync()
        {
            MessageLogger<BleTesaWinChannel>.LogVerbose("EnableAsync", DeviceName, "START ... ");

            // Subscription happens only while the channel is active, because the Tesa Tx
            // characteristic is set up on activation rather than on connect.
            if (IsActive)
                try
                {
                    await InitializeTxCharacteristicAsync();
                }
                catch (BleWinSubscribeNotificationException ex)
                {
                    MessageLogger<BleTesaWinChannel>.LogError(ex, "EnableAsync", DeviceName, "BleWinSubscribeNotification Exception Handling. ");
                    // Any subscription failure marks the channel Disconnected and not alive under the
                    // lock, so later polls report the timeout reading instead of writing to the
                    // gauge.
                    lock (LockObject)
                    {
                        ChannelState = Protocols.Globals.BleDeviceState.Disconnected;
                        IsAlive = false;
                    }
                }
                catch (Exception ex)
                {
                    MessageLogger<BleTesaWinChannel>.LogError(ex, "EnableAsync", DeviceName, "Exception Handling");
                    lock (LockObject)
                    {
                        ChannelState = Protocols.Globals.BleDeviceState.Disconnected;
                        IsAlive = false;
                    }
                }

            MessageLogger<BleTesaWinChannel>.LogVerbose("EnableAsync", DeviceName, "... END");
        }



        /// <summary>
        ///     Unsubscribes from the TxCharacteristic notifications
        /// </summary>
        protected override async void DisableAsync()
        {
            MessageLogger<BleTesaWinChannel>.LogVerbose("DisableAsync", DeviceName, "START ... ");

            try
            {
                await UnsubscribeTxCharacteristic();
            }
            catch (ObjectDisposedException) { }
            catch (Exception ex)
            {
                MessageLogger<BleTesaWinChannel>.LogError(ex, "DisableAsync", DeviceName, "Exception Handling. ");
            }

            MessageLogger<BleTesaWinChannel>.LogVerbose("DisableAsync", DeviceName, " ... END");
        }



        /// <summary>
        ///     Initialize Tx characteristics :
        ///     -check if it the characteristics support notifications
        ///     -subscribe notifications
        /// </summary>
        protected override async Task InitializeTxCharacteristicAsync()
        {
            MessageLogger<BleTesaWinChannel>.LogVerbose("InitializeTxCharacteristicAsync", DeviceName, "START ... ");

            // Subscribing requires the Tx characteristic to have been set during connect.
            if (TxCharacteristic == null) throw new NullReferenceException("TxCharacteristic is null");

            var txProperties = TxCharacteristic.CharacteristicProperties;
            // Readings are delivered only by notification, so a characteristic without Notify
            // cannot be used at all.
            if (!txProperties.HasFlag(GattCharacteristicProperties.Notify))
                throw new BleWinCharacteristicNotSupportingNotificationException($"Tesa Tx characteristic does not support notification! Property : {txProperties}");

            try
            {
                await SubscribeCharacteristicForNotification(TxCharacteristic, TxCharacteristicOnValueChanged);

                // The state becomes Connected only after the subscription succeeded.
                lock (LockObject)
                    ChannelState = Protocols.Globals.BleDeviceState.Connected;
            }
            catch (Exception ex)
            {
                MessageLogger<BleTesaWinChannel>.LogError(ex, "InitializeTxCharacteristicAsync", DeviceName, "Exception Handling. ");
                // Rethrown so EnableAsync can mark the channel Disconnected.
                throw;
            }

            MessageLogger<BleTesaWinChannel>.LogVerbose("InitializeTxCharacteristicAsync", DeviceName, "... END");
        }



        /// <summary>
        ///     Handles the TxCharacteristic notifications and reads the measurements from them
        /// </summary>
        protected override async void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // Empty notifications carry no reading and are ignored without logging.
            if (args.CharacteristicValue.Length > 0)
            {
                // Getting the Bluetooth information
                var dataArray = args.CharacteristicValue.ReadBufferToBytes();
                // Gauge replies are decoded as ASCII text before being handed to the parser.
                var dataString = Encoding.ASCII.GetString(dataArray);
                MessageLogger<BleTesaWinChannel>.LogVerbose("TxCharacteristicOnValueChanged", DeviceName, $"Tx Characteristic OnValueChanged. Data string {dataString}");

                // Getting the complete string which is in the right format to be transferred with TCP
                string measurement = Parser.ParseChannel(this, dataString);
                // A notification the parser cannot turn into a reading is logged and dropped, so
                // nothing is shown or forwarded for it.
                if (string.IsNullOrEmpty(measurement))
                {
                    MessageLogger<BleTesaWinChannel>.LogWarning("TxCharacteristicOnValueChanged", DeviceName, "Tx Characteristic OnValueChanged. Parsed result is empty");
                    return;
                }

                // Change the measurement of BleWinChannel so that a change is seen on the UI
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Measurement = measurement;
                });

                // Forwarding happens only after the UI value is set, so the screen and the
                // forwarded data show the same reading.
                OnDataReceived(this, measurement);
            }
        }



        /// <summary>
        ///     Requests a measurement from the device by writing the "?" command to the Rx characteristic
        ///     If the device is not available the channel timeout string is reported instead
        /// </summary>
        protected override async Task GetMeasurementAsync()
        {
            MessageLogger<BleTesaWinChannel>.LogVerbose("GetMeasurementAsync", DeviceName, "START ... ");

            // Both a missing Rx characteristic and a channel marked not alive end here, so a poll
            // never goes out to the gauge; instead a timeout reading is built from the two-digit
            // channel number, e.g. channel 7 gives "07" followed by the global timeout string.
            if (RxCharacteristic == null || !IsAlive)
            {
                MessageLogger<BleTesaWinChannel>.LogWarning("GetMeasurementAsync", DeviceName, $"Rx characteristics is {RxCharacteristic != null} or IsAlive is false: {IsAlive}");
                var timeoutMeasurement = Parser.ParseChannel(this, $"{VirtualChannelNumber:D2}" + GlobalStrings.ChannelTimeOutString);
                // An empty parse result means the protocol cannot carry this channel number (above
                // 9), so nothing is forwarded for this poll.
                if (string.IsNullOrEmpty(timeoutMeasurement))
                {
                    MessageLogger<BleTesaWinChannel>.LogVerbose("GetMeasurementAsync", DeviceName, $"Virtual channel no. {VirtualChannelNumber}. Instrument is down and the global timeout channel string will not be send because the protocol does not support channel numbers > 9");
                    return;
                }
                OnDataReceived(this, timeoutMeasurement);
                return;
            }

            // Request the measurement from the device with the "?" command
            IBuffer writeBuffer = CryptographicBuffer.ConvertStringToBinary("?", BinaryStringEncoding.Utf8);
            try
            {
                // Any status other than Success is turned into an exception so the same catch logs
                // it; the reading itself arrives later through the Tx notification, not from this
                // write.
                var writeValue = await RxCharacteristic.WriteValueAsync(writeBuffer).AsTask();
                if (writeValue != GattCommunicationStatus.Success)
                    throw new BleWinRequestMeasurementFailedException($"Can not request measurement! State {writeValue}");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so one failed request does not break the
                // polling loop; no timeout reading is sent in this case.
                MessageLogger<BleTesaWinChannel>.LogError(ex, "GetMeasurementAsync", DeviceName, "Exception Handling");
                return;
            }

            MessageLogger<BleTesaWinChannel>.LogVerbose("GetMeasurementAsync", DeviceName, " ... END");
        }



        /// <summary>
        ///     If a Gauge is disconnected from the PC, but it is still on then it cannot receive data
        ///     Therefore this function informs the UI that the device's connection has been lost and that it cannot be used
        /// </summary>
        private void CheckDeviceAvailability()
        {
            Measurement = "Device isn't available";
        }

        #endregion
    }



    /// <summary>
    ///     Custom BleWinChannel for Testo Smart devices that has overridden functions
    /// </summary>
    public class BleTestoSmartAdditionalChannel : BleWinChannel
    {
        #region Public Methods / Functions

        /// <summary>
        /// This passive channel never connects, subscribes or requests readings; all overrides
        /// complete immediately.
        /// </summary>
        public override async Task ConnectAsync()
        {
            await Task.CompletedTask;
        }

        #endregion



        #region Protected Methods / Functions

        protected override void DisableAsync() { }

        protected override void EnableAsync() { }

        protected override async Task GetMeasurementAsync()
        {
            await Task.CompletedTask;
        }

        protected override async Task InitializeTxCharacteristicAsync()
        {
            await Task.CompletedTask;
        }

        protected override void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args) { }

        #endregion
    }
}
