using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg connection configuration message.
    /// </summary>
    public class DeviceConnectionConfigurationEventArgs : HctMainDcDgEventArgs
    {
        public DeviceConnectionConfigurationEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
        }
    }
}
