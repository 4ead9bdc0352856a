/*
 * Creates the one USB device and rebuilds one from saved JSON, registering each with the virtual
 * mux executor. Build refuses a second USB device by throwing OneDeviceInstanceOnlyException to
 * its caller; any other error is only logged. Recover reads the device name and guid, then builds
 * one active UsbProbeChannel for each entry of a Channels array. For each channel it sets the port
 * settings, registers a communication port through the port factory and adds the channel to the
 * device. The device is handed to the executor last.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Text.Json;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;

public class UsbDeviceFactory : IUsbDeviceFactory
{
    private readonly IVirtualMuxExecutor _virtualMuxExecutor;
    private readonly IAppSettings _appSettings;
    private readonly IPortFactory _portFactory;
    private readonly IDeviceStringParseFactory _deviceStringParseFactory;
    private readonly IEventAggregator _eventAggregator;

    public UsbDeviceFactory(IVirtualMuxExecutor virtualMuxExecutor, IAppSettings appSettings,
        IPortFactory portFactory, IDeviceStringParseFactory deviceStringParseFactory, IEventAggregator eventAggregator)
    {
        _virtualMuxExecutor = virtualMuxExecutor;
        _appSettings = appSettings;
        _portFactory = portFactory;
        _deviceStringParseFactory = deviceStringParseFactory;
        _eventAggregator = eventAggregator;
    }

    public void Build()
    {
        try
        {
            //find device by given value
            if (_virtualMuxExecutor.Devices.Any(d => d.DeviceType == ParserTypes.UsbDevice))
                throw new OneDeviceInstanceOnlyException(Resources.OneDeviceInstanceOnly);

            var device = new UsbDevice(_appSettings, _eventAggregator);
            _virtualMuxExecutor.AddDevices(device);
        }
        catch (OneDeviceInstanceOnlyException)
        {
            // This limit is rethrown so the caller can report it. Any other failure is logged and
            // no device is added.
            throw;
        }
        catch (Exception ex)
        {
            MessageLogger<UsbDeviceFactory>.LogError(ex, "Build Exception Handling");
        }
    }

    /// <summary>
    /// Recovers usb device
    /// </summary>
    public void Recover(JsonElement root)
    {
        // Anything thrown outside the per-port try ends the whole recovery and is logged, and the
        // device is never registered. Examples are GetString on a number or GetGuid on a non-guid
        // string.
        try
        {
            // A property missing from the JSON keeps the value the UsbDevice constructor gave it.
            // A missing or non-array Channels yields a device with no channels.
            var device = new UsbDevice(_appSettings, _eventAggregator);
            //main

            //deviceName
            if (root.TryGetProperty(nameof(IConnect.DeviceName), out var deviceName))
                device.DeviceName = deviceName.GetString();

            //guid
            if (root.TryGetProperty(nameof(IDevice.Guid), out var guid))
                device.Guid = guid.GetGuid();

            //device channel
            if (root.TryGetProperty("Channels", out var channelArray)
                && channelArray.ValueKind == JsonValueKind.Array)
                foreach (var channelElement in channelArray.EnumerateArray())
                {
                    // Every recovered channel starts active and points back to the device being
                    // rebuilt.
                    var channel = new UsbProbeChannel(_portFactory, _deviceStringParseFactory)
                    {
                        IsActive = true,
                        ParentDevice = device
                    };

                    //VirtualChannelNumber
                    if (channelElement.TryGetProperty(nameof(IChannel.VirtualChannelNumber), out var chNumber))
                        channel.VirtualChannelNumber = chNumber.GetInt16();

                    //the channel name
                    if (channelElement.TryGetProperty(nameof(IChannel.DeviceName), out var chName))
                        channel.DeviceName = chName.GetString();

                    //serial number
                    if (channelElement.TryGetProperty(nameof(IChannel.SerialNumber), out var chSerialNumber))
                        channel.SerialNumber = chSerialNumber.GetString();

                    //IChannel.MeasureUnit -parse rcvd telegram
                    if (channelElement.TryGetProperty(nameof(IChannel.MeasureUnit), out var chMeasureUnit))
                        channel.MeasureUnit = (FennoLin.VMux.Core.Enums.Unit) chMeasureUnit.GetInt16();

                    //port config
                    channel.PortConfig = JsonObjectRecoverHelper.GetPortConfig(channelElement, nameof(IChannel.PortConfig));
                    //when port config is empty initialize the port config parameters
                    //otherwise no com port can be opened
                    channel.PortConfig ??= new VirtualPortConfig
                    {
                        PortName = string.Empty,
                        DataBits = 8,
                        DataBaud = 9600,
                        NewLineCharString = GlobalStrings.Cr,
                        NewLineCharStringOut = GlobalStrings.CrLf,
                        Parity = Parity.None,
                        ReadTimeOut = -1,
                        WriteTimeOut = 500
                    };


                    //com port information - legacy update comport config from structure and not from port config
                    if (channelElement.TryGetProperty("CommunicationPort", out var commPort) 
                        && string.IsNullOrEmpty(channel.PortConfig.PortName))
                    {
                        // The legacy CommunicationPort object is read only while the port name is
                        // still empty. That is the case when PortConfig was absent and got the
                        // defaults above, or was saved without a name. Each key found replaces one
                        // field. For example, {"PortName":"COM3","DataBaud":19200} gives COM3 at
                        // 19200 baud, keeping 8 data bits and a 500 write timeout. TryGetProperty
                        // matches keys case-sensitively, so "WriteTimeout" and "ReadTimeOut" must
                        // be spelled exactly as they are written here.
                        if (commPort.TryGetProperty("PortName", out var commPortName))
                            channel.PortConfig.PortName = commPortName.GetString();
                        if (commPort.TryGetProperty("DataBaud", out var commPortDataBaud))
                            channel.PortConfig.DataBaud = commPortDataBaud.GetInt32();
                        // DataBits and both timeouts are read as Int16. A value outside
                        // -32768..32767 throws outside the port try and stops the entire recovery.
                        if (commPort.TryGetProperty("DataBits", out var commPortDataBits))
                            channel.PortConfig.DataBits = commPortDataBits.GetInt16();
                        if (commPort.TryGetProperty("WriteTimeout", out var commPortWriteTimeout))
                            channel.PortConfig.WriteTimeOut = commPortWriteTimeout.GetInt16();
                        if (commPort.TryGetProperty("ReadTimeOut", out var commPortSerialReadTimeOut))
                            channel.PortConfig.ReadTimeOut = commPortSerialReadTimeOut.GetInt16();
                        if (commPort.TryGetProperty("NewLineCharOut", out var commPortNewLineCharOut))
                            channel.PortConfig.NewLineCharStringOut = commPortNewLineCharOut.GetString();
                        if (commPort.TryGetProperty("NewLineChar", out var commPortNewLineChar))
                            channel.PortConfig.NewLineCharString = commPortNewLineChar.GetString();
                    }

                    //open port
                    try
                    {
                        // Port registration has its own try. Whatever fails, the catches clear
                        // CommunicationPort and the channel is still added, just without a port.
                        var port = _portFactory.RegisterCommunicationPortByDevice(channel);
                        channel.CommunicationPort = port;

                        // Parity is copied only when the registered port is a ComPort that has an
                        // underlying Port object.
                        if (channel.CommunicationPort is ComPort comPort &&
                            comPort.Port != null)
                            //set parity
                            comPort.Parity = channel.PortConfig.Parity;
                    }
                    catch (PortIsAlreadyInUseException ex)
                    {
                        // The channel name falls back to an empty string in the log when
                        // DeviceName was not restored.
                        MessageLogger<UsbDeviceFactory>.LogError(ex, "Recovery", channel.DeviceName ?? "",
                            $"Port {channel.PortConfig.PortName} is already in use");
                        channel.CommunicationPort = null;
                    }
                    catch (NullReferenceException ex)
                    {
                        // A NullReferenceException during registration is logged as the named port
                        // not existing.
                        MessageLogger<UsbDeviceFactory>.LogError(ex, "Recovery", channel.DeviceName ?? "",
                            $"Port {channel.PortConfig.PortName} does not exist ");
                        channel.CommunicationPort = null;
                    }
                    catch (Exception ex)
                    {
                        MessageLogger<UsbDeviceFactory>.LogError(ex, "Recovery", channel.DeviceName ?? "",
                            $"Port Main Exception Handling");
                        channel.CommunicationPort = null;
                    }

                    //parse received telegram string
                    channel.TelegramString = channelElement.TryGetProperty(nameof(ChannelBase.TelegramString), out var telegramString)
                        ? telegramString.GetString() : "?";

                    //add channel to device
                    device.AddNewChannel(channel);
                }

            // The device reaches the executor only after all channels are built. An earlier
            // failure leaves no device registered, although ports already registered for earlier
            // channels stay registered.
            _virtualMuxExecutor.AddDevices(device);
        }
        catch (Exception ex)
        {
            // Errors are logged, not rethrown, so RecoverDevices carries on with the next file
            // without seeing this failure.
            MessageLogger<UsbDeviceFactory>.LogError(ex, "Recover Exception Handling");
        }
    }
}
