using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg BLE features message.
    /// </summary>
    public class DeviceBleFeaturesEventArgs : HctMainDcDgEventArgs
    {
        public DeviceBleFeaturesEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
        }
    }
}
