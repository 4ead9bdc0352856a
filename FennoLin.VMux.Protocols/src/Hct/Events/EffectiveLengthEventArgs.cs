/*
 * Reads a signed 16-bit raw length from the first two payload bytes. EffectiveLength scales it by
 * 0.1, so raw 125 gives about 12.5.
 */
using System;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class EffectiveLengthEventArgs : HctMainEventArgs
    {
        public int EffectiveLengthRaw => BitConverter.ToInt16(DataArray, 0);

        public double EffectiveLength => EffectiveLengthRaw * 0.1;

        public EffectiveLengthEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
