/*
 * Formats the hardware and software versions from bytes 0–2 and 3–5 as dotted decimal triples, so
 * bytes 1, 4, 12 give "01.04.12". Payloads under six bytes show the placeholder "xx.yy.zz".
 */
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class DeviceVersionEventArgs : GarantMainEventArgs
    {
        public string HardwareVersion => IsWholeMessage ? string.Format("{0:D2}.{1:D2}.{2:D2}", DataArray[0], DataArray[1], DataArray[2]) : "xx.yy.zz";

        public string SoftwareVersion => IsWholeMessage ? string.Format("{0:D2}.{1:D2}.{2:D2}", DataArray[3], DataArray[4], DataArray[5]) : "xx.yy.zz";

        public DeviceVersionEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            // Six bytes are exactly the two three-byte version triples read above.
            IsWholeMessage = dataArray.Length >= 6;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Hardware version : " + HardwareVersion);
            sb.AppendLine("Software version : " + SoftwareVersion);
            return sb.ToString();
        }
    }
}
