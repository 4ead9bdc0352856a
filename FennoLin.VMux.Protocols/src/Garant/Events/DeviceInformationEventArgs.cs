/*
 * Decodes tool and protocol details and two counters from a payload of at least 17 bytes, using
 * BitConverter reads at fixed offsets in host byte order. The enum-typed properties cast the raw
 * number directly, so a value with no matching member is kept as a plain number. Short payloads
 * give Unknown or HctBleGlobals.DefaultIntValue.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class DeviceInformationEventArgs : GarantMainEventArgs
    {
        /// <summary>
        /// Bytes 0–3 feed the tool type and bytes 4–5 the wrench type, so the fields pack with no
        /// gaps up to byte 6.
        /// </summary>
        public DeviceType ToolType => IsWholeMessage ? (DeviceType)BitConverter.ToInt32(DataArray, 0) : DeviceType.Unknown;

        public HctTorqueWrenchType GarantTorqueWrench => IsWholeMessage
            ? (HctTorqueWrenchType)BitConverter.ToUInt16(DataArray, 4)
            : HctTorqueWrenchType.Unknown;

        public int ProtocolType => IsWholeMessage ? DataArray[6] : HctBleGlobals.DefaultIntValue;

        /// <summary>
        /// This signed 16-bit read spans bytes 7 and 8 at an odd offset, which BitConverter
        /// accepts.
        /// </summary>
        public int ProtocolVersion => IsWholeMessage ? BitConverter.ToInt16(DataArray, 7) : HctBleGlobals.DefaultIntValue;

        /// <summary>
        /// The lifetime counter occupies bytes 9 to 12, right after the version field.
        /// </summary>
        public int LifeTimeCounter => IsWholeMessage ? BitConverter.ToInt32(DataArray, 9) : HctBleGlobals.DefaultIntValue;

        public int OverloadCounter => IsWholeMessage ? BitConverter.ToInt32(DataArray, 13) : HctBleGlobals.DefaultIntValue;

        public DeviceInformationEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            // The overload counter ends at byte 16, so 17 bytes cover every read here.
            IsWholeMessage = dataArray.Length >= 17;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Tool type : " + ToolType);
            sb.AppendLine("Torque wrench : " + GarantTorqueWrench);
            sb.AppendLine(string.Format("Protocol version : {0}", ProtocolVersion));
            sb.AppendLine(string.Format("Protocol type : {0}", ProtocolType));
            sb.AppendLine(string.Format("Lifetime counter : {0}", LifeTimeCounter));
            sb.AppendLine(string.Format("Overload counter : {0}", OverloadCounter));
            return sb.ToString();
        }
    }
}
