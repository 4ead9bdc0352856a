using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg measurement group message.
    /// </summary>
    public class DeviceMeasurementGroupEventArgs : HctMainDcDgEventArgs
    {
        public DeviceMeasurementGroupEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
        }
    }
}
