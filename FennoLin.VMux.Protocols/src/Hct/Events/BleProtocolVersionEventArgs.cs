/*
 * Reads the first two payload bytes as a signed 16-bit version in host byte order, so raw values
 * above 0x7FFF come out negative.
 */
using System;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class BleProtocolVersionEventArgs : HctMainEventArgs
    {
        public int ProtocolVersion => BitConverter.ToInt16(DataArray, 0);

        public BleProtocolVersionEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
