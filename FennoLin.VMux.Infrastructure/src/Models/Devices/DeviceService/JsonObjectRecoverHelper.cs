/*
 * Rebuilds a port configuration from a saved JSON object. It looks up the named property on the
 * root element, starts a new VirtualPortConfig and copies in only the fields that are present, so
 * absent fields keep whatever the new object starts with. When the named property is missing it
 * returns null, and callers can fall back to their own defaults.
 */
using System.IO.Ports;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;

namespace FennoLin.VMux.Infrastructure.Models.Devices.DeviceService
{
    public class JsonObjectRecoverHelper
    {
        public static IPortConfig GetPortConfig(System.Text.Json.JsonElement root, string portConfigPropertyName)
        {
            if (!root.TryGetProperty(portConfigPropertyName, out var port))
                return null;

            IPortConfig portConfig = new VirtualPortConfig();

            if (port.TryGetProperty("PortName", out var portName))
                portConfig.PortName = portName.GetString();

            // Baud is read as Int32 because rates such as 115200 do not fit in Int16. The other
            // numeric fields use GetInt16, which throws for values above 32767 or for non-numbers,
            // and this method does not catch that.
            if (port.TryGetProperty("DataBaud", out var dataBaud))
                portConfig.DataBaud = dataBaud.GetInt32();

            if (port.TryGetProperty("DataBits", out var dataBits))
                portConfig.DataBits = dataBits.GetInt16();

            if (port.TryGetProperty("ReadTimeOut", out var readTimeOut))
                portConfig.ReadTimeOut = readTimeOut.GetInt16();

            if (port.TryGetProperty("WriteTimeOut", out var writeTimeOut))
                portConfig.WriteTimeOut = writeTimeOut.GetInt16();

            if (port.TryGetProperty("NewLineCharString", out var newLineCharString))
                portConfig.NewLineCharString = newLineCharString.GetString();

            if (port.TryGetProperty("NewLineCharStringOut", out var newLineCharStringOut))
                portConfig.NewLineCharStringOut = newLineCharStringOut.GetString();

            if (port.TryGetProperty("Parity", out var parity))
                portConfig.Parity = (Parity)parity.GetInt16();

            return portConfig;
        }
    }
}
