/*
 * Creates Mahr devices and hands them to the executor, either as a new empty device (Build) or
 * rebuilt from saved JSON (Recover). Both paths construct a MahrDevice from the same four injected
 * services and pass it to AddDevices. Any exception is logged and swallowed, so a failure simply
 * means no device is added. Recover reads the device name and guid, then turns each element of a
 * "Channels" array into a MahrChannel linked to the device and its ANT USB port. A bad frequency
 * or eco mode falls back to a default, a bad channel type is only logged, and any other bad field
 * aborts the whole recovery.
 */
using System;
using System.Text.Json;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    public class MahrDeviceFactory : IMahrDeviceFactory
    {
        private readonly IVirtualMuxExecutor virtualMuxExecutor;
        private readonly IAppSettings appSettings;
        private readonly IPortFactory portFactory;
        private readonly IDeviceStringParseFactory deviceStringParseFactory;
        private readonly IEventAggregator eventAggregator;
        public MahrDeviceFactory(
            IVirtualMuxExecutor virtualMuxExecutor,
            IAppSettings appSettings,
            IPortFactory portFactory,
            IDeviceStringParseFactory deviceStringParseFactory, 
            IEventAggregator eventAggregator)
        {
            this.virtualMuxExecutor = virtualMuxExecutor;
            this.appSettings = appSettings;
            this.portFactory = portFactory; 
            this.deviceStringParseFactory = deviceStringParseFactory; 
            this.eventAggregator = eventAggregator;
        }

        public void Build()
        {
            try
            {
                var item = new MahrDevice(deviceStringParseFactory, portFactory, appSettings, eventAggregator);
                virtualMuxExecutor.AddDevices(item);
            }
            catch (Exception ex)
            {
                // The failure is only logged; the caller gets no sign that the device was not
                // created.
                MessageLogger<MahrDeviceFactory>.LogError(ex, "Build Exception Handling");
            }
        }

        public void Recover(System.Text.Json.JsonElement root)
        {
            try
            {
                // The device is created before any parsing so that each channel can point back to
                // it as ParentDevice.
                var recoveredMahrDevice = new MahrDevice(deviceStringParseFactory, portFactory, appSettings, eventAggregator);

                if (root.TryGetProperty("DeviceName", out var deviceName))
                    recoveredMahrDevice.DeviceName = deviceName.GetString();

                if (root.TryGetProperty("Guid", out var deviceGuid))
                    recoveredMahrDevice.Guid = deviceGuid.GetGuid();

                if (root.TryGetProperty("Channels", out var mahrChannels) && mahrChannels.ValueKind == System.Text.Json.JsonValueKind.Array)
                {
                    foreach (System.Text.Json.JsonElement ch in mahrChannels.EnumerateArray())
                    {
                        // The `as` cast gives null when the port is not an AntUsbPort or is unset.
                        // In that case `?.` leaves both AntDevice and AntUsbPort null instead of
                        // throwing.
                        var ant = recoveredMahrDevice.CommunicationPort as AntUsbPort;
                       
                      // Every recovered channel starts active, whatever state it was saved in.
                      var parsedChannel = new MahrChannel()
                      {
                          IsActive = true,
                          AntDevice = ant?.AntDevice,
                          AntUsbPort = ant,
                          ParentDevice = recoveredMahrDevice
                      };

                        if (ch.TryGetProperty("VirtualChannelNumber", out var virtualChannelNumber))
                            parsedChannel.VirtualChannelNumber = virtualChannelNumber.GetInt16();

                        if (ch.TryGetProperty("DeviceName", out var definedDeviceName))
                            parsedChannel.DeviceName = definedDeviceName.GetString();

                        if (ch.TryGetProperty("SerialNumber", out var serialNumber))
                            parsedChannel.SerialNumber = serialNumber.GetString();

                        if (ch.TryGetProperty("PairingNumber", out var pairingNumber))
                            parsedChannel.PairingNumber = pairingNumber.GetUInt16();

                        if (ch.TryGetProperty("MeasureUnit", out var measureUnit))
                            parsedChannel.MeasureUnit = (Unit)measureUnit.GetInt16();

                           try
                            {
                                if (ch.TryGetProperty("ChannelFreq", out var channelFreq))
                                {
                                    // The number is narrowed to byte before the enum cast. A value
                                    // outside Int16 range, or a non-number, throws and lands in
                                    // the catch below.
                                    parsedChannel.ChannelFreq = (ChannelFreq)(byte)channelFreq.GetInt16();
                                }
                            }

                            catch (Exception ex)
                            {
                                // The fallback applies only when parsing fails. A missing
                                // "ChannelFreq" property leaves the channel's own default instead
                                // of Ch01.
                                MessageLogger<MahrDeviceFactory>.LogError(ex, "Channel Frequency Error. Set Frequency = CH01 ");
                                parsedChannel.ChannelFreq = ChannelFreq.Ch01;
                            }
                      
                        try
                        {
                            if (ch.TryGetProperty("EcoMode", out var ecoMode))
                            {
                                parsedChannel.EcoMode = (EcoMode)((ushort)ecoMode.GetInt16());
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageLogger<MahrDeviceFactory>.LogError(ex, "Eco Mode Error. Set Eco Mode = No");
                            parsedChannel.EcoMode = EcoMode.No;
                        }

                        // Unlike the neighbouring fields, this read has no local try. A bad value
                        // reaches the outer catch, so the whole device is dropped.
                        if (ch.TryGetProperty("DelayInMilliseconds", out var delayInMilliseconds))
                        {
                            parsedChannel.DelayInMilliseconds = delayInMilliseconds.GetInt16();
                        }

                        try
                        {
                            if (ch.TryGetProperty("ChannelType", out var channelType))
                            {
                                parsedChannel.ChannelType = (MahrDeviceType)((byte)channelType.GetInt16());
                            }
                        }

                        catch (Exception ex)
                        {
                            // No fallback is assigned here, so the channel keeps its default type
                            // and is still added.
                            MessageLogger<MahrDeviceFactory>.LogError(ex, "Mahr Device Type Error.");
                        }

                        // The number comes from the channel count before AddNewChannel runs, so
                        // numbers follow array order and any saved ChannelNumber is not read.
                        parsedChannel.ChannelNumber = recoveredMahrDevice.Channels.Count;
                        recoveredMahrDevice.AddNewChannel(parsedChannel);
                    }

                }

                // The device is added even when "Channels" is absent or not an array, in which
                // case it has no recovered channels.
                virtualMuxExecutor.AddDevices(recoveredMahrDevice);
            }
            catch (Exception ex)
            {
                MessageLogger<MahrDeviceFactory>.LogError(ex, "Recovery Method Main Exception Handling");
            }
        }
    }
}
