using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg traceability message.
    /// </summary>
    public class DeviceTraceabilityEventArgs : HctMainDcDgEventArgs
    {
        public DeviceTraceabilityEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
        }
    }
}
