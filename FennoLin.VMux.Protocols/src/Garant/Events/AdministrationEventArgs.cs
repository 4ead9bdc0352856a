/*
 * Reads administration flags from a received message payload. Each property tests bit 0 or bit 1
 * of a fixed byte and reports false until the constructor has found the payload long enough.
 * ToString lists the four flags for logging.
 */
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class AdministrationEventArgs : GarantMainEventArgs
    {
        public bool IsConfigOnAppOpen => IsWholeMessage && (DataArray[7] & 0x01) == 0x01;

        public bool IsConfigOnToolOpen => IsWholeMessage && (DataArray[8] & 0x01) == 0x01;

        /// <summary>
        /// Byte 17 carries two flags: bit 0 (mask 0x01) is reset and bit 1 (mask 0x02) is factory
        /// reset. A value of 0x03 therefore sets both.
        /// </summary>
        public bool IsReset => IsWholeMessage && (DataArray[17] & 0x01) == 0x01;

        public bool IsFactoryReset => IsWholeMessage && (DataArray[17] & 0x02) == 0x02;

        public AdministrationEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            // Twenty bytes are required even though the highest index read is 17, and a shorter
            // array leaves every flag false.
            IsWholeMessage = dataArray.Length >= 20;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("Is configuration on app open : {0}", IsConfigOnAppOpen));
            sb.AppendLine(string.Format("Is configuration on tool open : {0}", IsConfigOnToolOpen));
            sb.AppendLine(string.Format("Is reset : {0}", IsReset));
            sb.AppendLine(string.Format("Is factory reset : {0}", IsFactoryReset));
            sb.AppendLine("not every parameter implemented yet");
            return sb.ToString();
        }
    }
}
