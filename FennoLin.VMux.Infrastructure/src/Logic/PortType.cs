/*
 * Pairs a port name with an output port type; both properties are included in System.Text.Json
 * serialization.
 */
using FennoLin.VMux.Core.Enums;
using System.Text.Json.Serialization;

namespace FennoLin.VMux.Infrastructure.Logic
{
    public class PortType
    {
        //Serialize
        [JsonInclude]
        public string PortName { get; set; }

        [JsonInclude]
        public OutputPortType OutputPortType { get; set; }
    }
}
