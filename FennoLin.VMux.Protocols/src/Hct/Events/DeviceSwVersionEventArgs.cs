/*
 * Carries an Hct message payload and exposes its first three bytes as a dotted software version.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// Bytes 0, 1 and 2 give, for example, "02.00.07".
    /// </summary>
    public class DeviceSwVersionEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// D2 sets only a minimum width, so bytes above 99 give three digits.
        /// </summary>
        public string DeviceSoftWareVersion => $"{DataArray[0]:D2}.{DataArray[1]:D2}.{DataArray[2]:D2}";

        public DeviceSwVersionEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
