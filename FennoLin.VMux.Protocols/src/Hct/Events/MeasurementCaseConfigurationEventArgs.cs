/*
 * Decodes a measurement case configuration payload into typed fields. The constructor decides once
 * whether the buffer holds a whole record. Each data property then reads its fixed offset only in
 * that case, and otherwise returns a fallback: -1, UnKnown or Unknown, the default double, false,
 * or a placeholder name. ToString reads the properties in turn to build a multi-line summary.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;
    using System.Text;
    using FennoLin.VMux.Protocols.Hct.Globals;

    public class MeasurementCaseConfigurationEventArgs : HctMainEventArgs
    {
        private readonly bool isWholeMessage;

        #region Properties

        public bool IsWholeMessage => isWholeMessage;

        public int Id => IsWholeMessage ? BitConverter.ToUInt16(DataArray, 0) : -1;

        public Enums.MeasureMode MeasMode => IsWholeMessage ? (Enums.MeasureMode)DataArray[2] : Enums.MeasureMode.UnKnown;

        /// <summary>
        /// Offsets 3 to 26 hold six consecutive 4-byte floats read by BitConverter in machine byte
        /// order and widened to double; the setpoint, for example, spans bytes 11 to 14.
        /// </summary>
        public double SuperVisionUpperValue => IsWholeMessage ? BitConverter.ToSingle(DataArray, 3) : HctBleGlobals.DefaultDoubleValue;

        public double SuperVisionLowerValue => IsWholeMessage ? BitConverter.ToSingle(DataArray, 7) : HctBleGlobals.DefaultDoubleValue;

        public double SetPoint => IsWholeMessage ? BitConverter.ToSingle(DataArray, 11) : HctBleGlobals.DefaultDoubleValue;

        public double UpperTolerance => IsWholeMessage ? BitConverter.ToSingle(DataArray, 15) : HctBleGlobals.DefaultDoubleValue;

        public double LowerTolerance => IsWholeMessage ? BitConverter.ToSingle(DataArray, 19) : HctBleGlobals.DefaultDoubleValue;

        public double SnugTorqueValue => IsWholeMessage ? BitConverter.ToSingle(DataArray, 23) : HctBleGlobals.DefaultDoubleValue;

        public Enums.MeasurementUnit Unit => IsWholeMessage ? (Enums.MeasurementUnit)DataArray[27] : Enums.MeasurementUnit.Unknown;

        /// <summary>
        /// Only bit 0 of bytes 28 and 29 is tested, so 0x03 still reads as true.
        /// </summary>
        public bool IsRightDirection => IsWholeMessage && ((DataArray[28] & 0x01) == 0x01);

        public bool IsPwProtected => IsWholeMessage && ((DataArray[29] & 0x01) == 0x01);

        /// <summary>
        /// Encoding.Default depends on the platform, and any trailing bytes in the 10-byte field
        /// stay in the string.
        /// </summary>
        public string CaseName => IsWholeMessage ? Encoding.Default.GetString(DataArray, 30, 10) : "Case name not specified";

        #endregion Properties

        #region Instructor

        public MeasurementCaseConfigurationEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        {
            // A null or short array sets this false, so no property indexes past the end. 40
            // covers the last field read, the 10-byte case name at offsets 30 to 39.
            isWholeMessage = dataArray != null && dataArray.Length >= 40;
        }

        #endregion Instructor

        public override string ToString()
        {
            var sb = new StringBuilder();

            // Id is not part of this summary.
            sb.AppendLine($"Measurement mode : {MeasMode}");
            sb.AppendLine($"Supervision upper value : {SuperVisionUpperValue}");
            sb.AppendLine($"Supervision lower value : {SuperVisionLowerValue}");
            sb.AppendLine($"Setpoint : {SetPoint}");
            sb.AppendLine($"Upper tolerance : {UpperTolerance}");
            sb.AppendLine($"Lower tolerance : {LowerTolerance}");
            sb.AppendLine($"Snug torque value : {SnugTorqueValue}");
            sb.AppendLine($"Unit : {Unit.ToString()}");
            sb.AppendLine($"Right direction : {IsRightDirection}");
            sb.AppendLine($"Password protected : {IsPwProtected}");
            sb.AppendLine($"Case name : {CaseName}");

            return sb.ToString();
        }
    }
}
