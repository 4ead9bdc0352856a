namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// Byte 2 is skipped; bytes 0, 1 and 3 give, for example, "01.02.05".
    /// </summary>
    public class DeviceHwVersionEventArgs : HctMainEventArgs
    {
        public string DeviceHardWareVersion => $"{DataArray[0]:D2}.{DataArray[1]:D2}.{DataArray[3]:D2}";

        public DeviceHwVersionEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
