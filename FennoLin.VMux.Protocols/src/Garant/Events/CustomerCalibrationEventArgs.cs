/*
 * Decodes calibration status from a payload: a validity bit, two 16-bit screw action counts and
 * two four-byte dates formatted as text. Without the 13 bytes checked in the constructor, the
 * counts fall back to HctBleGlobals.DefaultIntValue and the dates to an empty string.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class CustomerCalibrationEventArgs : GarantMainEventArgs
    {
        public bool IsCalibrationValid => IsWholeMessage && (DataArray[0] & 0x01) == 0x01;

        /// <summary>
        /// These are unsigned 16-bit values from bytes 1–2 and 3–4, read in host byte order, so
        /// they range from 0 to 65535 and always fit in int.
        /// </summary>
        public int MaxScrewActionUntilCalibration => IsWholeMessage ? BitConverter.ToUInt16(DataArray, 1) : HctBleGlobals.DefaultIntValue;
        public int ScrewActionSinceCalibration => IsWholeMessage ? BitConverter.ToUInt16(DataArray, 3) : HctBleGlobals.DefaultIntValue;

        /// <summary>
        /// The bytes are taken in reverse order, 8 down to 5, and each is printed as at least two
        /// decimal digits. For example, bytes 8=1, 7=6, 6=20, 5=24 give "01.06:2024".
        /// </summary>
        public string DateLastCalibration => IsWholeMessage ? String.Format("{0:D2}.{1:D2}:{2:D2}{3:D2}", DataArray[8], DataArray[7], DataArray[6], DataArray[5]) : string.Empty;
        public string DateNextCalibration => IsWholeMessage ? String.Format("{0:D2}.{1:D2}:{2:D2}{3:D2}", DataArray[12], DataArray[11], DataArray[10], DataArray[9]) : string.Empty;

        public CustomerCalibrationEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 13;
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("Is calibration valid : {0}", IsCalibrationValid));
            sb.AppendLine(string.Format("Max number of screw actions until recalibration : {0}", MaxScrewActionUntilCalibration));
            sb.AppendLine(string.Format("Screw actions since calibration : {0}", ScrewActionSinceCalibration));
            sb.AppendLine("Last calibration : " + DateLastCalibration);
            sb.AppendLine("Next calibration : " + DateNextCalibration);
            return sb.ToString();
        }
    }
}
