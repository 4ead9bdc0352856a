using System;

namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// Unsigned 16-bit count from bytes 0 and 1, ranging from 0 to 65535.
    /// </summary>
    public class MeasureActionUntilRecalibrationEventArgs : HctMainEventArgs
    {
        public int Count => BitConverter.ToUInt16(DataArray, 0);

        public MeasureActionUntilRecalibrationEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(
            dataArray, address, flag)
        {
        }
    }
}
