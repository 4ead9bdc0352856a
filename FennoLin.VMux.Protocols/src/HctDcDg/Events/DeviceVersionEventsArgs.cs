/*
 * Decodes three version triples from an HctDcDg message: hardware from bytes 0–2, software from
 * 3–5 and BLE from 6–8, each byte printed in decimal. The constructor sets IsWholeMessage when at
 * least 9 bytes arrived; otherwise each property returns the placeholder "##.##.##".
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Protocols.Hct.Enums;
using System.Text;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    public class DeviceVersionEventsArgs : HctMainDcDgEventArgs
    {
        public string HardwareVersion
        {
            get
            {
                if (!IsWholeMessage) return "##.##.##";

                // Each byte becomes an unpadded decimal number, e.g. bytes 1, 10, 0 give "1.10.0",
                // so a part has one to three digits.
                return $"{DataArray[0]}.{DataArray[1]}.{DataArray[2]}";
            }
        }

        public string SoftwareVersion
        {
            get
            {
                if (!IsWholeMessage) return "##.##.##";

                return $"{DataArray[3]}.{DataArray[4]}.{DataArray[5]}";
            }
        }

        public string BleVersion
        {
            get
            {
                if (!IsWholeMessage) return "##.##.##";

                return $"{DataArray[6]}.{DataArray[7]}.{DataArray[8]}";
            }
        }

        public DeviceVersionEventsArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
            // 9 covers offsets 0–8, the last of them read by BleVersion.
            IsWholeMessage = dataArray.Length >= 9;

            MessageLogger<DeviceVersionEventsArgs>.LogVerbose("Constructor", $"dataArray: {dataArray.ByteArrayToHexString()}");
        }

        public override string ToString()
        {
            return new StringBuilder()
                    .AppendLine(base.ToString())
                    .AppendLine("Hardware version : " + this.HardwareVersion)
                    .AppendLine("Software version : " + this.SoftwareVersion)
                    .AppendLine("Ble Version: " + this.BleVersion)
                    .ToString();
        }
    }
}
