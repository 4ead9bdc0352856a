/*
 * Decodes device identity fields from a payload of at least 44 bytes: three 16-bit ids, a six-byte
 * address rendered as text, and a five-byte serial number assembled by ToUint64. Properties return
 * defaults when the payload is shorter. ToString lists these fields for logging.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;
using FennoLin.Common.Logger;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class DeviceIdentificationEventArgs : GarantMainEventArgs
    {
        /// <summary>
        /// ToInt16 is signed, so a stored value of 0x8000 or above comes out negative after
        /// widening to int.
        /// </summary>
        public int UsbVid => IsWholeMessage ? BitConverter.ToInt16(DataArray, 0) : HctBleGlobals.DefaultIntValue;
        public int UsbPid => IsWholeMessage ? BitConverter.ToInt16(DataArray, 2) : HctBleGlobals.DefaultIntValue;
        public int BleVid => IsWholeMessage ? BitConverter.ToInt16(DataArray, 4) : HctBleGlobals.DefaultIntValue;

        /// <summary>
        /// Each byte is formatted with D2, that is as decimal with at least two digits, so the byte
        /// 0xAB appears as "171" rather than in hex.
        /// </summary>
        public string MacAddress => IsWholeMessage ? String.Format("{0:D2}:{1:D2}:{2:D2}:{3:D2}:{4:D2}:{5:D2}", DataArray[6], DataArray[7], DataArray[8], DataArray[9], DataArray[10], DataArray[11]) : @"xx:xx:xx:xx:xx:xx";
        /// <summary>
        /// Uses five bytes starting at 12, so the full identity layout extends well past the bytes
        /// read here.
        /// </summary>
        public ulong SerialNumber => IsWholeMessage ? ToUint64(DataArray, 12) : 0;

        public DeviceIdentificationEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 44;
        }

        /// <summary>
        /// Combines five bytes little-endian: the byte at the start index is the lowest and the one
        /// at start+4 the highest. For bytes 01 02 00 00 00 the result is 0x0201 = 513. Any
        /// exception, such as an index past the array end, is logged and yields 0.
        /// </summary>
        static ulong ToUint64(byte[] getData, int startByteIdx)
        {
            try
            {
                var b0 = (ulong)getData[startByteIdx + 0];
                var b1 = (ulong)getData[startByteIdx + 4] << 32;
                var b2 = (ulong)getData[startByteIdx + 3] << 24;
                var b3 = (ulong)getData[startByteIdx + 2] << 16;
                var b4 = (ulong)getData[startByteIdx + 1] << 8;
                return (b1 + b2 + b3 + b4 + b0);
            }
            catch (Exception e)
            {
                MessageLogger<DeviceIdentificationEventArgs>.LogError(e, "Get serial number : Error occurred! Details: " + e.Message);
                return 0;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("USB VID : {0}", UsbVid));
            sb.AppendLine(string.Format("USB PID : {0}", UsbPid));
            sb.AppendLine(string.Format("BLE VID : {0}", BleVid));
            sb.AppendLine("MAC : " + MacAddress);
            sb.AppendLine(string.Format("Serial No : {0}", SerialNumber));
            sb.AppendLine("UUID Hash not implemented yet");
            return sb.ToString();
        }
    }
}
