/*
 * Decodes one measurement block: four 32-bit floats for actual and peak torque and angles in bytes
 * 0–15, then a state byte at 16 whose bit 0 marks OK and bit 1 an ongoing measurement. The floats
 * are widened to double. With fewer than 17 bytes, the values fall back to
 * HctBleGlobals.DefaultDoubleValue and the state to -1 or false.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class MeasurementDataBlockEventArgs : GarantMainEventArgs
    {
        /// <summary>
        /// -1 cannot be a byte value, so it tells a short payload apart from a real state of 0.
        /// </summary>
        public int RawStateByte => IsWholeMessage ? DataArray[16] : -1;
        public bool IsOk => IsWholeMessage && (DataArray[16] & 0x01) == 0x01;

        public bool IsOngoing => IsWholeMessage && (DataArray[16] & 0x02) == 0x02;

        /// <summary>
        /// BitConverter.ToSingle reads IEEE 754 single precision in host byte order, and widening
        /// to double can show extra digits when the value is printed.
        /// </summary>
        public double ActualTorque => IsWholeMessage ? BitConverter.ToSingle(DataArray, 0) : HctBleGlobals.DefaultDoubleValue;

        public double PeakTorque => IsWholeMessage ? BitConverter.ToSingle(DataArray, 4) : HctBleGlobals.DefaultDoubleValue;

        public double TighteningAngle => IsWholeMessage ? BitConverter.ToSingle(DataArray, 8) : HctBleGlobals.DefaultDoubleValue;

        public double PeakAngle => IsWholeMessage ? BitConverter.ToSingle(DataArray, 12) : HctBleGlobals.DefaultDoubleValue;

        public MeasurementDataBlockEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 17;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("Raw state byte : {0}", RawStateByte));
            sb.AppendLine(string.Format("Actual torque value : {0}", ActualTorque));
            sb.AppendLine(string.Format("Peak Torque value : {0}", PeakTorque));
            sb.AppendLine(string.Format("Tightening Angle : {0}", TighteningAngle));
            sb.AppendLine(string.Format("Peak Angle : {0}", PeakAngle));
            sb.AppendLine(string.Format("Measurement ok : {0}", IsOk));
            sb.AppendLine(string.Format("Is ongoing : {0}", IsOngoing));
            return sb.ToString();
        }
    }
}
