/*
 * Reads the first four payload bytes as a signed 32-bit value in host byte order.
 */
using System;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ErrorResponsibleValueEventArgs : HctMainEventArgs
    {
        public int Value => BitConverter.ToInt32(DataArray, 0);

        public ErrorResponsibleValueEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
