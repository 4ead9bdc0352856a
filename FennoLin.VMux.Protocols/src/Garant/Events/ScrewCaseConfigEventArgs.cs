/*
 * Decodes one screw case configuration from a payload of at least 40 bytes. The layout is a 16-bit
 * id, a measure mode byte, six consecutive 32-bit floats for the supervision limits, setpoint,
 * tolerances and snug torque, then the unit, two flag bytes and a ten-byte name. Each property
 * reads its fixed offset only when IsWholeMessage is true; otherwise it returns an Unknown member,
 * a HctBleGlobals default, false or empty text. ToString lists all the fields.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class ScrewCaseConfigEventArgs : GarantMainEventArgs
    {
        public int Id => IsWholeMessage ? BitConverter.ToUInt16(DataArray, 0) : HctBleGlobals.DefaultIntValue;

        public MeasureMode MeasureMode => IsWholeMessage ? (MeasureMode)DataArray[2] : MeasureMode.UnKnown;

        /// <summary>
        /// The floats start at odd offset 3 and follow each other every four bytes (3, 7, 11, 15,
        /// 19, 23), ending at byte 26 just before the unit byte 27.
        /// </summary>
        public double SuperVisionUpperValue => IsWholeMessage ? BitConverter.ToSingle(DataArray, 3) : HctBleGlobals.DefaultDoubleValue;

        public double SuperVisionLowerValue => IsWholeMessage ? BitConverter.ToSingle(DataArray, 7) : HctBleGlobals.DefaultDoubleValue;

        public double SetPoint => IsWholeMessage ? BitConverter.ToSingle(DataArray, 11) : HctBleGlobals.DefaultDoubleValue;

        public double UpperTolerance => IsWholeMessage ? BitConverter.ToSingle(DataArray, 15) : HctBleGlobals.DefaultDoubleValue;

        public double LowerTolerance => IsWholeMessage ? BitConverter.ToSingle(DataArray, 19) : HctBleGlobals.DefaultDoubleValue;

        public double SnugTorqueValue => IsWholeMessage ? BitConverter.ToSingle(DataArray, 23) : HctBleGlobals.DefaultDoubleValue;

        public MeasurementUnit Unit => IsWholeMessage ? (MeasurementUnit)DataArray[27] : MeasurementUnit.Unknown;

        public bool IsRightDirection => IsWholeMessage && (DataArray[28] & 0x01) == 0x01;

        public bool IsPasswordProtected => IsWholeMessage && (DataArray[29] & 0x01) == 0x01;
        /// <summary>
        /// Decodes bytes 30 to 39 with Encoding.Default, whose code page depends on the runtime.
        /// Any trailing padding bytes, such as zeros, stay in the returned string as characters.
        /// </summary>
        public string ScrewCaseName => IsWholeMessage ? Encoding.Default.GetString(DataArray, 30, 10) : string.Empty;

        public ScrewCaseConfigEventArgs(byte[] dataArray, GarantProtocolAddresses address,
            MessageFlag flag) : base(dataArray,
            address, flag)
        {
            // Forty bytes reach exactly the end of the ten-byte name, which is the last field
            // read.
            IsWholeMessage = dataArray.Length >= 40;
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("ID : {0}", Id));
            sb.AppendLine("Measurement mode : " + MeasureMode);
            sb.AppendLine(string.Format("Super vision upper value : {0}", SuperVisionUpperValue));
            sb.AppendLine(string.Format("Super vision lower value : {0}", SuperVisionLowerValue));
            sb.AppendLine(string.Format("Setpoint : {0}", SetPoint));
            sb.AppendLine(string.Format("Upper tolerance : {0}", UpperTolerance));
            sb.AppendLine(string.Format("Lower tolerance : {0}", LowerTolerance));
            sb.AppendLine(string.Format("Snug torque value : {0}", SnugTorqueValue));
            sb.AppendLine(string.Format("Measurement unit : {0}", Unit));
            sb.AppendLine(string.Format("Is right direction of rotation : {0}", IsRightDirection));
            sb.AppendLine(string.Format("Is password protected : {0}", IsPasswordProtected));
            sb.AppendLine("Screw case name : " + ScrewCaseName);
            return sb.ToString();
        }
    }
}
