using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg access synchronization message.
    /// </summary>
    public class DeviceAccessSynchronizationEventArgs : HctMainDcDgEventArgs
    {
        public DeviceAccessSynchronizationEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
        }
    }
}
