using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    /// <summary>
    /// A DcDg device state; reads the battery level.
    /// </summary>
    public class DeviceStateEventArgs : HctMainDcDgEventArgs
    {
        public int BatteryLevel => IsWholeMessage ? DataArray[0] : -1;

        public DeviceStateEventArgs(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 1;
        }
    }
}
