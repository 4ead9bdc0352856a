/*
 * Decodes interface enable flags from a communication setup payload. Bytes 0, 1 and 2 each hold a
 * pair of flags in bit 0 (mask 0x01) and bit 1 (mask 0x02). Each property returns false unless the
 * constructor judged the payload whole.
 */
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class CommunicationSetupEventArgs : GarantMainEventArgs
    {
        /// <summary>
        /// Byte 0 covers Bluetooth, byte 1 USB and byte 2 Bluetooth data transfer; for example,
        /// byte 0 = 0x03 makes both IsBluetoothActive and IsBluetoothHidActive true.
        /// </summary>
        public bool IsBluetoothActive => IsWholeMessage && (DataArray[0] & 0x01) == 0x01;

        public bool IsBluetoothHidActive => IsWholeMessage && (DataArray[0] & 0x02) == 0x02;

        public bool IsUsbActive => IsWholeMessage && (DataArray[1] & 0x01) == 0x01;

        public bool IsUsbHidActive => IsWholeMessage && (DataArray[1] & 0x02) == 0x02;

        public bool IsBluetoothDataTransferActive => IsWholeMessage && (DataArray[2] & 0x01) == 0x01;

        public bool IsBluetoothDataTransferHidActive => IsWholeMessage && (DataArray[2] & 0x02) == 0x02;

        public CommunicationSetupEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            // Fourteen bytes are required even though only bytes 0 to 2 are read, and shorter
            // payloads read as every interface off.
            IsWholeMessage = dataArray.Length >= 14;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("Is Bluetooth on : {0}", IsBluetoothActive));
            sb.AppendLine(string.Format("Is Bluetooth HID on : {0}", IsBluetoothHidActive));
            sb.AppendLine(string.Format("Is USB on : {0}", IsUsbActive));
            sb.AppendLine(string.Format("Is USB HID on : {0}", IsUsbHidActive));
            sb.AppendLine(string.Format("Is Bluetooth data transfer on : {0}", IsBluetoothDataTransferActive));
            sb.AppendLine(string.Format("Is Bluetooth HID data transfer on : {0}", IsBluetoothDataTransferHidActive));
            sb.AppendLine("Delimiters not implemented yet");
            return sb.ToString();
        }
    }
}
