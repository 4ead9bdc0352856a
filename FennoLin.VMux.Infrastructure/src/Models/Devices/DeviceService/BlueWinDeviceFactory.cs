/*
 * Creates Bluetooth receiver devices and registers them with the virtual mux executor, either
 * empty or rebuilt from a saved JSON description. Build refuses to add a second receiver. Recover
 * reads the device name, Guid and a Channels array from a JsonElement. Each channel element is
 * routed by its numeric parser type to a creation helper, and the HCT BLE type is routed again by
 * tool type and then by sub-type or wrench mode, which sets the value format. Common fields are
 * applied afterwards, and a channel that fails is logged and left out while the others continue.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.HctDcDg;
using FennoLin.VMux.Protocols.HctDcDg.Enums;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    /// <summary>
    /// Every device and channel this factory creates gets the same injected services, so the fields
    /// below are shared by all products and are never replaced after construction.
    /// </summary>
    public class BlueWinDeviceFactory : IBlueWinDeviceFactory
    {
        /// <summary>
        /// Holds the device list that Build checks for an existing receiver and that both Build and
        /// Recover add to.
        /// </summary>
        private readonly IVirtualMuxExecutor _virtualMuxExecutor;
        private readonly IAppSettings _appSettings;
        private readonly IPortFactory _portFactory;
        /// <summary>
        /// Passed to the receiver and to every channel constructor in this class.
        /// </summary>
        private readonly IDeviceStringParseFactory _deviceStringParseFactory;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Only stores the dependencies as given. Nothing is created until Build or Recover is
        /// called.
        /// </summary>
        public BlueWinDeviceFactory(IVirtualMuxExecutor virtualMuxExecutor,
                                    IAppSettings appSettings, IPortFactory portFactory, IDeviceStringParseFactory deviceStringParseFactory, IEventAggregator eventAggregator)
        {
            _virtualMuxExecutor = virtualMuxExecutor;
            _appSettings = appSettings;
            _portFactory = portFactory;
            _deviceStringParseFactory = deviceStringParseFactory;
            _eventAggregator = eventAggregator;
        }
        #region public
        /// <summary>
        /// Adds a receiver with constructor defaults and no recovered name, Guid or channels. Any
        /// existing device of type BleWin makes this throw, so call it at most once per executor.
        /// </summary>
        public void Build()
        {
            // Only one Bluetooth receiver may exist per executor.
            if(_virtualMuxExecutor.Devices.Any(d => d.DeviceType == ParserTypes.BleWin))
                throw new BluetoothDeviceAlreadyInUseException();

            // The device is built from the same services Recover uses, so a built and a recovered
            // receiver differ only in the data Recover copies from JSON.
            var dev = new BleWinDevice(_portFactory, _deviceStringParseFactory, _appSettings, _eventAggregator);
            _virtualMuxExecutor.AddDevices(dev);
        }

        /// <summary>
        /// Expects an object with optional DeviceName, Guid and Channels. Each channel needs
        /// Parser.ParseName as a number, plus the optional fields read in GetBleWinChannels. Unlike
        /// Build, this path does not check for an existing receiver.
        /// </summary>
        public void Recover(JsonElement root)
        {
            BleWinDevice dev;
            
            // If the receiver cannot be constructed, the error is logged and nothing is added to
            // the executor, so a failed recovery leaves the device list unchanged.
            try
            {
                dev = new BleWinDevice(_portFactory, _deviceStringParseFactory, _appSettings, _eventAggregator);
            }
            catch (Exception e)
            {
                MessageLogger<BlueWinDeviceFactory>.LogError(e, nameof(Recover), "Main Exception Handler ");
                return;
            }
            
            // A missing name or Guid keeps the constructor's value. GetString and GetGuid are
            // outside any try block, so a Guid in the wrong format ends Recover with an exception.
            if (root.TryGetProperty("DeviceName", out JsonElement deviceName))
                dev.DeviceName = deviceName.GetString();
            if (root.TryGetProperty("Guid", out JsonElement guid))
                dev.Guid = guid.GetGuid();

            if (root.TryGetProperty("Channels", out JsonElement channels))
            {
                if (channels.ValueKind != JsonValueKind.Array)
                    return;
                
                // Elements are handled one at a time, and an element without Parser or
                // Parser.ParseName is skipped with no log entry.
                foreach (JsonElement b in channels.EnumerateArray())
                {
                    if (!b.TryGetProperty("Parser", out JsonElement parser)) 
                        continue;
                    if (!parser.TryGetProperty("ParseName", out JsonElement parseName)) 
                        continue;

                    try
                    {
                        // ParseName is stored as a number and cast without a range check. A value
                        // GetBleWinChannels has no case for, such as the receiver's own BleWin
                        // type, throws ArgumentOutOfRangeException, which the first catch below
                        // logs before the loop moves on.
                        var parserType = (ParserTypes)parseName.GetInt16();
                        IChannel ch = GetBleWinChannels(b, parserType, dev);
                        // Null comes from the HCT BLE path when ToolType or the sub-type is
                        // missing or not accepted. The channel is dropped silently here because
                        // any logging happened in the helper.
                        if (ch == null)
                            continue;
                        // Only channels that were fully built are enabled and added, so a failure
                        // in the lines above leaves the device's channel list untouched for this
                        // element.
                        ch.Enable();
                        dev.Channels.Add(ch);
                        
                        // Torque wrench channels carry a second angle channel. It is named after
                        // the wrench, for example "Wrench 1" gives "Wrench 1 Angle of rotation". This must run
                        // after GetBleWinChannels has set DeviceName, or the suffix would go onto
                        // the constructor default.
                        var wrenchChannel = ch as BleHctWrenchBaseChannel;
                        if (wrenchChannel != null)
                            wrenchChannel.AngleChannel.DeviceName = wrenchChannel.DeviceName + " " + Resources.AngleOfRotation;
                        
                    }
                    catch (ArgumentOutOfRangeException e)
                    {
                        // Both handlers log and continue, so a number that is not an integer, a
                        // type mismatch in any field, or an unknown wrench mode costs only this
                        // one channel.
                        MessageLogger<BlueWinDeviceFactory>.LogError(e, "Recover channels: argument out of range");
                    }
                    catch (Exception e)
                    {
                        MessageLogger<BlueWinDeviceFactory>.LogError(e, "Recover channels unhandled exception");
                    }
                }
            }
            
            // The receiver is registered even when no channel could be recovered.
            _virtualMuxExecutor.AddDevices(dev);
        }

        #endregion

        #region private

        /// <summary>
        /// Creates the channel class that matches the parser type, then applies the fields all
        /// channel kinds share. The specific helpers run first, so a shared field such as
        /// DeviceName is always written after the kind-specific setup and is available to Recover's
        /// angle-channel naming.
        /// </summary>
        private IChannel GetBleWinChannels(JsonElement channelObject, ParserTypes parserType, BleWinDevice device)
        {
            BleWinChannel channel;
            switch (parserType)
            {
                // Simple parser types need no extra JSON data. Each only creates its channel class
                // and links it to the receiver through ParentDevice.
                case ParserTypes.BleElias:
                    channel = new BleEliasWinChannel(_deviceStringParseFactory) {ParentDevice = device};
                    break;
                case ParserTypes.BleTesa:
                    channel = new BleTesaWinChannel(_deviceStringParseFactory) {ParentDevice = device};
                    break;
                case ParserTypes.Sylvac:
                    channel = new BleSylvacWinChannel(_deviceStringParseFactory) {ParentDevice = device};
                    break;
                case ParserTypes.Hct:
                    channel = new BleHctCaliperChannel(_deviceStringParseFactory) {ParentDevice = device};
                    break;
                case ParserTypes.HctBle:
                    // The only branch that can produce null, because the HCT helpers need extra
                    // properties to choose a channel class.
                    channel = GetHctPriralorBleWin(channelObject, device);
                    break;
                case ParserTypes.Mitutoyo:
                    channel = new BleMitutoyoWinChannel(_deviceStringParseFactory) {ParentDevice = device};
                    break;
                case ParserTypes.Testo:
                    channel = GetBleTestoSmartProbeWinChannel(channelObject, device);
                    break;
                
                default:
                    // Recover catches this exception, so an unsupported parser type skips one
                    // channel instead of stopping recovery.
                    throw new ArgumentOutOfRangeException("parserType", parserType, null);
            }
            // Returning here keeps the common properties below from being written to a channel
            // that does not exist.
            if (channel is null) return null;
            if (channelObject.TryGetProperty("Address", out JsonElement ad))
                channel.Address = ad.GetUInt64();
            // The name falls back from DeviceName to Description and then to the literal "N.N.",
            // so every channel leaves this method with a non-null name unless a property holds
            // JSON null.
            if (channelObject.TryGetProperty("DeviceName", out JsonElement dn))
                channel.DeviceName = dn.GetString();
            else if (channelObject.TryGetProperty("Description", out JsonElement desc))
                channel.DeviceName = desc.GetString();
            else
                channel.DeviceName = "N.N.";
            if (channelObject.TryGetProperty("IsActive", out JsonElement isActive))
                channel.IsActive = isActive.GetBoolean();
            if (channelObject.TryGetProperty("VirtualChannelNumber", out JsonElement virtualChannelNumber))
                channel.VirtualChannelNumber = virtualChannelNumber.GetInt16();
            // MeasureUnit and VirtualChannelNumber must fit a 16-bit integer. The unit number is
            // cast to Unit without checking that it is defined.
            if (channelObject.TryGetProperty("MeasureUnit", out JsonElement measureUnit))
                channel.MeasureUnit = (Unit) measureUnit.GetInt16();
            if (channelObject.TryGetProperty("SerialNumber", out JsonElement serialNumber))
                channel.SerialNumber = serialNumber.GetString();
            
            return channel;
        }
        
        /// <summary>
        /// Builds a Testo channel, which can expose a second climate reading. HasAdditionalChannel
        /// and AdditionalChannelEnum are optional and keep the constructor's values when absent.
        /// </summary>
        private BleWinChannel GetBleTestoSmartProbeWinChannel(JsonElement channelObject, BleWinDevice bleWinDevice)
        {
            var bleTestoSmartProbeChannel = new BleTestoSmartProbeChannel(_deviceStringParseFactory)
            {
                ParentDevice = bleWinDevice
            };
            if (channelObject.TryGetProperty("HasAdditionalChannel", out JsonElement hasAdditionalChannel))
                bleTestoSmartProbeChannel.HasAdditionalChannel = hasAdditionalChannel.GetBoolean();

            if (channelObject.TryGetProperty("AdditionalChannelEnum", out JsonElement additionalChannelEnum))
                bleTestoSmartProbeChannel.AdditionalChannelEnum = (ClimateElements) additionalChannelEnum.GetInt16();

            // Ties the second channel's active state to the flag, whether the flag came from JSON
            // or from the constructor default, so the two cannot disagree after recovery.
            bleTestoSmartProbeChannel.AdditionalChannel.IsActive = bleTestoSmartProbeChannel.HasAdditionalChannel;
                
            
            return bleTestoSmartProbeChannel;
        }
        
        /// <summary>
        /// The HCT/Priralor parser covers several tool kinds, and ToolType selects one. A missing
        /// ToolType, Unknown, or any number outside the listed cases returns null.
        /// </summary>
        private BleWinChannel GetHctPriralorBleWin(JsonElement channelObject, BleWinDevice device)
        {
            if (!channelObject.TryGetProperty("ToolType", out JsonElement toolTypeElement))
                return null;

            // Unlike the sub-type helpers below, a tool type with no case here is not logged. The
            // method just returns null, and Recover skips the channel.
            var toolType = (ToolType) toolTypeElement.GetInt16();
            
            BleWinChannel channel = null;
            switch (toolType)
            {
                case ToolType.GarantTw:
                    channel = GetGarantTorqueWrench(channelObject, device);
                    break;
                case ToolType.PriralorTw:
                    channel = GetPriralorTorqueWrench(channelObject, device);
                    break;
                case ToolType.Caliper:
                    channel = GetHctPriralorCaliper(channelObject, device);
                    break;
                case  ToolType.DialGauge:
                    channel = GetHctPriralorDialGauge(channelObject, device);
                    break;
                case ToolType.MicroMeter:
                    channel = GetHctPriralorMicrometer(channelObject, device);
                    break;
                
                case ToolType.Unknown:
                    break;
            }
            return channel;
        }

        /// <summary>
        /// Builds a micrometer channel only when HctPriralorMicroMeterType is present and names one
        /// of the four cases. DeviceSubTypeId is optional and is copied before the sub-type is
        /// checked.
        /// </summary>
        private BleWinChannel GetHctPriralorMicrometer(JsonElement channelObject, BleWinDevice bleWinDevice)
        {
            if (!channelObject.TryGetProperty("HctPriralorMicroMeterType", out JsonElement typeElement))
                return null;

            var microMeterType = (HctPriralorMicroMeterType) typeElement.GetInt16();
            
            var bleHctPriralorMicroMeterChannel =
                new BleHctPriralorMicroMeterChannel(_deviceStringParseFactory) {ParentDevice = bleWinDevice};
            
            if (channelObject.TryGetProperty("DeviceSubTypeId", out JsonElement dt))
                bleHctPriralorMicroMeterChannel.DeviceSubTypeId = (DeviceSubType) dt.GetInt16();
            try
            {
                // A stored number outside MM025 to MM100 reaches the default case. The throw is
                // caught in this method, logged, and turned into null, so Recover gets null
                // instead of an exception.
                switch (microMeterType)
                {
                    case HctPriralorMicroMeterType.MM025:
                        bleHctPriralorMicroMeterChannel.HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM025;
                        // Every micrometer sub-type uses ValueFormat.F3. The switch exists to
                        // reject values that are not defined.
                        bleHctPriralorMicroMeterChannel.ValueFormat = ValueFormat.F3;
                        break;

                    case HctPriralorMicroMeterType.MM050:
                        bleHctPriralorMicroMeterChannel.HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM050;
                        bleHctPriralorMicroMeterChannel.ValueFormat = ValueFormat.F3;
                        break;

                    case HctPriralorMicroMeterType.MM075:
                        bleHctPriralorMicroMeterChannel.HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM075;
                        bleHctPriralorMicroMeterChannel.ValueFormat = ValueFormat.F3;
                        break;

                    case HctPriralorMicroMeterType.MM100:
                        bleHctPriralorMicroMeterChannel.HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM100;
                        bleHctPriralorMicroMeterChannel.ValueFormat = ValueFormat.F3;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(microMeterType), microMeterType, null);
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                MessageLogger<BlueWinDeviceFactory>.LogError(e, nameof(GetHctPriralorMicrometer),
                    "Argument out of range exception handling: ");
                return null;
            }
            catch (Exception e)
            {
                MessageLogger<BlueWinDeviceFactory>.LogError(e, nameof(GetHctPriralorMicrometer),
                    "Main exception handling: ");
                return null;
            }
            return bleHctPriralorMicroMeterChannel;
        }
        
        /// <summary>
        /// Same pattern as the micrometer helper, with only DI125 and DI250 accepted. Any other
        /// stored number is logged here and yields null.
        /// </summary>
        private BleWinChannel GetHctPriralorDialGauge(JsonElement channelObject, BleWinDevice bleWinDevice)
        {
            if (!channelObject.TryGetProperty("HctPriralorDialGaugeType", out JsonElement typeElement))
                return null;

            var gaugeType = (HctPriralorDialGaugeType) typeElement.GetInt16();
            
            var bleHctPriralorDialGaugeChannel =
                new BleHctPriralorDialGaugeChannel(_deviceStringParseFactory) {ParentDevice = bleWinDevice};

            if (channelObject.TryGetProperty("DeviceSubTypeId", out JsonElement dt))
                bleHctPriralorDialGaugeChannel.DeviceSubTypeId = (DeviceSubType) dt.GetInt16();
            try
            {
                switch (gaugeType)
                {
                    case HctPriralorDialGaugeType.DI125:
                        bleHctPriralorDialGaugeChannel.HctPriralorDialGaugeType = HctPriralorDialGaugeType.DI125;
                        // Both dial gauge sub-types use ValueFormat.F3.
                        bleHctPriralorDialGaugeChannel.ValueFormat = ValueFormat.F3;
                        
                        break;

                    case HctPriralorDialGaugeType.DI250:
                        bleHctPriralorDialGaugeChannel.HctPriralorDialGaugeType = HctPriralorDialGaugeType.DI250;
                        bleHctPriralorDialGaugeChannel.ValueFormat = ValueFormat.F3;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(gaugeType), gaugeType, null);
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                MessageLogger<BlueWinDeviceFactory>.LogError(e, nameof(GetHctPriralorDialGauge),
                    "Argument out of range exception handling: ");
                return null;
            }
            catch (Exception e)
            {
                MessageLogger<BlueWinDeviceFactory>.LogError(e, nameof(GetHctPriralorDialGauge),
                    "Main exception handling: ");
                return null;
            }
            return bleHctPriralorDialGaugeChannel;
        }

        /// <summary>
        /// Same pattern again with DC150, DC200 and DC300. Calipers are the only HCT sub-type
        /// helper that uses two decimals instead of three.
        /// </summary>
        private BleWinChannel GetHctPriralorCaliper(JsonElement channelObject, BleWinDevice bleWinDevice)
        {
            if (!channelObject.TryGetProperty("HctPriralorCaliperType", out JsonElement typeElement))
                return null;

            var caliper = (HctPriralorCaliperType) typeElement.GetInt16();
            
            var bleHctPriralorCaliperChannel =
                new BleHctPriralorCaliperChannel(_deviceStringParseFactory) {ParentDevice = bleWinDevice};

            if (channelObject.TryGetProperty("DeviceSubTypeId", out JsonElement dt))
                bleHctPriralorCaliperChannel.DeviceSubTypeId = (DeviceSubType) dt.GetInt16();
            try
            {
                // For example, a stored number for DC200 sets the type to DC200 with format F2. A
                // number outside the three cases is logged and gives null.
                switch (caliper)
                {
                    case HctPriralorCaliperType.DC150:
                        bleHctPriralorCaliperChannel.HctPriralorCaliperType = HctPriralorCaliperType.DC150;
                        // All caliper sub-types use ValueFormat.F2.
                        bleHctPriralorCaliperChannel.ValueFormat = ValueFormat.F2;
                        
                        break;

                    case HctPriralorCaliperType.DC200:
                        bleHctPriralorCaliperChannel.HctPriralorCaliperType = HctPriralorCaliperType.DC200;
                        bleHctPriralorCaliperChannel.ValueFormat = ValueFormat.F2;
                        break;
                    
                    case HctPriralorCaliperType.DC300:
                        bleHctPriralorCaliperChannel.HctPriralorCaliperType = HctPriralorCaliperType.DC300;
                        bleHctPriralorCaliperChannel.ValueFormat = ValueFormat.F2;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(caliper), caliper, null);
                }
            }
            catch (ArgumentOutOfRangeException e)
            {
                MessageLogger<BlueWinDeviceFactory>.LogError(e, nameof(GetHctPriralorCaliper),
                    "Argument out of range exception handling: ");
                return null;
            }
            catch (Exception e)
            {
                MessageLogger<BlueWinDeviceFactory>.LogError(e, nameof(GetHctPriralorCaliper),
                    "Main exception handling: ");
                return null;
            }
            return bleHctPriralorCaliperChannel;
        }
        

        /// <summary>
        /// Priralor and Garant wrenches read the same HctTorqueWrenchType property. They differ only
        /// in the channel class created.
        /// </summary>
        private BleWinChannel GetPriralorTorqueWrench(JsonElement channelObject, BleWinDevice device)
        {
            if (!channelObject.TryGetProperty("HctTorqueWrenchType", out JsonElement torqueWrenchTypeElement))
                return null;
            
            // A missing HctTorqueWrenchType gives null like the other HCT helpers. An undefined
            // number, however, makes SetTorqueWrench throw out of this method instead of returning
            // null.
            var torqueWrenchTypeNumber = torqueWrenchTypeElement.GetInt16();

            // The throw from SetTorqueWrench is not caught here, so Recover's
            // ArgumentOutOfRangeException handler logs it and skips the channel.
            var bleHctWrenchChannel = new BleHctWrenchChannel(_deviceStringParseFactory) {ParentDevice = device};
            SetTorqueWrench((HctTorqueWrenchType) torqueWrenchTypeNumber, bleHctWrenchChannel, channelObject);
            return bleHctWrenchChannel;
        }
        private BleWinChannel GetGarantTorqueWrench(JsonElement channelObject, BleWinDevice bleWinDevice)
        {
            if (!channelObject.TryGetProperty("HctTorqueWrenchType", out JsonElement torqueWrenchTypeElement))
                return null;

            var torqueWrenchTypeNumber = torqueWrenchTypeElement.GetInt16();
            // Differs from the Priralor helper only in creating BleGarantWrenchChannel. Mode
            // handling and error flow are identical.
            var gTw = new BleGarantWrenchChannel(_deviceStringParseFactory) {ParentDevice = bleWinDevice};
            SetTorqueWrench((HctTorqueWrenchType) torqueWrenchTypeNumber, gTw, channelObject);
            return gTw;
        }

        /// <summary>
        /// Sets the value format according to the wrench mode. Unknown uses F0, TW012, TW030 and
        /// TW050 use F2, and TW100, TW200 and TW340 use F1. The mode type does not need
        /// to match the channel class, so a Garant channel accepts a Priralor mode.
        /// </summary>
        private static void SetTorqueWrench(HctTorqueWrenchType hctTorqueWrenchType, BleHctWrenchBaseChannel wrench, 
            JsonElement channelObject)
        {
            // Unknown is a valid mode here and gets F0, while ToolType.Unknown makes
            // GetHctPriralorBleWin return null.
            switch (hctTorqueWrenchType)
            {
                case HctTorqueWrenchType.Unknown:
                    wrench.ValueFormat = ValueFormat.F0;
                    wrench.HctTorqueWrenchType = HctTorqueWrenchType.Unknown;
                    break;

                case HctTorqueWrenchType.TW012:
                    wrench.ValueFormat = ValueFormat.F2;
                    wrench.HctTorqueWrenchType = HctTorqueWrenchType.TW012;
                    break;
                
                case HctTorqueWrenchType.TW030:
                    wrench.ValueFormat = ValueFormat.F2;
                    wrench.HctTorqueWrenchType = HctTorqueWrenchType.TW030;
                    break;
                
                case HctTorqueWrenchType.TW050:
                    wrench.ValueFormat = ValueFormat.F2;
                    wrench.HctTorqueWrenchType = HctTorqueWrenchType.TW050;
                    break;
                
                case HctTorqueWrenchType.TW100:
                    wrench.ValueFormat = ValueFormat.F1;
                    wrench.HctTorqueWrenchType = HctTorqueWrenchType.TW100;
                    break;

                case HctTorqueWrenchType.TW200:
                    wrench.ValueFormat = ValueFormat.F1;
                    wrench.HctTorqueWrenchType = HctTorqueWrenchType.TW200;
                    break;

                case HctTorqueWrenchType.TW340:
                    wrench.ValueFormat = ValueFormat.F1;
                    wrench.HctTorqueWrenchType = HctTorqueWrenchType.TW340;
                    break;
                default:
                    // Leaves ValueFormat and the mode at their constructor values, and the channel
                    // is dropped by Recover's handler.
                    throw new ArgumentOutOfRangeException(
                        "GetGarantTorqueWrenchByName : wrench type " + hctTorqueWrenchType + " unknown");
            }
            
            // IsManualSendData is read only after a valid mode. A mode outside the enum throws before
            // this line.
            if (channelObject.TryGetProperty("IsManualSendData", out JsonElement isManualSendData))
                wrench.IsManualSendData = isManualSendData.GetBoolean();
        }
        #endregion

    }
}
