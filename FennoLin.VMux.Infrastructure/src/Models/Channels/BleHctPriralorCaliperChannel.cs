/*
 * Connects a Bluetooth LE caliper and turns what it sends into channel properties. The constructor
 * subscribes to the DcDg parser's main event, and ProtocolDcDgParserOnHctMainEvent routes each
 * event by its argument type to a handler that writes the matching properties on the WPF
 * dispatcher. A configuration event sets the unit and number format, and later measurement results
 * and live-data values are scaled and formatted with them. ConnectAsync runs its setup steps in a
 * fixed order, and Dispose removes the parser subscription.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;
using FennoLin.VMux.Protocols.HctDcDg.Enums;
using FennoLin.VMux.Protocols.HctDcDg.Events;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.HctDcDg;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using FennoLin.VMux.Core.Enums;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    /// <summary>
    /// Caliper variant of the base channel, with ToolType set to Caliper in the constructor.
    /// </summary>
    public class BleHctPriralorCaliperChannel : BleHctPriralorBaseChannel
    {
        public BleHctPriralorCaliperChannel(IDeviceStringParseFactory deviceStringParseFactory) : base(deviceStringParseFactory)
        {
            ToolType = ToolType.Caliper;
            // The parser's event keeps a reference to this channel until Dispose removes the
            // handler.
            ProtocolDcDgParser.HctMainEvent += ProtocolDcDgParserOnHctMainEvent;
        }
        private HctPriralorCaliperType _hctPriralorCaliperType;
        public HctPriralorCaliperType HctPriralorCaliperType
        {
            get => _hctPriralorCaliperType;
            set => _hctPriralorCaliperType = value;
        }
        
        private void ProtocolDcDgParserOnHctMainEvent(object sender, HctMainDcDgEventArgs e)
        {
	        // The handlers are async void, so each one returns at its first await, and this
	        // dispatch does not wait for the property updates to finish.
	        TypeSwitch.Do(e,
		        TypeSwitch.Case<DeviceStateEventArgs>(() => OnDeviceStateEventAsync(sender, e as DeviceStateEventArgs)),
		        TypeSwitch.Case<DeviceInformationEventArgs>(() => OnDeviceInformationEventAsync(sender, e as DeviceInformationEventArgs)),
		        TypeSwitch.Case<DeviceMeasurementResultEventArgs>(() =>OnDeviceMeasurementResultEventAsync(sender, e as DeviceMeasurementResultEventArgs)),
		        TypeSwitch.Case<DeviceVersionEventsArgs>(() => OnDeviceVersionEventsAsync(sender, e as DeviceVersionEventsArgs)),
		        TypeSwitch.Case<DeviceMeasurementCaseConfigurationEventArgs>(()=> OnMeasurementCaseConfigEventAsync(sender, e as DeviceMeasurementCaseConfigurationEventArgs)),
		        TypeSwitch.Case<DeviceMeasurementConfigurationEventArgs>(() => OnMeasurementConfigEventAsync(sender, e as DeviceMeasurementConfigurationEventArgs))
	        );
        }
        private async void OnDeviceInformationEventAsync(object sender, DeviceInformationEventArgs args)
        {
	        // Device information is written on the WPF application's dispatcher, not on the thread
	        // that raised the event.
	        await Application.Current.Dispatcher.InvokeAsync(() =>
	        {
		        DeviceClassId = args.DeviceClassId;
		        DeviceSubTypeId = args.DeviceSubTypeId;
		        ProtocolType = args.ProtocolType;
		        ProtocolVersion = args.ProtocolVersion;
	        });
        }

        private async void OnMeasurementConfigEventAsync(object sender, DeviceMeasurementConfigurationEventArgs args)
        {
	        // Millimetres get two decimals and any other unit gets four, so F2 formats 12.346 as
	        // "12.35" and F4 formats 0.48612 as "0.4861". ValueFormat is set at once on the
	        // calling thread, while MeasureUnit is set later on the dispatcher.
	        ValueFormat = args.MeasurementUnit == MeasurementUnit.mm ? ValueFormat.F2 : ValueFormat.F4;
	        await Application.Current.Dispatcher.InvokeAsync(() =>
	        {
		        MeasureUnit = args.MeasurementUnit == MeasurementUnit.mm ? Unit.Millimeter : Unit.Inch;
	        });
        }

        /// <summary>
        /// Handles the case-configuration event the same way as OnMeasurementConfigEventAsync,
        /// except that the arguments are logged first.
        /// </summary>
        private async void OnMeasurementCaseConfigEventAsync(object sender, DeviceMeasurementCaseConfigurationEventArgs args)
        {
			MessageLogger<BleHctPriralorCaliperChannel>.LogVerbose(nameof(OnMeasurementCaseConfigEventAsync), DeviceName, $"{args}");

			ValueFormat = args.MeasurementUnit == MeasurementUnit.mm ? ValueFormat.F2 : ValueFormat.F4;
			await Application.Current.Dispatcher.InvokeAsync(() =>
			{
				MeasureUnit = args.MeasurementUnit == MeasurementUnit.mm ? Unit.Millimeter : Unit.Inch;
			});
        }

        private async void OnDeviceVersionEventsAsync(object sender, DeviceVersionEventsArgs args)
        {
	        await Application.Current.Dispatcher.InvokeAsync(() =>
	        {
		        HardwareVersion = args.HardwareVersion;
		        SoftwareVersion = args.SoftwareVersion;
		        BleVersion = args.BleVersion;
	        });
        }
        /// <summary>
        /// Turns a parsed measurement into the channel's text result by scaling and formatting it,
        /// passing it through the channel parser, and then publishing it.
        /// </summary>
        private async void OnDeviceMeasurementResultEventAsync(object sender, DeviceMeasurementResultEventArgs args)
        {
	        MessageLogger<BleHctPriralorCaliperChannel>.LogVerbose(nameof(OnDeviceMeasurementResultEventAsync), DeviceName, $"{args}");

			// Scaling uses the current MeasureUnit and ValueFormat, so each result follows the
			// last configuration event that has been applied.
			var measurement = HctPriralorDcDgHelper.CalcMeasurement(args.Measurement, MeasureUnit, ValueFormat);
	        // The formatted number goes through Parser.ParseChannel. A null or empty result drops
	        // the reading, so neither Measurement nor OnDataReceived sees it.
	        var result	= Parser.ParseChannel(this, measurement.ToString(ValueFormat.ToString()));
	        if (string.IsNullOrEmpty(result)) return;
	        
			await Application.Current.Dispatcher.InvokeAsync(() =>
			{
				Measurement = result;
			});
	        
	        // Raised only after the awaited dispatcher call has set Measurement, so listeners find
	        // Measurement already holding this result.
	        OnDataReceived(this, result);
        }

        /// <summary>
        /// Only the battery level is taken from the device-state event.
        /// </summary>
        private async void OnDeviceStateEventAsync(object sender, DeviceStateEventArgs e)
        {
	        await Application.Current.Dispatcher.InvokeAsync(() =>
	        {
		        BatteryLevel = e.BatteryLevel;
	        });
        }

        /// <summary>
        /// Subscribes to Tx notifications and marks the channel Connected when the subscription
        /// succeeds.
        /// </summary>
        protected override async Task InitializeTxCharacteristicAsync()
        {
	        // With no Tx characteristic, only a warning is logged and ChannelState stays as it
	        // was.
	        if (TxCharacteristic is null)
	        {
		        MessageLogger<BleHctPriralorCaliperChannel>.LogWarning(nameof(InitializeTxCharacteristicAsync), DeviceName,
			        "Tx characteristic is not available. Tx is of type NULL ");
		        return;
	        }

	        MessageLogger<BleHctPriralorCaliperChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, "START ...");

	        try
	        {
		        var result = await SubscribeCharacteristicForNotification(TxCharacteristic, TxCharacteristicOnValueChanged);

		        if (result)
		        {
			        // ChannelState is written under LockObject so it never changes while other
			        // code holds that lock. The state becomes Connected only when the
			        // subscription reports success.
			        lock (LockObject)
				        ChannelState = BleDeviceState.Connected;
			        MessageLogger<BleHctPriralorCaliperChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, $" ... END");
		        }
		        else
		        {
			        // A failed subscription leaves ChannelState unchanged.
			        MessageLogger<BleHctPriralorCaliperChannel>.LogWarning(nameof(InitializeTxCharacteristicAsync), DeviceName,
				        $"Subscribing tx for notification FAILED ");
		        }
	        }
	        catch (Exception e)
	        {
		        MessageLogger<BleHctPriralorCaliperChannel>.LogError(e, nameof(InitializeTxCharacteristicAsync), DeviceName,
			        $"Something went wrong while subscribing tx for notification Details : {e.Message}");
		        // The exception is logged and then rethrown, so the caller still sees it.
		        throw;
	        }
        }

        /// <summary>
        /// Looks up the device by Bluetooth address, sets up the HCT channel and an optional
        /// battery service, and then calls the live-service, device-information and device-state
        /// steps.
        /// </summary>
        public override async Task ConnectAsync()
        {
	        MessageLogger<BleHctPriralorCaliperChannel>.LogVerbose(nameof(ConnectAsync), DeviceName, $"START ...");

	        BleDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(Address);
	        // If no device is found for Address, the failure is shown through Measurement and none
	        // of the setup below runs.
	        if (BleDevice == null)
	        {
		        await Application.Current.Dispatcher.InvokeAsync(() =>
		        {
			        Measurement = "Device isn't available";
		        });
	        }
	        else
	        {
		        // The channel is set up with the HCT main service and its Rx and Tx characteristic
		        // UUIDs before service discovery.
		        await InitializeChannelAsync(HctBleGlobals.HctMainServiceUuid, HctBleGlobals.HctRxCharacteristicUuid, HctBleGlobals.HctTxCharacteristicUuid);
		        GattDeviceServicesResult result = null;
		        try
		        {
			        result = await BleDevice.GetGattServicesAsync();

			        // HasBatteryService becomes true only when the standard Battery service UUID
			        // is among the discovered services. Nothing in this method sets it back to
			        // false.
			        if (result?.Services?.ToList()?.Find(x => x.Uuid == GattServiceUuids.Battery) != null)
						_ = await Application.Current.Dispatcher.InvokeAsync(() => HasBatteryService = true);
		        }
		        catch (Exception e)
		        {
			        // Discovery errors are logged but not rethrown, so the connection carries on.
			        MessageLogger<BleHctPriralorCaliperChannel>.LogError(e, nameof(ConnectAsync), DeviceName,
				        $"Something went wrong while getting services. {e.Message} ");
		        }

		        //registering for battery level notification
		        if (HasBatteryService)
		        {
			        var batteryServices = result.Services.ToList().Find(x => x.Uuid == GattServiceUuids.Battery);

			        // The battery-level characteristic lookup is waited on synchronously, which
			        // blocks the current thread until it completes.
			        var batteryCharacteristics =
				        batteryServices.GetCharacteristicsForUuidAsync(GattCharacteristicUuids.BatteryLevel)
					        .GetAwaiter()
					        .GetResult();
			        await RegisterForGattCharacteristicNotifyForBattery(batteryCharacteristics);

			        // This Tx subscription is made only when the battery service was found.
			        await SubscribeCharacteristicForNotification(TxCharacteristic, TxCharacteristicOnValueChanged);
			        MessageLogger<BleHctPriralorCaliperChannel>.LogVerbose(nameof(ConnectAsync), DeviceName,
				        $"Subscribing UART Tx characteristic for notification... OK");
		        }

		        // These three calls run in this order, after channel and battery setup.
		        await InitializeLiveService();

		        await GetDeviceInformation();

		        await GetDeviceState();
	        }

	        MessageLogger<BleHctPriralorCaliperChannel>.LogVerbose(nameof(ConnectAsync), DeviceName, $"... END");
        }

        protected override void TxCharacteristicOnValueChanged(GattCharacteristic sender,
	        GattValueChangedEventArgs args)
        {
	        // Empty notifications are ignored. Any other notification is read into bytes and
	        // handed to ParseInOrder, and its errors are logged so they do not leave this handler.
	        if (args.CharacteristicValue.Length == 0) return;
	        var s = args.CharacteristicValue.ReadBufferToBytes();

	        try
	        {
		        ParseInOrder(s);
	        }
	        catch (Exception ex)
	        {
		        MessageLogger<BleHctPriralorCaliperChannel>.LogError(ex, nameof(TxCharacteristicOnValueChanged), DeviceName,
			        "main exception handling");
	        }
        }

        /// <summary>
        /// Live data carries a raw integer in its first four bytes. It is scaled like a measurement
        /// result but written only to ActualValue, bypassing Parser and OnDataReceived.
        /// </summary>
        protected override async void OnLiveDataValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
	        if (args.CharacteristicValue.Length == 0) return;
	        var s = args.CharacteristicValue.ReadBufferToBytes();

	        try
	        {
		        // BitConverter reads the bytes in the machine's byte order. A buffer shorter than
		        // four bytes throws, and the catch below logs it.
		        var m = BitConverter.ToInt32(s, 0);
		        var measurement = HctPriralorDcDgHelper.CalcMeasurement(m, MeasureUnit, ValueFormat);
				
		        await Application.Current.Dispatcher.InvokeAsync(() =>
		        {
			        ActualValue = measurement.ToString(ValueFormat.ToString());
		        });
	        }
	        catch (Exception ex)
	        {
		        MessageLogger<BleHctPriralorCaliperChannel>.LogError(ex, nameof(OnLiveDataValueChanged), $"Main exception handling: ");
	        }
        }

        public override void Dispose()
        {
	        // Removes the handler added in the constructor before the base class disposes.
	        ProtocolDcDgParser.HctMainEvent -= ProtocolDcDgParserOnHctMainEvent;
	        base.Dispose();
        }
    }
}
