/*
 * Decodes a measurement result state payload into typed fields. The constructor checks once
 * whether the buffer has at least 24 bytes, which covers the last float at offsets 20 to 23. Only
 * then do properties read their fixed offsets; otherwise they return -1, false, NotOk or the
 * default double. ToString lists the decoded fields except the raw state byte.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;
    using System.Text;
    using FennoLin.VMux.Protocols.Hct.Globals;

    /// <summary>
    /// MeasurementResultDataState
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementResultDataStateEventArgs : HctMainEventArgs
    {
        #region Fields

        private readonly bool isWholeMessage;

        #endregion Fields

        #region Properties

        public bool IsWholeMessage => isWholeMessage;

        /// <summary>
        /// A real state byte is 0 to 255, so -1 can only mean a short buffer.
        /// </summary>
        public int RawStateByte => IsWholeMessage ? DataArray[0] : -1;

        /// <summary>
        /// Byte 0 is a bit field: bit 0 ok, bit 1 ongoing, bit 2 repetition, bit 3 running; e.g.
        /// 0x05 makes IsOk and IsRepetition true and the other two false.
        /// </summary>
        public bool IsOk => IsWholeMessage && (DataArray[0] & 0x01) == 0x01;

        public bool IsOngoing => IsWholeMessage && (DataArray[0] & 0x02) == 0x02;

        public bool IsRepetition => IsWholeMessage && (DataArray[0] & 0x04) == 0x04;

        public bool IsRunning => IsWholeMessage && (DataArray[0] & 0x08) == 0x08;

        /// <summary>
        /// Byte 1 is cast straight to the enum with no range check, so unlisted values pass through
        /// as undefined enum numbers.
        /// </summary>
        public Enums.FactoryCalibrationState CalibrationState => IsWholeMessage ? (Enums.FactoryCalibrationState)DataArray[1] : Enums.FactoryCalibrationState.NotOk;

        /// <summary>
        /// Gets the whole measure count.
        /// </summary>
        public int WholeMeasureCount => IsWholeMessage ? BitConverter.ToInt32(DataArray, 2) : -1;

        /// <summary>
        /// Gets the sequence count.
        /// </summary>
        public int SequenceCount => IsWholeMessage ? BitConverter.ToInt16(DataArray, 6) : -1;

        /// <summary>
        /// Gets the actual torque.
        /// </summary>
        public double ActualTorque => IsWholeMessage ? BitConverter.ToSingle(DataArray, 8) : HctBleGlobals.DefaultDoubleValue;

        /// <summary>
        /// Gets the peak torque.
        /// </summary>
        public double PeakTorque => IsWholeMessage ? BitConverter.ToSingle(DataArray, 12) : HctBleGlobals.DefaultDoubleValue;

        /// <summary>
        /// Gets the tightening angle.
        /// </summary>
        public double TighteningAngle => IsWholeMessage ? BitConverter.ToSingle(DataArray, 16) : HctBleGlobals.DefaultDoubleValue;

        /// <summary>
        /// Gets the peak angle.
        /// </summary>
        public double PeakAngle => IsWholeMessage ? BitConverter.ToSingle(DataArray, 20) : HctBleGlobals.DefaultDoubleValue;

        #endregion Properties

        #region Constructor

        /// <summary>
        /// A null dataArray throws, since Length is read without a null check.
        /// </summary>
        public MeasurementResultDataStateEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        {
            // Layout: state byte 0, calibration byte 1, int32 count at 2 to 5, int16 sequence at 6
            // and 7, then four floats at 8, 12, 16 and 20.
            isWholeMessage = dataArray.Length >= 24;
        }

        #endregion Constructor

        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine($"Measurement ok : {IsOk}");
            sb.AppendLine($"Measurement is ongoing : {IsOngoing}");
            sb.AppendLine($"Measurement is repetition : {IsRepetition}");
            sb.AppendLine($"Measurement is running : {IsRunning}");
            sb.AppendLine($"Calibration state : {CalibrationState.ToString()}");
            sb.AppendLine($"Whole measure count : {WholeMeasureCount}");
            sb.AppendLine($"Sequence count : {SequenceCount}");
            sb.AppendLine($"Actual torque : {ActualTorque}");
            sb.AppendLine($"Peak torque : {PeakTorque}");
            sb.AppendLine($"Tightening angle : {TighteningAngle}");
            sb.AppendLine($"Peak angle : {PeakAngle}");

            return sb.ToString();
        }
    }
}
