using System;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg measurement result; reads the raw distance.
    /// </summary>
    public class DeviceMeasurementResultEventArgs : HctMainDcDgEventArgs
    {
        // MeasurementResultDistance (0x2408) is a 4-byte raw reading at byte 8 of the block.
        public int Measurement => IsWholeMessage ? BitConverter.ToInt32(DataArray, 8) : -1;

        public DeviceMeasurementResultEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 12;
        }
    }
}
