/*
 * Decodes a measurement control payload. Byte 0 is the control state, byte 1 the operating mode,
 * bytes 2–3 a signed 16-bit id, byte 4 the workflow position and bytes 5–6 an unsigned 16-bit
 * sequence count, each read in host byte order. Payloads shorter than seven bytes, or null, never
 * reach the array: every property returns Unknown or the shared int sentinel instead. ToString
 * lists the five decoded values, one per line.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class DeviceMeasurementControlEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Fixed at construction, so the properties below need no length checks of their own.
        /// </summary>
        public bool IsWholeMessage { get; }
        public MeasurementControl ControlState => IsWholeMessage ? (MeasurementControl) DataArray[0] : MeasurementControl.Unknown;
        public OperatingMode OperatingMode => IsWholeMessage ? (OperatingMode) DataArray[1] : OperatingMode.Unknown;
        public int Id => IsWholeMessage ? BitConverter.ToInt16(DataArray, 2) : HctBleGlobals.DefaultIntValue;
        public int ActiveWorkflowPosition => IsWholeMessage ? DataArray[4] : HctBleGlobals.DefaultIntValue;
        public int SequenceCount => IsWholeMessage ? BitConverter.ToUInt16(DataArray, 5) : HctBleGlobals.DefaultIntValue;


        public DeviceMeasurementControlEventArgs(byte[] dataArray, HctProtocolAddresses address, MessageFlag flag) : base(dataArray,
            address, flag)
        {
            // For a null array the null-conditional gives a null length, and null >= 7 is false,
            // so the message counts as partial instead of throwing.
            IsWholeMessage = dataArray?.Length >= 7;
        }


        /// <summary>
        /// Uses the guarded properties, so a partial message prints Unknown and -999 rather than
        /// failing.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine("Control state : " + ControlState.ToString());
            builder.AppendLine("Operating mode : " + OperatingMode.ToString());
            builder.AppendLine($"Job id : {Id}");
            builder.AppendLine($"Active workflow position : {ActiveWorkflowPosition}");
            builder.AppendLine($"Sequence count : {SequenceCount}");
            return builder.ToString();
        }
    }
}
