/*
 * Runs a Bluetooth LE measurement channel on Windows on top of BleWinChannel. Connecting looks up
 * the main service and TX characteristic, then the acknowledge characteristic. Enabling subscribes
 * TX for indications and marks the channel Connected. Each indication is decoded as ASCII and
 * passed through the parser. A non-empty result is set as Measurement on the UI dispatcher, raised
 * through OnDataReceived, and acknowledged with one byte. GetMeasurementAsync asks for a reading
 * by writing to RX, or reports a timeout string through the parser when RX is missing or the
 * channel is not alive.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using Windows.Security.Cryptography;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Protocols.Globals;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class BleEliasWinChannel : BleWinChannel
    {
        public BleEliasWinChannel(IDeviceStringParseFactory deviceStringParseFactory)
        {
            // The parser chosen here is used both for incoming indications and for the timeout
            // string built in GetMeasurementAsync.
            Parser = deviceStringParseFactory.GetParserByParserType(ParserTypes.BleElias);

            // Toggles the channel: if it is active it calls Disable, otherwise Enable. The
            // can-execute delegate always returns true.
            EnableDisableCommand = new ActionCommand(
                _ =>
                {
                    if (IsActive)
                    {
                        Disable();
                        return;
                    }

                    Enable();
                },
                _ => true);
        }

        #region Private Fields

        /// <summary>
        /// Set by InitializeChannelAsync and left null when the lookup fails or returns no
        /// characteristic. The value-changed handler sends acknowledgements only when it is
        /// non-null.
        /// </summary>
        private GattCharacteristic _acknowledgeCharacteristic;

        #endregion

        /// <summary>
        /// Initializes the TX characteristic asynchronous.
        /// </summary>
        protected override async Task InitializeTxCharacteristicAsync()
        {
            // A missing TX characteristic is logged and the method returns without throwing, so
            // EnableAsync does not disconnect and ChannelState is left unchanged.
            if (TxCharacteristic == null)
            {
                MessageLogger<BleEliasWinChannel>.LogError(new NullReferenceException(nameof(TxCharacteristic)),
                    nameof(InitializeTxCharacteristicAsync), DeviceName, $"Tx characteristic is not available (null). ");

                return;
            }

            try
            {
                var subResult = await SubscribeCharacteristicForIndication(TxCharacteristic, TxCharacteristicOnValueChanged);
                if (subResult)
                {
                    // ChannelState is changed under LockObject and only after the indication
                    // subscription has succeeded.
                    lock (LockObject)
                    {
                        ChannelState = BleDeviceState.Connected;
                    }
                }
                else
                {
                    MessageLogger<BleEliasWinChannel>.LogError(
                        new Exception("Subscribe characteristic for notification"),
                        nameof(InitializeTxCharacteristicAsync), DeviceName,
                        $"Can not subscribe tx characteristic for indication. ");
                    // This exception is caught by the catch below, logged a second time and
                    // rethrown. EnableAsync then catches it and disconnects.
                    throw new InvalidOperationException("Can not subscribe tx characteristic for indication.");
                }
            }
            catch (Exception ie)
            {
                MessageLogger<BleEliasWinChannel>.LogError(ie,
                    nameof(InitializeTxCharacteristicAsync), DeviceName, $"InitializeTxCharacteristicAsync Exception Handling. ");
                throw;
            }
        }

        public override async Task ConnectAsync()
        {
            // Guid.Empty is passed as the RX UUID because no RX characteristic UUID is supplied
            // for this device type.
            await InitializeChannelAsync(EliasBleGlobals.EliasMainServiceUuid, Guid.Empty/*not available*/,
                EliasBleGlobals.EliasTxCharacteristicUuid);
        }

        /// <inheritdoc />
        protected override async Task InitializeChannelAsync(Guid serviceUuid, Guid rxUuid, Guid txUuid)
        {
            // MainService is read only after the base initialization has completed.
            await base.InitializeChannelAsync(serviceUuid, rxUuid, txUuid);

            try
            {
                // Initialize ACK
                if (MainService == null)
                {
                    MessageLogger<BleEliasWinChannel>.LogWarning(nameof(InitializeChannelAsync), DeviceName,
                        "Main service is of type NULL");

                    // A missing main service or acknowledge characteristic is logged only as a
                    // warning. The channel still connects, but incoming values are then not
                    // acknowledged.
                    return;
                }

                var acknowledgeCharacteristicResult = await GetCharacteristicByService(MainService, EliasBleGlobals.AcknowledgeCharacteristicUuid);
                if (acknowledgeCharacteristicResult.Status != GattCommunicationStatus.Success)
                {
                    MessageLogger<BleEliasWinChannel>.LogWarning(nameof(InitializeChannelAsync), DeviceName,
                        "Get acknowledge characteristic by main service result state " + acknowledgeCharacteristicResult.Status);
                    return;
                }

                // FirstOrDefault yields null when the result contains no characteristics, which
                // turns acknowledgements off.
                _acknowledgeCharacteristic = acknowledgeCharacteristicResult.Characteristics.FirstOrDefault();
            }
            catch (Exception ie)
            {
                MessageLogger<BleEliasWinChannel>.LogError(ie,
                    nameof(InitializeChannelAsync), DeviceName, $"Exception Handling. ");

                throw;
            }
        }

        /// <summary>
        /// TXes the characteristic on value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="GattValueChangedEventArgs"/> instance containing the event data.</param>
        protected override async void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // Empty indications are dropped before parsing, so they update nothing and are not
            // acknowledged.
            if (args.CharacteristicValue.Length == 0)
                return;

            var dataByteArray = args.CharacteristicValue.ReadBufferToBytes();
            // ASCII decoding replaces any byte above 0x7F with '?' before the parser sees it.
            var data = Encoding.ASCII.GetString(dataByteArray);
            MessageLogger<BleEliasWinChannel>.LogVerbose(nameof(TxCharacteristicOnValueChanged), DeviceName,
                $"TX on value changed. Data as string: {data} ");

            var parsedData = Parser.ParseChannel(this, data);
            // A null or empty parse result stops here: Measurement is not set, no event is raised
            // and no acknowledgement is sent.
            if (string.IsNullOrEmpty(parsedData))
                return;

            // Measurement is assigned through the WPF dispatcher. Awaiting it means subscribers of
            // OnDataReceived run after the property already holds the new value.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Measurement = parsedData;
            });

            OnDataReceived(this, parsedData);

            if (_acknowledgeCharacteristic != null)
            {
                // One acknowledgement byte, 0x01, is written after every value that parsed
                // successfully.
                var buffer = CryptographicBuffer.CreateFromByteArray(new byte[] { 0x01 });
                try
                {
                    // Write failures are logged and swallowed, because an exception leaving an
                    // async void handler cannot be caught by any awaiting caller.
                    var ackWriteResult = await _acknowledgeCharacteristic.WriteValueAsync(buffer).AsTask();
                    if (ackWriteResult != GattCommunicationStatus.Success)
                    {
                        MessageLogger<BleEliasWinChannel>.LogWarning(nameof(TxCharacteristicOnValueChanged), DeviceName,
                            "Write ack to device does not work. Result : " + ackWriteResult);
                    }
                }
                catch (Exception ie)
                {
                    MessageLogger<BleEliasWinChannel>.LogError(ie,
                        nameof(TxCharacteristicOnValueChanged), DeviceName, $"Write ack Exception Handling. ");
                }
            }
        }

        protected override async void EnableAsync()
        {
            // Only an active channel subscribes. The EnableDisableCommand toggle decides which of
            // Enable or Disable runs.
            if (!IsActive)
                return;

            try
            {
                // Both catch branches log the error and call DisconnectAsync, so a failed
                // subscription leaves the channel disconnected.
                await InitializeTxCharacteristicAsync();
            }
            catch (ArgumentOutOfRangeException argumExc)
            {
                MessageLogger<BleEliasWinChannel>.LogError(argumExc,
                    nameof(EnableAsync), DeviceName, $"SubscribeNotification Exception Handling. ");
                await DisconnectAsync();
            }
            catch (Exception ex)
            {
                MessageLogger<BleEliasWinChannel>.LogError(ex,
                    nameof(EnableAsync), DeviceName, $"Exception Handling. ");
                await DisconnectAsync();
            }
        }

        protected override async void DisableAsync()
        {
            try
            {
                // Unsubscribe errors are only logged, so disabling never throws to the caller.
                await UnsubscribeTxCharacteristic();
            }
            catch (Exception ie)
            {
                MessageLogger<BleEliasWinChannel>.LogError(ie,
                    nameof(DisableAsync), DeviceName, $"Exception Handling. ");
            }
        }

        /// <summary>
        /// Gets the measurement asynchronous.
        /// </summary>
        protected override async Task GetMeasurementAsync()
        {
            // Without RX, or when the channel is not alive, no request is sent. A timeout record
            // is produced instead so that listeners still receive a value for this channel.
            if (RxCharacteristic == null || !IsAlive)
            {
                MessageLogger<BleEliasWinChannel>.LogWarning(nameof(GetMeasurementAsync), DeviceName,
                    $"RX characteristic is NULL {RxCharacteristic != null} or IsAlive is false: {IsAlive}");
                // D2 pads the channel number to two digits. For example, channel 3 gives "03"
                // followed by the timeout string, and channel 12 gives "12".
                var channelTimeOutData = $"{VirtualChannelNumber:D2}{GlobalStrings.ChannelTimeOutString}";
                var parsedData = Parser.ParseChannel(this, channelTimeOutData);
                // The parser may return empty for this record. The log text ties this to channel
                // numbers above 9, and nothing is raised in that case.
                if (string.IsNullOrEmpty(parsedData))
                {
                    MessageLogger<BleEliasWinChannel>.LogVerbose(nameof(GetMeasurementAsync), DeviceName,
                        $"Virtual channel no. {VirtualChannelNumber}. Instrument is down and the global timeout channel string will not be send because the protocol does not support channel numbers > 9");
                    return;
                }
                OnDataReceived(this, parsedData);
                return;
            }

            // new byte[1] is a single zero byte. Writing it to RX requests a measurement, and the
            // reading then arrives through the TX indication handler.
            var buffer = CryptographicBuffer.CreateFromByteArray(new byte[1]);
            try
            {
                var result = await RxCharacteristic.WriteValueAsync(buffer).AsTask();
                if (result != GattCommunicationStatus.Success)
                {
                    // This exception is caught just below and only logged, so a failed request is
                    // never reported to the caller.
                    throw new Exception($"Can not request measurement! State {result}");
                }
            }
            catch (Exception ie)
            {
                MessageLogger<BleEliasWinChannel>.LogError(ie,
                    nameof(GetMeasurementAsync), DeviceName, $"Exception Handling. ");
            }
        }

        #region Private Methods

        /// <summary>
        /// Sets the measurement to the device unavailable text.
        /// </summary>
        private void ChannelGetDeviceName()
        {
            Measurement = "Device isn't available";
        }

        #endregion
    }
}
