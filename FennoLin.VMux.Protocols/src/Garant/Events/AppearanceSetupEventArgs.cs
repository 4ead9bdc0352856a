/*
 * Decodes a display and feedback settings payload into typed values: flag bits, a brightness byte,
 * two 16-bit timeouts, and single bytes mapped to a language, a date format, an hour format, a
 * threshold and a unit. Every property first checks IsWholeMessage, which the constructor sets
 * when at least 11 bytes arrived, and otherwise falls back to a fixed default. ToString joins the
 * values for logging.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class AppearanceSetupEventArgs : GarantMainEventArgs
    {
        /// <summary>
        /// Bit 0 of byte 0 is vibration and bit 2 (mask 0x04) is the buzzer; bit 1 is not read
        /// here.
        /// </summary>
        public bool IsVibraOn => IsWholeMessage && (DataArray[0] & 0x01) == 0x01;

        public bool IsBuzzerOn => IsWholeMessage && (DataArray[0] & 0x04) == 0x04;

        public uint DisplayBrightness => IsWholeMessage ? DataArray[1] : 0u;

        /// <summary>
        /// BitConverter reads bytes 2 and 3 in the host byte order, so on a little-endian host the
        /// bytes 0x1E 0x00 give 30 seconds.
        /// </summary>
        public uint TimeDimmingInSeconds => IsWholeMessage ? BitConverter.ToUInt16(DataArray, 2) : 0u;

        public uint TimeAutoOffInSeconds => IsWholeMessage ? BitConverter.ToUInt16(DataArray, 4) : 0u;

        public SystemLanguage Language => IsWholeMessage ? (SystemLanguage)DataArray[6] : SystemLanguage.Unknown;

        public string DateFormat => IsWholeMessage ? ToDateFormat(DataArray[7]) : "dd.mm.yyyy";

        /// <summary>
        /// Only byte value 1 yields "HH"; any other value, and a short payload, yield "hh".
        /// </summary>
        public string HourFormat => IsWholeMessage ? DataArray[8] == 0x01 ? "HH" : "hh" : "hh";

        public int Treshold => IsWholeMessage ? DataArray[9] : 50;

        public MeasurementUnit Unit => IsWholeMessage ? (MeasurementUnit)DataArray[10] : MeasurementUnit.Unknown;

        private string ToDateFormat(byte c)
        {
            // Value 1 maps to month first and 2 to day first; every other value, including 0, maps
            // to year first.
            switch (c)
            {
                case 1: return "mm.dd.yyyy";
                case 2: return "dd.mm.yyyy";
                default: return "yyyy.mm.dd";
            }
        }

        public AppearanceSetupEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) :
            base(dataArray, address, flag)
        {
            // The highest byte read is 10, so 11 bytes cover all reads.
            IsWholeMessage = dataArray.Length >= 11;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("Vibra on : {0}", IsVibraOn));
            sb.AppendLine(string.Format("Buzzer on : {0}", IsBuzzerOn));
            sb.AppendLine(string.Format("Displpay Brigthness : {0}", DisplayBrightness));
            sb.AppendLine(string.Format("Time dimming in seconds : {0}", TimeDimmingInSeconds));
            sb.AppendLine(string.Format("Time auto off in seconds : {0}", TimeAutoOffInSeconds));
            sb.AppendLine("Language : " + Language);
            sb.AppendLine("Date format : " + DateFormat);
            sb.AppendLine("Hour format : " + HourFormat);
            sb.AppendLine(string.Format("Treshold : {0}", Treshold));
            sb.AppendLine("Unit : " + Unit);
            return sb.ToString();
        }
    }
}
