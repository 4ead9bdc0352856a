using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    public class DeviceBleFeaturesEventArgs : HctMainDcDgEventArgs
    {
        public DeviceBleFeaturesEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
        }
    }
}
