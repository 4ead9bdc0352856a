/*
 * Decodes one overload record: a 16-bit id, a date and a time each printed from bytes in reverse
 * order, a float peak torque, and a direction bit at byte 13. Fourteen bytes are needed; otherwise
 * the numbers take HctBleGlobals defaults and the text is empty.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class OverloadContentEventArgs : GarantMainEventArgs
    {
        public int Id => IsWholeMessage ? BitConverter.ToUInt16(DataArray, 0) : HctBleGlobals.DefaultIntValue;
        public string Date => IsWholeMessage ? string.Format("{0:D2}.{1:D2}:{2:D2}{3:D2}", DataArray[5], DataArray[4], DataArray[3], DataArray[2]) : string.Empty;
        /// <summary>
        /// Bytes 8, 7 and 6 are printed in that order with two digits each; for example, bytes
        /// 8=14, 7=5, 6=9 print as "14.05:09".
        /// </summary>
        public string Time => IsWholeMessage ? string.Format("{0:D2}.{1:D2}:{2:D2}", DataArray[8], DataArray[7], DataArray[6]) : string.Empty;
        /// <summary>
        /// This float spans bytes 9 to 12 and ends just before the direction byte.
        /// </summary>
        public double PeakTorque => IsWholeMessage ? BitConverter.ToSingle(DataArray, 9) : HctBleGlobals.DefaultDoubleValue;
        public bool IsRightDirection => IsWholeMessage && (DataArray[13] & 0x01) == 0x01;

        public OverloadContentEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 14;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("Overload Id : {0}", Id));
            sb.AppendLine("Date : " + Date);
            sb.AppendLine("Time : " + Time);
            sb.AppendLine(string.Format("Peak torque : {0:F2}", PeakTorque));
            sb.AppendLine(string.Format("Is right direction of rotation : {0}", IsRightDirection));
            return sb.ToString();
        }
    }
}
