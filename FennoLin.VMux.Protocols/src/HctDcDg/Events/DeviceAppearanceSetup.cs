using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg appearance setup message.
    /// </summary>
    public class DeviceAppearanceSetup : HctMainDcDgEventArgs
    {
        public DeviceAppearanceSetup(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
        }
    }
}
