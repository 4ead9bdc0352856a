using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    public class DeviceAccessSynchronizationEventArgs : HctMainDcDgEventArgs
    {
        public DeviceAccessSynchronizationEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
        }
    }
}
