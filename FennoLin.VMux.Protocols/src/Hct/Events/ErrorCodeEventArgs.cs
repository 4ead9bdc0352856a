/*
 * Reads the first two payload bytes as a signed 16-bit error code in host byte order.
 */
using System;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ErrorCodeEventArgs : HctMainEventArgs
    {
        public int Code => BitConverter.ToInt16(DataArray, 0);

        public ErrorCodeEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
