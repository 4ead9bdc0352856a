/*
 * Reads the first two payload bytes as an unsigned 16-bit number in host byte order and pads it to
 * at least four digits, so 42 gives "0042".
 */
using System;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class AdminPasswordEventArgs : HctMainEventArgs
    {
        public string Password => BitConverter.ToUInt16(DataArray, 0).ToString("D4");

        public AdminPasswordEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
