/*
 * Reads the first two payload bytes as a signed 16-bit identifier in host byte order.
 */
using System;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ErrorWarningIdEventArgs : HctMainEventArgs
    {
        public int Id => BitConverter.ToInt16(DataArray, 0);

        public ErrorWarningIdEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
