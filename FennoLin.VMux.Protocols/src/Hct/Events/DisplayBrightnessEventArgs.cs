/*
 * Reads the first two payload bytes as an unsigned 16-bit brightness in host byte order, from 0 to
 * 65535.
 */
using System;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class DisplayBrightnessEventArgs : HctMainEventArgs
    {
        public int Brightness => BitConverter.ToUInt16(DataArray, 0);

        public DisplayBrightnessEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
