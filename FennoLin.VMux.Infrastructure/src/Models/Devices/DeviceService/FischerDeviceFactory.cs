/*
 * Builds Fischer devices and hands each one to the shared executor through AddDevices. Build makes
 * a ready-made device with the default port settings and one channel, and never touches the port
 * factory. Recover rebuilds a device from saved JSON in a fixed order: device fields, then
 * channels, then port settings, then port registration. Port settings come from "PortConfig" and
 * fall back to DefaultPortConfig. The legacy "CommunicationPort" keys can then fill in a missing
 * port name before registration. Only registration is guarded, so a badly typed JSON value throws
 * out of Recover before the device is added.
 */
using System;
using System.Text.Json;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    /// <summary>
    /// Creates and recovers Fischer coating-thickness devices.
    /// </summary>
    public class FischerDeviceFactory : IFischerDeviceFactory
    {
        /// <summary>
        /// Receives every built or recovered device, and its VirtualChannels count numbers the
        /// channel made by Build.
        /// </summary>
        private readonly IVirtualMuxExecutor virtualMuxExecutor;
        private readonly IAppSettings appSettings;
        private readonly IDeviceStringParseFactory deviceStringParseFactory;
        /// <summary>
        /// Used only by Recover, to register the serial port of a device that names a
        /// "CommunicationPort".
        /// </summary>
        private readonly IPortFactory portFactory;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Only stores the dependencies, with no null checks, so a missing one fails only when
        /// Build or Recover uses it.
        /// </summary>
        public FischerDeviceFactory(
            IVirtualMuxExecutor virtualMuxExecutor,
            IAppSettings appSettings,
            IDeviceStringParseFactory deviceStringParseFactory,
            IPortFactory portFactory, 
            IEventAggregator eventAggregator) 
        {
            this.virtualMuxExecutor = virtualMuxExecutor;
            this.appSettings = appSettings;
            this.deviceStringParseFactory = deviceStringParseFactory; 
            this.portFactory = portFactory;
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// A new device gets one active channel, numbered after the virtual channels that already
        /// exist. With 4 existing channels it gets virtual channel 5.
        /// </summary>
        public void Build()
        {
            // Each device gets its own config from DefaultPortConfig, so changing one device's
            // port settings never affects another device.
            var device = new FischerDevice(deviceStringParseFactory, appSettings, eventAggregator)
            {
                DeviceName = "DeltaScope",
                PortConfig = DefaultPortConfig(),
                Channels = {
                    new FischerChannel() {
                        ChannelNumber = 1,
                        DeviceName =  "Schichtdicke",
                        VirtualChannelNumber = virtualMuxExecutor.VirtualChannels.Count + 1,
                        TelegramString = "STATE",
                        IsActive = true
                    }
                }
            };
            // The device is added with an empty port name and no registered port, so a port still
            // has to be set up later.
            virtualMuxExecutor.AddDevices(device);
        }

        /// <summary>
        /// Missing properties keep the defaults of FischerDevice and FischerChannel. A present
        /// property of the wrong JSON kind throws, for example a numeric "DeviceName" or a non-Guid
        /// string in "Guid".
        /// </summary>
        public void Recover(System.Text.Json.JsonElement root)
        {
            var vmuxDevice = new FischerDevice(deviceStringParseFactory, appSettings, eventAggregator);
            if (root.TryGetProperty("DeviceName", out var deviceName))
                vmuxDevice.DeviceName = deviceName.GetString();

            if (root.TryGetProperty("Guid", out var deviceGuid))
                vmuxDevice.Guid = deviceGuid.GetGuid();

            if (root.TryGetProperty("Parser", out var deviceParser))
            {
                if (deviceParser.TryGetProperty("ParseName", out var vmuxDeviceParseName))
                {
                    // The value is read and then discarded, so a non-numeric or out-of-range
                    // "ParseName" still throws here.
                    var _ = vmuxDeviceParseName.GetInt16();
                }
            }

            // FischerChannel
            if (root.TryGetProperty("Channels", out var vmuxChannels) && vmuxChannels.ValueKind == System.Text.Json.JsonValueKind.Array)
            {
                // TryGetProperty throws when an array element is not an object, so a stray number
                // or string in "Channels" aborts the whole recovery.
                foreach (JsonElement ch in vmuxChannels.EnumerateArray())
                {
                    // Unlike the Valvanex factory, IsActive comes from the JSON and no
                    // ParentDevice is set here.
                    var fischerChannel = new FischerChannel();

                    // Stored numbers are taken as they are, with no check for duplicates against
                    // this device or against the executor's other virtual channels.
                    if (ch.TryGetProperty("ChannelNumber", out var channelNumber))
                        fischerChannel.ChannelNumber = channelNumber.GetInt16();

                    if (ch.TryGetProperty("VirtualChannelNumber", out var virtualChannelNumber))
                        fischerChannel.VirtualChannelNumber = virtualChannelNumber.GetInt16();

                    if (ch.TryGetProperty("DeviceName", out var definedDeviceName))
                        fischerChannel.DeviceName = definedDeviceName.GetString();

                    if (ch.TryGetProperty("IsActive", out var isActive))
                        fischerChannel.IsActive = isActive.GetBoolean();

                    if (ch.TryGetProperty("SerialNumber", out var serialNumber))
                        fischerChannel.SerialNumber = serialNumber.GetString();

                    // The enum cast does not validate, so a number that is not a defined Unit is
                    // kept unchanged.
                    if (ch.TryGetProperty("MeasureUnit", out var measureUnit))
                        fischerChannel.MeasureUnit = (Unit)measureUnit.GetInt16();

                    // The stored telegram string is used; without one the channel number padded to
                    // two digits, so 1 gives "01".
                    fischerChannel.TelegramString = ch.TryGetProperty("TelegramString", out var telegramString) ? telegramString.GetString() : fischerChannel.ChannelNumber.ToString("D2");
                    // Channels are appended in array order, and an empty array leaves the device
                    // with no channels.
                    vmuxDevice.Channels.Add(fischerChannel);
                }
            }

            // This uses the local GetPortConfig, which reads DataBaud as Int32 and does not read
            // Parity, unlike JsonObjectRecoverHelper.
            vmuxDevice.PortConfig = GetPortConfig(root, "PortConfig") ?? DefaultPortConfig();

            // The port is registered only when a "CommunicationPort" object exists. Otherwise the
            // device is added without a port, even if "PortConfig" names one.
            if (root.TryGetProperty("CommunicationPort", out var vmuxPortConfig))
            {
                // These values write into the config just chosen, whether it came from
                // "PortConfig" or from the default. A stored port name therefore always wins over
                // the legacy object.
                if (string.IsNullOrEmpty(vmuxDevice.PortConfig.PortName))
                {
                    if (vmuxPortConfig.TryGetProperty("PortName", out var portName))
                        vmuxDevice.PortConfig.PortName = portName.GetString();

                    // Read as Int32, so a rate such as 115200 fits, while the other numeric fields
                    // go through GetInt16 and throw above 32767.
                    if (vmuxPortConfig.TryGetProperty("DataBaud", out var dataBaud))
                        vmuxDevice.PortConfig.DataBaud = dataBaud.GetInt32();

                    if (vmuxPortConfig.TryGetProperty("DataBits", out var dataBits))
                        vmuxDevice.PortConfig.DataBits = dataBits.GetInt16();

                    // The legacy keys are "WriteTimeout", "NewLineCharOut" and "NewLineChar".
                    // GetPortConfig reads "WriteTimeOut", "NewLineCharStringOut" and
                    // "NewLineCharString" instead, so the two spellings are not interchangeable.
                    if (vmuxPortConfig.TryGetProperty("WriteTimeout", out var writeTimeout))
                        vmuxDevice.PortConfig.WriteTimeOut = writeTimeout.GetInt16();

                    if (vmuxPortConfig.TryGetProperty("ReadTimeOut", out var readTimeOut))
                        vmuxDevice.PortConfig.ReadTimeOut = readTimeOut.GetInt16();

                    if (vmuxPortConfig.TryGetProperty("NewLineCharOut", out var newLineCharOut))
                        vmuxDevice.PortConfig.NewLineCharStringOut = newLineCharOut.GetString();

                    if (vmuxPortConfig.TryGetProperty("NewLineChar", out var newLineChar))
                        vmuxDevice.PortConfig.NewLineCharString = newLineChar.GetString();
                }

                try
                {
                    // Registration reads the device's final PortConfig, so it must come after all
                    // port settings above have been applied.
                    var communication = portFactory.RegisterCommunicationPortByDevice(vmuxDevice);
                    vmuxDevice.CommunicationPort = communication;
                }
                catch (PortIsAlreadyInUseException ex)
                {
                    // The specific catches must stay ahead of the general one. Each catch logs the
                    // error and leaves the device portless, and the device is still added.
                    MessageLogger<FischerDeviceFactory>.LogError(ex, "Recovery", vmuxDevice.DeviceName ?? "", $"Port {vmuxDevice.PortConfig.PortName} is already in use");
                    vmuxDevice.CommunicationPort = null;
                }
                catch (NullReferenceException ex)
                {
                    MessageLogger<FischerDeviceFactory>.LogError(ex, "Recovery", vmuxDevice.DeviceName ?? "", $"Port {vmuxDevice.PortConfig.PortName} does not exist ");
                    vmuxDevice.CommunicationPort = null;
                }
                catch (Exception ex)
                {
                    MessageLogger<FischerDeviceFactory>.LogError(ex, "Recovery", vmuxDevice.DeviceName ?? "", $"Port Main Exception Handling");
                    vmuxDevice.CommunicationPort = null;
                }
            }
            // Reached whenever parsing succeeded, even with zero channels or a failed
            // registration.
            virtualMuxExecutor.AddDevices(vmuxDevice);
        }

        /// <summary>
        /// The port settings of a new device and of a saved one without "PortConfig": no port name yet.
        /// </summary>
        static IPortConfig DefaultPortConfig() => new VirtualPortConfig()
        {
            PortName = string.Empty,
            DataBits = 8,
            DataBaud = 9600,
            NewLineCharString = Protocols.Globals.GlobalStrings.Cr,
            NewLineCharStringOut = Protocols.Globals.GlobalStrings.CrLf,
            ReadTimeOut = -1,
            WriteTimeOut = 500,
        };

        /// <summary>
        /// Returns null when the property is absent. Otherwise it returns a new config in which
        /// keys that are not present keep the VirtualPortConfig defaults.
        /// </summary>
        static IPortConfig GetPortConfig(JsonElement b, string propertyName)
        {
            IPortConfig config = null;
            if (b.TryGetProperty(propertyName, out var vmuxPortConfig))
            {
                // A fresh VirtualPortConfig is used here, not DefaultPortConfig. An empty
                // "PortConfig" object therefore gets whatever VirtualPortConfig starts with, not
                // 9600 baud or CR/CRLF from DefaultPortConfig.
                config = new VirtualPortConfig();
                if (vmuxPortConfig.TryGetProperty("PortName", out var portName))
                    config.PortName = portName.GetString();

                if (vmuxPortConfig.TryGetProperty("DataBaud", out var dataBaud))
                    config.DataBaud = dataBaud.GetInt32();

                if (vmuxPortConfig.TryGetProperty("DataBits", out var dataBits))
                    config.DataBits = dataBits.GetInt16();

                // GetInt16 limits timeouts to 32767 ms, and a larger stored value throws out of
                // Recover.
                if (vmuxPortConfig.TryGetProperty("ReadTimeOut", out var readTimeOut))
                    config.ReadTimeOut = readTimeOut.GetInt16();

                if (vmuxPortConfig.TryGetProperty("WriteTimeOut", out var writeTimeOut))
                    config.WriteTimeOut = writeTimeOut.GetInt16();

                if (vmuxPortConfig.TryGetProperty("NewLineCharString", out var newLineCharString))
                    config.NewLineCharString = newLineCharString.GetString();

                if (vmuxPortConfig.TryGetProperty("NewLineCharStringOut", out var newLineCharStringOut))
                    config.NewLineCharStringOut = newLineCharStringOut.GetString();
            }

            // Recover replaces a null result here with DefaultPortConfig.
            return config;
        }
    }
}
