/*
 * Turns a received BLE advertisement into a configured torque wrench or measuring-instrument
 * channel, or into null. GetChannelByAdvertisement opens the device by its address and reads its
 * GATT services, and GetToolType picks the tool family from the first service whose UUID it knows.
 * Garant wrenches go to GetGarantTorqueWrenchByName, and Priralor devices go to
 * GetPriralorToolByName, which parses the model from the dash-separated device name and hands it
 * to one builder per instrument kind. Each builder copies the address and serial into a new
 * channel, then sets the model and value format, or drops the channel for unknown models. Any
 * exception on the way is logged and gives null.
 */
using System;
using System.Threading.Tasks;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Garant;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;
using FennoLin.VMux.Protocols.HctDcDg.Enums;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    /// <summary>
    /// Keeps no state besides the injected parse factory, which every channel it builds receives
    /// through its constructor.
    /// </summary>
    public class BleHctChannelFactory
    {
        private readonly IDeviceStringParseFactory _deviceStringParseFactory;

        public BleHctChannelFactory(IDeviceStringParseFactory deviceStringParseFactory)
        {
            _deviceStringParseFactory = deviceStringParseFactory;
        }

        /// <summary>
        /// Returns null when the device reports no known service, is classed as a caliper, dial
        /// gauge or unknown type, has a name no builder accepts, or when any step throws, so
        /// callers must handle null.
        /// </summary>
        public async Task<BleWinChannel> GetChannelByAdvertisement(BluetoothLEAdvertisementReceivedEventArgs args)
        {
            BleWinChannel bleChannel = null;
            try
            {
                // The device object is disposed when this block ends; the channel built inside
                // keeps the device's Bluetooth address but not the device object.
                using (var bleDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(args.BluetoothAddress).AsTask())
                {
                    // Names are split on '-': the Priralor path reads the type from part 1 and the
                    // serial from part 2, the Garant path reads both from parts 0 and 1.
                    var deviceNameAttributes = bleDevice.DeviceInformation.Name.Split('-');
                    // A non-success status in this result is not raised as an error here;
                    // GetToolType maps it to Unknown, which leaves bleChannel null.
                    var gattDeviceServicesResult = await bleDevice.GetGattServicesAsync().AsTask();
                    var toolType = GetToolType(gattDeviceServicesResult);
                    switch (toolType)
                    {
                        case ToolType.GarantTw:
                            bleChannel = GetGarantTorqueWrenchByName(deviceNameAttributes, bleDevice);
                            break;
                        case ToolType.PriralorTw:
                            bleChannel = GetPriralorToolByName(deviceNameAttributes, bleDevice);
                            break;
                        // Any ToolType value not listed below throws, and the catch turns that
                        // into a logged error and a null result.
                        default:
                            throw new ArgumentOutOfRangeException();
                        // These types are recognised, but this factory builds no channel for them,
                        // so bleChannel stays null.
                        case ToolType.Unknown:
                        case ToolType.Caliper:
                        case ToolType.DialGauge:
                            deviceNameAttributes = null;
                            break;
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches every exception from the device calls and the builders, including the
                // ArgumentOutOfRangeException that the wrench builders throw for unmapped models,
                // so it is logged and null is returned.
                MessageLogger<BleHctChannelFactory>.LogError(exception, nameof(GetChannelByAdvertisement), "Exception Handling. ");
            }

            return bleChannel;
        }

        /// <summary>
        /// Returns the base BleWinChannel type because the four builders below produce different
        /// channel classes.
        /// </summary>
        private BleWinChannel GetPriralorToolByName(string[] deviceNameAttributes, BluetoothLEDevice bleDevice)
        {
            // Priralor names need at least three dash-separated parts because the serial number is
            // read from index 2.
            if (deviceNameAttributes == null || bleDevice == null || deviceNameAttributes.Length < 3)
                return null;

            HctTorqueWrenchType priralorWrenchType;
            // Part 1 is tried against the wrench, caliper, dial gauge and micrometer enums in that
            // order, and the first that parses picks the builder. Enum.TryParse is case-sensitive
            // here and also accepts numeric strings, so a part 1 of "7" parses as a wrench value
            // even if no member has it, and the wrench builder's default branch then throws.
            if (Enum.TryParse(deviceNameAttributes[1], out priralorWrenchType))
                return GetPriralorWrenchChannel(deviceNameAttributes, bleDevice, priralorWrenchType);

            HctPriralorCaliperType priralorCaliperType;
            if (Enum.TryParse(deviceNameAttributes[1], out priralorCaliperType))
                return GetPriralorCaliperChannel(deviceNameAttributes, bleDevice, priralorCaliperType);

            HctPriralorDialGaugeType priralorDialGaugeType;
            if (Enum.TryParse(deviceNameAttributes[1], out priralorDialGaugeType))
                return GetPriralorDialGaugeChannel(deviceNameAttributes, bleDevice, priralorDialGaugeType);

            HctPriralorMicroMeterType priralorMicroMeterType;
            if (Enum.TryParse(deviceNameAttributes[1], out priralorMicroMeterType))
                return GetPriralorMicroMeterChannel(deviceNameAttributes, bleDevice, priralorMicroMeterType);
             // No enum matched part 1, for example with a name such as "A-XYZ-123", so no channel
             // is built.
             return null;
        }

        private BleWinChannel GetPriralorMicroMeterChannel(string[] deviceNameAttributes, BluetoothLEDevice bleDevice,
            HctPriralorMicroMeterType microMeter)
        {
            // Measuring instruments are not given IsManualSendData, unlike both wrench builders.
            var bleMicroMeterChannel = new BleHctPriralorMicroMeterChannel(_deviceStringParseFactory)
            {
                Address = bleDevice.BluetoothAddress,
                DeviceName = microMeter.ToString(),
                SerialNumber = deviceNameAttributes[2],
                IsActive = true
            };

            // Every known micrometer size uses ValueFormat.F3; only the size is stored on the
            // channel.
            switch (microMeter)
            {
                case HctPriralorMicroMeterType.MM025:
                    bleMicroMeterChannel.HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM025;
                    bleMicroMeterChannel.ValueFormat = ValueFormat.F3;
                    break;
                case HctPriralorMicroMeterType.MM050:
                    bleMicroMeterChannel.HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM050;
                    bleMicroMeterChannel.ValueFormat = ValueFormat.F3;
                    break;
                case HctPriralorMicroMeterType.MM075:
                    bleMicroMeterChannel.HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM075;
                    bleMicroMeterChannel.ValueFormat = ValueFormat.F3;
                    break;
                case HctPriralorMicroMeterType.MM100:
                    bleMicroMeterChannel.HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM100;
                    bleMicroMeterChannel.ValueFormat = ValueFormat.F3;
                    break;
                // Unknown and unlisted values drop the channel that was already built and log at
                // verbose level instead of throwing, unlike the wrench builders.
                case HctPriralorMicroMeterType.Unknown:
                    bleMicroMeterChannel = null;
                    MessageLogger<BleHctChannelFactory>.LogVerbose(nameof(GetPriralorMicroMeterChannel), 
                        microMeter.ToString(), "The micro meter type is unknown");
                    break;
                default:
                    bleMicroMeterChannel = null;
                    MessageLogger<BleHctChannelFactory>.LogVerbose(nameof(GetPriralorMicroMeterChannel), 
                        microMeter.ToString(), "Enum microMeter is out of range!");
                    break;
            }

            return bleMicroMeterChannel;
        }

        private BleWinChannel GetPriralorDialGaugeChannel(string[] deviceNameAttributes, BluetoothLEDevice bleDevice,
            HctPriralorDialGaugeType dialGauge)
        {
            // The serial comes from part 2, which GetPriralorToolByName has already checked
            // exists.
            var bleDialGaugeChannel = new BleHctPriralorDialGaugeChannel(_deviceStringParseFactory)
            {
                Address = bleDevice.BluetoothAddress,
                DeviceName = dialGauge.ToString(),
                SerialNumber = deviceNameAttributes[2],
                IsActive = true
            };

            // Both dial gauge ranges use ValueFormat.F3.
            switch (dialGauge)
            {
                case HctPriralorDialGaugeType.DI125:
                    bleDialGaugeChannel.HctPriralorDialGaugeType = HctPriralorDialGaugeType.DI125;
                    bleDialGaugeChannel.ValueFormat = ValueFormat.F3;
                    break;
                case HctPriralorDialGaugeType.DI250:
                    bleDialGaugeChannel.HctPriralorDialGaugeType = HctPriralorDialGaugeType.DI250;
                    bleDialGaugeChannel.ValueFormat = ValueFormat.F3;
                    break;
                // Handled the same way as in the micrometer builder: the channel is set to null
                // and the value is logged, and nothing throws.
                case HctPriralorDialGaugeType.Unknown:
                    bleDialGaugeChannel = null;
                    MessageLogger<BleHctChannelFactory>.LogVerbose(nameof(GetPriralorDialGaugeChannel), 
                        dialGauge.ToString(), "The dial gauge type is unknown");
                    break;
                default:
                    MessageLogger<BleHctChannelFactory>.LogVerbose(nameof(GetPriralorDialGaugeChannel), 
                        dialGauge.ToString(), "Enum dialGauge is out of range!");
                    bleDialGaugeChannel = null;
                    break;
            }

            return bleDialGaugeChannel;
        }

        private BleWinChannel GetPriralorCaliperChannel(string[] deviceNameAttributes, BluetoothLEDevice bleDevice, HctPriralorCaliperType dialGauge)
        {
            // The parameter holds a caliper model, and DeviceName becomes its enum name, for
            // example "DC150".
            var caliperChannel = new BleHctPriralorCaliperChannel(_deviceStringParseFactory)
            {
                Address = bleDevice.BluetoothAddress,
                DeviceName = dialGauge.ToString(),
                SerialNumber = deviceNameAttributes[2],
                IsActive = true
            };

            // All caliper lengths use ValueFormat.F2, unlike the F3 micrometers and dial
            // gauges.
            switch (dialGauge)
            {
                case HctPriralorCaliperType.DC300:
                    caliperChannel.HctPriralorCaliperType = HctPriralorCaliperType.DC300;
                    caliperChannel.ValueFormat = ValueFormat.F2;
                    break;
                case HctPriralorCaliperType.DC150:
                    caliperChannel.HctPriralorCaliperType = HctPriralorCaliperType.DC150;
                    caliperChannel.ValueFormat = ValueFormat.F2;
                    break;
                case HctPriralorCaliperType.DC200:
                    caliperChannel.HctPriralorCaliperType = HctPriralorCaliperType.DC200;
                    caliperChannel.ValueFormat = ValueFormat.F2;
                    break;
                // This member is spelled UnKnown. Since parsing is case-sensitive, a name part
                // "Unknown" has already matched the wrench enum first and never reaches this
                // method.
                case HctPriralorCaliperType.UnKnown:
                    caliperChannel = null;
                    MessageLogger<BleHctChannelFactory>.LogVerbose(nameof(GetPriralorDialGaugeChannel), 
                        dialGauge.ToString(), "The caliper type is unknown");
                    break;
                default:
                    caliperChannel = null;
                    MessageLogger<BleHctChannelFactory>.LogVerbose(nameof(GetPriralorDialGaugeChannel), 
                        dialGauge.ToString(), "Enum caliper is out og range!");
                    break;
            }

            return caliperChannel;
        }

        private BleWinChannel GetPriralorWrenchChannel(
            string[] deviceNameAttributes,
            BluetoothLEDevice bleDevice,
            HctTorqueWrenchType hctTorqueWrenchType)
        {
            // Wrench channels, Priralor and Garant alike, are the only channels here created with
            // IsManualSendData set.
            var blePriralorWrenchChannel = new BleHctWrenchChannel(_deviceStringParseFactory)
            {
                Address = bleDevice.BluetoothAddress,
                DeviceName = hctTorqueWrenchType.ToString(),
                SerialNumber = deviceNameAttributes[2],
                IsActive = true,
                IsManualSendData = true
            };

            // The value format depends on the wrench model: TW012 to TW050 use F2, TW100 to
            // TW340 F1.
            switch (hctTorqueWrenchType)
            {
                // Unknown parses successfully but gives no channel.
                case HctTorqueWrenchType.Unknown:
                    blePriralorWrenchChannel = null;
                    break;
                case HctTorqueWrenchType.TW012:
                    blePriralorWrenchChannel.ValueFormat = ValueFormat.F2;
                    blePriralorWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW012;
                    break;
                case HctTorqueWrenchType.TW030:
                    blePriralorWrenchChannel.ValueFormat = ValueFormat.F2;
                    blePriralorWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW030;
                    break;
                case HctTorqueWrenchType.TW050:
                    blePriralorWrenchChannel.ValueFormat = ValueFormat.F2;
                    blePriralorWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW050;
                    break;
                case HctTorqueWrenchType.TW100:
                    blePriralorWrenchChannel.ValueFormat = ValueFormat.F1;
                    blePriralorWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW100;
                    break;
                case HctTorqueWrenchType.TW200:
                    blePriralorWrenchChannel.ValueFormat = ValueFormat.F1;
                    blePriralorWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW200;
                    break;
                case HctTorqueWrenchType.TW340:
                    blePriralorWrenchChannel.ValueFormat = ValueFormat.F1;
                    blePriralorWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW340;
                    break;
                // An undefined value, such as one parsed from a numeric name part, throws; the
                // exception passes out of GetPriralorToolByName to the catch in
                // GetChannelByAdvertisement.
                default:
                    throw new ArgumentOutOfRangeException($"GetPriralorToolByName : wrench type {hctTorqueWrenchType} unknown");
            }

            return blePriralorWrenchChannel;
        }
        
        /// <summary>
        /// Returns the concrete Garant channel type, which the caller stores as a BleWinChannel.
        /// </summary>
        private BleGarantWrenchChannel GetGarantTorqueWrenchByName(string[] deviceNameAttributes, BluetoothLEDevice device)
        {
            // Garant names carry the model in part 0 after a one character prefix, for example
            // "XTW050-123" would give "TW050" to parse against the Priralor wrench enum. An empty part 0
            // makes Substring throw, which the caller logs.
            if (!Enum.TryParse(deviceNameAttributes[0].Substring(1,deviceNameAttributes[0].Length-1), out HctTorqueWrenchType torqueWrenchType))
            {
                // A part 0 whose remainder after the prefix matches no wrench enum name, such as
                // "XABC", gives no channel and writes no log entry.
                return null;
            }
            // This is logged after every successful parse, so a parsed Unknown model is logged
            // here before it is dropped below.
            MessageLogger<BleHctChannelFactory>.LogVerbose(nameof(GetGarantTorqueWrenchByName), $"Torque wrench type : {torqueWrenchType.ToString()}");
            // Unlike Priralor tools, the device name keeps the raw first part including its prefix,
            // and the serial comes from part 1; a name with no dash makes that index throw.
            var bleGarantWrenchChannel = new BleGarantWrenchChannel(_deviceStringParseFactory)
            {
                Address = device.BluetoothAddress,
                DeviceName = deviceNameAttributes[0],
                SerialNumber = deviceNameAttributes[1],
                IsActive = true,
                IsManualSendData = true
            };

            // Garant wrenches reuse the Priralor wrench enum, so the same model-to-format mapping
            // applies: TW012 to TW050 as F2, TW100 to TW340 as F1.
            switch (torqueWrenchType)
            {
                // A parsed Unknown, as from a part 0 of "XUnknown", drops the channel, and only
                // the verbose line above records it.
                case HctTorqueWrenchType.Unknown:
                    bleGarantWrenchChannel = null;
                    break;
                case HctTorqueWrenchType.TW012:
                    bleGarantWrenchChannel.ValueFormat = ValueFormat.F2;
                    bleGarantWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW012;
                    break;
                case HctTorqueWrenchType.TW030:
                    bleGarantWrenchChannel.ValueFormat = ValueFormat.F2;
                    bleGarantWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW030;
                    break;
                case HctTorqueWrenchType.TW050:
                    bleGarantWrenchChannel.ValueFormat = ValueFormat.F2;
                    bleGarantWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW050;
                    break;
                case HctTorqueWrenchType.TW100:
                    bleGarantWrenchChannel.ValueFormat = ValueFormat.F1;
                    bleGarantWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW100;
                    break;
                case HctTorqueWrenchType.TW200:
                    bleGarantWrenchChannel.ValueFormat = ValueFormat.F1;
                    bleGarantWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW200;
                    break;
                case HctTorqueWrenchType.TW340:
                    bleGarantWrenchChannel.ValueFormat = ValueFormat.F1;
                    bleGarantWrenchChannel.HctTorqueWrenchType = HctTorqueWrenchType.TW340;
                    break;
                // A numeric remainder that is not a defined member, as from a part 0 of "X"
                // followed by digits, throws, and GetChannelByAdvertisement logs it.
                default:
                    throw new ArgumentOutOfRangeException($"GetGarantTorqueWrenchByName : wrench type {torqueWrenchType} unknown");
            }

            return bleGarantWrenchChannel;
        }

        /// <summary>
        /// Services are checked in the order the device reports them, and within each service the
        /// Hct UUID is tested before the Garant and Sylvac ones; the first service that matches any
        /// of the three decides the result.
        /// </summary>
        private static ToolType GetToolType(GattDeviceServicesResult gattDeviceServicesResult)
        {
            // A failed GATT query classes the device as Unknown, which the caller turns into a
            // null channel.
            if (gattDeviceServicesResult.Status != GattCommunicationStatus.Success)
                return ToolType.Unknown;
            foreach (GattDeviceService service in gattDeviceServicesResult.Services)
            {
                if (service.Uuid.Equals(HctBleGlobals.HctMainServiceUuid))
                    return ToolType.PriralorTw;
                if (service.Uuid.Equals(GarantGlobals.GarantMainServiceUuid))
                    return ToolType.GarantTw;
                // A Sylvac live-data service marks a caliper, for which GetChannelByAdvertisement
                // builds no channel.
                if (service.Uuid.Equals(Protocols.Globals.SylvacBleGlobals.LiveDataService))
                    return ToolType.Caliper;
            }

            // An empty service list, or one with no known UUID, also gives Unknown.
            return ToolType.Unknown;
        }
    }
}
