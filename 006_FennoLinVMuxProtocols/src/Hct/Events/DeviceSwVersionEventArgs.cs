namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// Byte 2 is skipped; bytes 0, 1 and 3 give, for example, "02.00.07".
    /// </summary>
    public class DeviceSwVersionEventArgs : HctMainEventArgs
    {
        public string DeviceSoftWareVersion => $"{DataArray[0]:D2}.{DataArray[1]:D2}.{DataArray[3]:D2}";

        public DeviceSwVersionEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
