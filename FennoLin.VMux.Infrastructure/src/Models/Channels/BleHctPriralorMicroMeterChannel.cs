/*
 * Connects to a Bluetooth LE micrometer, subscribes to its Tx characteristic and turns device
 * messages into channel properties such as unit, version, battery level and measurement.
 * ConnectAsync must run first: it reads the GATT services uncached, assigns characteristics, and
 * then InitializeTxCharacteristicAsync subscribes to Tx and marks the channel Connected. Tx
 * notifications go to ParseInOrder. Events from ProtocolDcDgParser are routed by type to handlers
 * that update state through the application dispatcher. Unit events set ValueFormat and
 * MeasureUnit, which later measurement results and live-data packets both read to compute and
 * format their values.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.HctDcDg;
using FennoLin.VMux.Protocols.HctDcDg.Enums;
using FennoLin.VMux.Protocols.HctDcDg.Events;
using System;
using System.Threading.Tasks;
using System.Windows;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class BleHctPriralorMicroMeterChannel : BleHctPriralorBaseChannel
    {
        private HctPriralorMicroMeterType _hctPriralorMicroMeterType;

        public HctPriralorMicroMeterType HctPriralorMicroMeterType {
            get { return _hctPriralorMicroMeterType; }
            set { _hctPriralorMicroMeterType = value; }
        }

        /// <summary>
        /// Subscribing here means parser events reach this channel from construction onward, before
        /// ConnectAsync has run.
        /// </summary>
        public BleHctPriralorMicroMeterChannel(IDeviceStringParseFactory deviceStringParseFactory) : base(deviceStringParseFactory)
        {
            ToolType = ToolType.MicroMeter;

            ProtocolDcDgParser.HctMainEvent += OnMainEventReceived;
        }

        /// <summary>
        /// Events are routed by their runtime type; any other subtype is ignored. The handlers are
        /// async void, so this method returns before their dispatcher work finishes.
        /// </summary>
        private void OnMainEventReceived(object sender, HctMainDcDgEventArgs e)
        {
            switch (e)
            {
                case DeviceStateEventArgs e1: OnDeviceStateEventAsync(sender, e1); break;
                case DeviceInformationEventArgs e2: OnDeviceInformationEventAsync(sender, e2); break;
                case DeviceMeasurementResultEventArgs e3: OnMeasurementResultEvent(sender, e3); break;
                case DeviceVersionEventsArgs e4: OnVersionInfoEvent(sender, e4); break;
                case DeviceMeasurementCaseConfigurationEventArgs e5: OnMeasurementCaseConfigEventAsync(sender, e5); break;
                case DeviceMeasurementConfigurationEventArgs e6: OnMeasurementConfigEventAsync(sender, e6); break;

                default: break;
            }
        }

        /// <summary>
        /// Device metadata is written inside the dispatcher call, which requires
        /// Application.Current to be non-null.
        /// </summary>
        private async void OnDeviceInformationEventAsync(object sender, DeviceInformationEventArgs args)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                DeviceClassId = args.DeviceClassId;
                DeviceSubTypeId = args.DeviceSubTypeId;
                ProtocolType = args.ProtocolType;
                ProtocolVersion = args.ProtocolVersion;
            });
        }

        /// <summary>
        /// Inch selects F4 (for example 0.1234) and mm selects F3 (for example 3.175). ValueFormat
        /// is set at once on the calling thread, while MeasureUnit changes only when the dispatcher
        /// runs the lambda. Any other unit leaves both values unchanged.
        /// </summary>
        private async void OnMeasurementCaseConfigEventAsync(object sender, DeviceMeasurementCaseConfigurationEventArgs args)
        {
            MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("OnMeasurementCaseConfigEventAsync", DeviceName, $"{args}");

            switch (args.MeasurementUnit)
            {
                case MeasurementUnit.inch:

                    ValueFormat = ValueFormat.F4;

                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MeasureUnit = Unit.Inch;
                    });

                    break;

                case MeasurementUnit.mm:

                    ValueFormat = ValueFormat.F3;
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MeasureUnit = Unit.Millimeter;
                    });

                    break;

                default: break;
            }
        }

        /// <summary>
        /// Uses the same unit mapping as the case-configuration handler, so whichever of the two
        /// events arrives last decides the format and unit.
        /// </summary>
        private async void OnMeasurementConfigEventAsync(object sender, DeviceMeasurementConfigurationEventArgs args)
        {
            MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("OnMeasurementConfigEventAsync", DeviceName, $"{args}");

            switch (args.MeasurementUnit)
            {
                case MeasurementUnit.inch:

                    ValueFormat = ValueFormat.F4;

                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MeasureUnit = Unit.Inch;
                    });

                    break;

                case MeasurementUnit.mm:

                    ValueFormat = ValueFormat.F3;
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MeasureUnit = Unit.Millimeter;
                    });

                    break;

                default: break;
            }
        }

        private async void OnMeasurementResultEvent(object sender, DeviceMeasurementResultEventArgs args)
        {
            try
            {
                // The result depends on whatever MeasureUnit and ValueFormat the unit events last
                // set, so a reading that arrives before any unit event uses their current values.
                var measurement = HctPriralorDcDgHelper.CalcMeasurement(args.Measurement, MeasureUnit, ValueFormat);

                // ValueFormat.ToString() gives the enum name, F3 or F4, which is used as a numeric
                // format string. A value of 12.5 with F3 becomes "12.500" before the parser sees
                // it.
                var displayValue = Parser.ParseChannel(this, measurement.ToString(ValueFormat.ToString()));

                // A null or empty parser result drops the reading: neither Measurement nor
                // OnDataReceived is updated.
                if (string.IsNullOrEmpty(displayValue))
                {
                    return;
                }

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    Measurement = displayValue;
                });

                // Runs only after the dispatcher has set Measurement, so listeners see the
                // property already holding displayValue.
                OnDataReceived(this, displayValue);

            }
            catch (Exception e)
            {
                // Errors from calculation, parsing or dispatching are logged and swallowed here,
                // because an async void method has no caller to pass them to.
                MessageLogger<BleHctPriralorMicroMeterChannel>.LogError(e, "OnMeasurementResultEvent");
            }
        }

        private async void OnVersionInfoEvent(object sender, DeviceVersionEventsArgs args)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                HardwareVersion = args.HardwareVersion;
                SoftwareVersion = args.SoftwareVersion;
                BleVersion = args.BleVersion;
            });
        }

        private async void OnDeviceStateEventAsync(object sender, DeviceStateEventArgs e)
        {
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                BatteryLevel = e.BatteryLevel;
            });
        }

        /// <summary>
        /// If the service query does not return Success, only a log entry is written and
        /// ChannelState stays unchanged. Every exception, including one rethrown by
        /// InitializeTxCharacteristicAsync, is logged and not rethrown, so the returned task always
        /// completes normally.
        /// </summary>
        public override async Task ConnectAsync()
        {
            try
            {
                MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("Connecting Device", DeviceName, "............. STARTED");

                MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("Generating device from address", DeviceName, "START...");

                var device = await BluetoothLEDevice.FromBluetoothAddressAsync(Address);

                MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("Generating device from address", DeviceName, "END");

                // Uncached mode reads the services from the device itself rather than from the
                // system cache.
                var resultsServices = await device.GetGattServicesAsync(BluetoothCacheMode.Uncached);

                if (resultsServices.Status == GattCommunicationStatus.Success)
                {
                    MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("Service Status == Success", DeviceName, "Getting Services ... STARTED");

                    var services = resultsServices.Services;

                    MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("Getting Services", DeviceName, "... " + services.Count + "Services Found");

                    foreach (var service in services)
                    {
                        var name = service.Device.Name.ToLower();

                        // Names are compared after ToLower, so a difference only in letter case
                        // still matches.
                        if (name.Equals(device.Name.ToLower()))
                        {
                            await AssignCharacteristicsAsync(service);
                        }
                    }

                    // Runs once after every service has been checked, even if none matched. In
                    // that case TxCharacteristic may still be null, and the method returns with a
                    // warning.
                    await InitializeTxCharacteristicAsync();
                }
                else
                {
                    MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("Service Status", DeviceName, "... GATT ERROR" + resultsServices.Status);
                }

                MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("Connecting Device", DeviceName, "............. END");
            }
            catch (Exception e)
            {
                MessageLogger<BleHctPriralorMicroMeterChannel>.LogError(e, "ConnectAsync", DeviceName, "Main exception handling");
               
            }
        }

        /// <summary>
        /// Requires TxCharacteristic to have been set beforehand, which ConnectAsync does through
        /// AssignCharacteristicsAsync. With no characteristic it returns without changing state.
        /// </summary>
        protected override async Task InitializeTxCharacteristicAsync()
        {
            if (TxCharacteristic == null)
            {
                MessageLogger<BleHctPriralorMicroMeterChannel>.LogWarning("InitializeTxCharacteristicAsync", DeviceName, "Tx characteristic is not available. Tx is of type NULL ");
                return;
            }

            MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("InitializeTxCharacteristicAsync", DeviceName, "START ...");

            try
            {
                // register to value changed
                if (await SubscribeCharacteristicForNotification(TxCharacteristic, TxCharacteristicOnValueChanged))
                {
                    // ChannelState is changed under LockObject, and only after the subscription
                    // reports success.
                    lock (LockObject)
                    {
                        ChannelState = BleDeviceState.Connected;
                    }
                    MessageLogger<BleHctPriralorMicroMeterChannel>.LogVerbose("InitializeTxCharacteristicAsync", DeviceName, " ... END");
                }
                else
                {
                    MessageLogger<BleHctPriralorMicroMeterChannel>.LogWarning("InitializeTxCharacteristicAsync", DeviceName, "Subscribing tx for notification FAILED ");
                }
                
            }
            catch (Exception e)
            {
                MessageLogger<BleHctPriralorMicroMeterChannel>.LogError(e, "InitializeTxCharacteristicAsync", DeviceName, "Something went wrong while subscribing tx for notification Details : " + e.Message);
                // Rethrows after logging so the caller sees the failure. ConnectAsync catches and
                // logs it again.
                throw;
            }
        }

        protected override async void OnLiveDataValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // An empty notification carries no value and is ignored.
            if (args.CharacteristicValue.Length == 0)
            {
                return;
            }

            var buffer = args.CharacteristicValue.ReadBufferToBytes();

            try
            {
                // Reads the first four bytes as an Int32 in the machine's byte order. On a
                // little-endian machine, bytes 10 27 00 00 give 10000. A buffer shorter than four
                // bytes throws, and the catch below logs it.
                var result = BitConverter.ToInt32(buffer, 0);

                var value = HctPriralorDcDgHelper.CalcMeasurement(result, MeasureUnit, ValueFormat);

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Live values only update ActualValue. They skip the Parser and OnDataReceived
                    // path that full measurement results take.
                    ActualValue = value.ToString(ValueFormat.ToString());
                });

            }
            catch (Exception e)
            {
                MessageLogger<BleHctPriralorMicroMeterChannel>.LogError(e, "OnLiveDataValueChanged", "Main exception handling: ");
            }
        }

        protected override void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // Empty Tx notifications are skipped before the buffer is read.
            if (args.CharacteristicValue.Length == 0)
            {
                return;
            }

            var buffer = args.CharacteristicValue.ReadBufferToBytes();

            try
            {
                // Any exception from ParseInOrder is logged here and not passed back to the
                // Bluetooth event source.
                ParseInOrder(buffer);
            }
            catch (Exception e)
            {
                MessageLogger<BleHctPriralorMicroMeterChannel>.LogError(e, "TxCharacteristicOnValueChanged", DeviceName, "main exception handling");
            }
        }
    }
}
