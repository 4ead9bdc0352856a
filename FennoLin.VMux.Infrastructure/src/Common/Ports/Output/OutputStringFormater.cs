using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FennoLin.VMux.Infrastructure.Common.Ports.Output
{
    public static class OutputStringFormater
    {
        /// <summary>
        /// Turns a number into a fixed-width string. The count of digits after the separator picks
        /// the format, so leading zeros pad the integer part. Example: "12.5" becomes "+000012,5".
        /// A string that does not parse is returned unchanged.
        /// </summary>
        public static string GetEuroMuxString(string rawMessage)
        {
            var sb = new StringBuilder();

            // Every dot becomes a comma before parsing with de-DE, so "1.5" parses as 1,5 and is
            // not read as a thousands group.
            var temp = rawMessage.Replace(".", ",");

            var culture = new CultureInfo("de-De");
            if (!Double.TryParse(temp, NumberStyles.Float, culture, out double value))
            {
                return rawMessage;
            }

            temp = temp.TrimStart(new char[]{'+','-', ' ' });

            var posKomma = temp.IndexOf(',');
            // This is the separator plus the digits after it. With no separator, IndexOf is -1 and
            // the value is length+1. Example: "12,34" gives 3, which selects "00000.00".
            var allesNachKomma = temp.Length - posKomma;

            // A plus sign is added only for positive values. Zero gets no sign, and negatives keep
            // the sign that ToString writes.
            if (value > 0)
            {
                sb.Append('+');
            }

            switch (allesNachKomma)
            {
                case 2:
                    sb.Append(value.ToString("000000.0", culture));
                    break;

                case 3:
                    sb.Append(value.ToString("00000.00", culture));
                    break;

                case 4:
                    sb.Append(value.ToString("0000.000", culture));
                    break;

                case 5:
                    sb.Append(value.ToString("000.0000", culture));
                    break;

                case 6:
                    sb.Append(value.ToString("00.00000", culture));
                    break;

                case 7:
                    sb.Append(value.ToString("0.000000", culture));
                    break;

                case 8:
                    sb.Append(value.ToString("00000000", culture));
                    break;

                default:
                    sb.Append(value.ToString("###0.0###", culture));
                    break;
            }

            return sb.ToString();
        }
    }
}
