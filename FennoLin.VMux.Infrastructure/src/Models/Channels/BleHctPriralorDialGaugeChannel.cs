/*
 * Connects a Bluetooth LE dial gauge and turns its notifications into channel properties. The
 * constructor hooks the DcDg protocol parser, whose main event is routed by its argument type to
 * handlers. Those handlers copy device information, units, versions, battery level and parsed
 * measurements onto the WPF dispatcher thread. ConnectAsync connects by pair id, then connects the
 * device, assigns characteristics of the main service, sets up the battery service and finally
 * subscribes the Tx characteristic. Tx notifications go to ParseInOrder, while live-data
 * notifications are decoded here as a 32-bit integer. Both value paths scale and format with the
 * MeasureUnit and ValueFormat that the unit handlers last set.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;
using FennoLin.VMux.Protocols.HctDcDg;
using FennoLin.VMux.Protocols.HctDcDg.Enums;
using FennoLin.VMux.Protocols.HctDcDg.Events;
using System;
using System.Threading.Tasks;
using System.Windows;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class BleHctPriralorDialGaugeChannel : BleHctPriralorBaseChannel
    {
        #region Properties
        private HctPriralorDialGaugeType myHctPriralorDialGaugeType;

        public HctPriralorDialGaugeType HctPriralorDialGaugeType
        {
            get => myHctPriralorDialGaugeType;
            set => myHctPriralorDialGaugeType = value;
        }
        #endregion Properties

        #region Construction
        public BleHctPriralorDialGaugeChannel(IDeviceStringParseFactory deviceStringParseFactory) : base(deviceStringParseFactory)
        {
            ToolType = ToolType.DialGauge;

            // Subscribing in the constructor means parser events are handled from construction on,
            // even before ConnectAsync has run.
            ProtocolDcDgParser.HctMainEvent += ProtocolParserOnHctMainEvent;
        }
        #endregion Construction

        private void ProtocolParserOnHctMainEvent(object sender, HctMainDcDgEventArgs e)
        {
            // Each case pairs an event-args type with its handler. The handlers are async void, so
            // this dispatch returns without waiting for their dispatcher work to finish.
            TypeSwitch.Do(e as HctMainDcDgEventArgs,
                TypeSwitch.Case<DeviceStateEventArgs>(() => OnDeviceStateEventAsync(sender, e as DeviceStateEventArgs)),
                TypeSwitch.Case<DeviceInformationEventArgs>(() => OnDeviceInformationEventAsync(sender, e as DeviceInformationEventArgs)),
                TypeSwitch.Case<DeviceMeasurementResultEventArgs>(() => ProtocolDcDgParser_OnResultMeasurementEvent(sender, e as DeviceMeasurementResultEventArgs)),
                TypeSwitch.Case<DeviceVersionEventsArgs>(() => ProtocolDcDgParser_OnVersionEvent(sender, e as DeviceVersionEventsArgs)),
                TypeSwitch.Case<DeviceMeasurementCaseConfigurationEventArgs>(() => OnMeasurementCaseConfigEventAsync(sender, e as DeviceMeasurementCaseConfigurationEventArgs)),
                TypeSwitch.Case<DeviceMeasurementConfigurationEventArgs>(() => OnMeasurementConfigEventAsync(sender, e as DeviceMeasurementConfigurationEventArgs)));
        }

        #region EventHandler
        /// <summary>
        /// Event handler for DeviceInformation event. Device information is written to local properties.
        /// </summary>
        /// <param name="sender">Instance of ChannelDcDgParser</param>
        /// <param name="args">Device information</param>
        private async void OnDeviceInformationEventAsync(object sender, DeviceInformationEventArgs args)
        {
            MessageLogger<BleHctPriralorDialGaugeChannel>.LogVerbose(nameof(OnDeviceInformationEventAsync), DeviceName, $"{args}");

            // The four identifiers are written together in one operation on the UI thread, so
            // bound views see them change as a group.
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                DeviceClassId = args.DeviceClassId;
                DeviceSubTypeId = args.DeviceSubTypeId;
                ProtocolType = args.ProtocolType;
                ProtocolVersion = args.ProtocolVersion;
            });
        }

        private async void OnMeasurementCaseConfigEventAsync(object sender, DeviceMeasurementCaseConfigurationEventArgs args)
        {
            MessageLogger<BleHctPriralorDialGaugeChannel>.LogVerbose(nameof(OnMeasurementCaseConfigEventAsync), DeviceName, $"{args}");

            // Millimetres get three decimals (F3) and inches four (F4); any other unit leaves both
            // ValueFormat and MeasureUnit unchanged. ValueFormat is set on the calling thread
            // before the await, while MeasureUnit is set on the UI thread.
            switch (args.MeasurementUnit)
            {
                case MeasurementUnit.mm:
                    ValueFormat = ValueFormat.F3;
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MeasureUnit = Unit.Millimeter;
                    });
                    break;
                case MeasurementUnit.inch:
                    ValueFormat = ValueFormat.F4;
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MeasureUnit = Unit.Inch;
                    });
                    break;
                default:
                    break;
            }
        }

        private async void OnMeasurementConfigEventAsync(object sender, DeviceMeasurementConfigurationEventArgs args)
        {
            MessageLogger<BleHctPriralorDialGaugeChannel>.LogVerbose(nameof(OnMeasurementConfigEventAsync), DeviceName, $"{args}");

            // Takes the same unit and format decisions as the case-configuration handler, so
            // either event type can switch the gauge between millimetres and inches.
            switch (args.MeasurementUnit)
            {
                case MeasurementUnit.mm:
                    ValueFormat = ValueFormat.F3;
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MeasureUnit = Unit.Millimeter;
                    });
                    break;
                case MeasurementUnit.inch:
                    ValueFormat = ValueFormat.F4;
                    await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MeasureUnit = Unit.Inch;
                    });
                    break;
                default:
                    break;
            }
        }

        private async void ProtocolDcDgParser_OnVersionEvent(object arg1, DeviceVersionEventsArgs args)
        {
            // Hardware, software and BLE versions are copied in one UI-thread operation, without
            // the verbose log the other handlers write.
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                HardwareVersion = args.HardwareVersion;
                SoftwareVersion = args.SoftwareVersion;
                BleVersion = args.BleVersion;
            });
        }

        private async void ProtocolDcDgParser_OnResultMeasurementEvent(object sender, DeviceMeasurementResultEventArgs args)
        {
            // The raw reading is scaled by the current unit and format. The format's enum name is
            // then used as a .NET numeric format string. For example, with F3 a computed 1.5
            // becomes "1.500", and with F4 it becomes "1.5000".
            string value = HctPriralorDcDgHelper.CalcMeasurement(args.Measurement, MeasureUnit, ValueFormat).ToString(ValueFormat.ToString());
            // The base parser may transform the formatted value. A null or empty result drops this
            // reading: Measurement is not updated and OnDataReceived is not raised.
            string measurement = Parser.ParseChannel(this, value);

            if (string.IsNullOrEmpty(measurement))
                return;

            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Measurement = measurement;
            });

            // This runs only after the dispatcher has stored Measurement, so listeners see the
            // property and the event carrying the same string.
            OnDataReceived(this, measurement);
        }

        private async void OnDeviceStateEventAsync(object sender, DeviceStateEventArgs e)
        {
            MessageLogger<BleHctPriralorDialGaugeChannel>.LogVerbose(nameof(OnDeviceStateEventAsync), DeviceName, $"{e}");

            // Only the battery level is taken from the state event; it is written on the UI thread
            // for binding.
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                BatteryLevel = e.BatteryLevel;
            });
        }
        #endregion EventHandler

        #region Public method
        protected override async Task InitializeTxCharacteristicAsync()
        {
            // Without a Tx characteristic nothing is subscribed and ChannelState is left as it
            // was; ConnectAsync carries on without an error.
            if (TxCharacteristic == null)
            {
                MessageLogger<BleHctPriralorDialGaugeChannel>.LogWarning(nameof(InitializeTxCharacteristicAsync), DeviceName, "Tx characteristic is not available. Tx is of type NULL ");

                return;
            }

            MessageLogger<BleHctPriralorDialGaugeChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, "START ...");

            try
            {
                // register event for receiving data from device
                // subscribe on changed value for characteristic...
                if (await SubscribeCharacteristicForNotification(TxCharacteristic, TxCharacteristicOnValueChanged))
                {
                    // ChannelState becomes Connected only after the notification subscription
                    // succeeds, and under LockObject so other users of the lock see a consistent
                    // state.
                    lock (LockObject)
                    {
                        ChannelState = BleDeviceState.Connected;
                    }

                    MessageLogger<BleHctPriralorDialGaugeChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, " ... END");

                    return;
                }

                // A refused subscription only logs a warning; no exception is raised and the
                // channel is not disconnected here.
                MessageLogger<BleHctPriralorDialGaugeChannel>.LogWarning(nameof(InitializeTxCharacteristicAsync), DeviceName, "Subscribing tx for notification FAILED ");

            }
            catch (Exception ex)
            {
                MessageLogger<BleHctPriralorDialGaugeChannel>.LogError(ex, nameof(InitializeTxCharacteristicAsync), DeviceName, $"Something went wrong while subscribing tx for notification Details : {ex.Message}");
                // Rethrowing lets ConnectAsync's own catch log the error again and disconnect the
                // channel.
                throw;
            }
        }

        /// <summary>
        /// The steps are ordered because each depends on the one before: the pair-id connect, then
        /// the device connect, then service lookup, then characteristic assignment. Battery and Tx
        /// setup need the assigned characteristics.
        /// </summary>
        public override async Task ConnectAsync()
        {
            try
            {
                // Connect device via pair id
                if (await ConnectPairIdAsync() == false)
                {
                    // Disconnect runs before the warning is logged, so a partly opened connection
                    // is torn down on this early exit.
                    Disconnect();
                    MessageLogger<BleHctPriralorDialGaugeChannel>.LogWarning(nameof(ConnectAsync), DeviceName, "Connection failed because pair id was not successfull connected.");
                    return;
                }

                // Connect device

                if (await ConnectDeviceAsync() == false)
                {
                    Disconnect();
                    MessageLogger<BleHctPriralorDialGaugeChannel>.LogWarning(nameof(ConnectAsync), DeviceName, "Connection failed because device was not successfull connected.");
                    return;
                }

                // device successfully connected

                // Get services
                var services = GetServices(HctBleGlobals.HctMainServiceUuid);

                // A null service collection stops the connection. An empty collection does not: it
                // skips characteristic assignment and still runs battery and Tx setup.
                if (services == null)
                {
                    MessageLogger<BleHctPriralorDialGaugeChannel>.LogWarning(nameof(ConnectAsync), DeviceName, "Connection failed because services are null.");
                    Disconnect();
                    return;
                }

                // enum services
                foreach (var service in services)
                {
                    // fetch all characteristics for service
                    await AssignCharacteristicsAsync(service);
                }

                // initialize battery service
                await InitializeBatteryService();

                // initialize tx service
                await InitializeTxCharacteristicAsync();
            }
            catch (Exception ex)
            {
                // Any exception from the steps, including one rethrown by
                // InitializeTxCharacteristicAsync, is logged and ends in Disconnect instead of
                // reaching the caller.
                MessageLogger<BleHctPriralorDialGaugeChannel>.LogError(ex, nameof(ConnectAsync), DeviceName, $"Exception occured while connecting {ex.Message}");
                Disconnect();
            }
        }
        #endregion Public method

        #region Main protocol method
        /// <summary>
        /// Device send data to our cell
        /// </summary>
        /// <param name="sender">The characteristic</param>
        /// <param name="args">The data</param>
        protected override void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // Empty notifications carry nothing to parse and are ignored.
            if (args.CharacteristicValue.Length == 0)
            {
                return;
            }

            byte[] data = args.CharacteristicValue.ReadBufferToBytes();
            // A parse exception is logged and swallowed, so a bad packet does not propagate out of
            // the BLE notification callback and later notifications are still processed.
            try
            {
                // send to parser
                ParseInOrder(data);
            }
            catch (Exception ex)
            {
                MessageLogger<BleHctPriralorDialGaugeChannel>.LogError(ex, nameof(TxCharacteristicOnValueChanged), DeviceName, "main exception handling");
            }
        }

        protected override async void OnLiveDataValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (args.CharacteristicValue.Length == 0)
                return;

            var buffer = args.CharacteristicValue.ReadBufferToBytes();
            try
            {
                // The first four bytes are read in the machine's byte order, and any further bytes
                // are ignored. A buffer shorter than four bytes throws, and the catch below logs
                // it.
                int val = BitConverter.ToInt32(buffer, 0);
                double value = HctPriralorDcDgHelper.CalcMeasurement(val, MeasureUnit, ValueFormat);

                // The lambda sets ActualValue on the UI thread, formatted with the current
                // ValueFormat. The assignment's value is the same string, which becomes the
                // awaited result.
                string result = await System.Windows.Application.Current.Dispatcher.InvokeAsync<string>(
                    () => ActualValue = value.ToString(ValueFormat.ToString()));
            }
            catch (Exception ex)
            {
                // Errors here are logged and not rethrown, because an exception from an async void
                // method has no caller to catch it.
                MessageLogger<BleHctPriralorDialGaugeChannel>.LogError(ex, nameof(OnLiveDataValueChanged), "Main exception handling: ");
            }
        }

        #endregion
    }
}
