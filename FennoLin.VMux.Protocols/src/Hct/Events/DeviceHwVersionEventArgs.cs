/*
 * Carries an Hct message payload and exposes its first three bytes as a dotted hardware version.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// Bytes 0, 1 and 2 give, for example, "01.02.05".
    /// </summary>
    public class DeviceHwVersionEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// D2 only pads, so a byte of 123 prints as "123".
        /// </summary>
        public string DeviceHardWareVersion => $"{DataArray[0]:D2}.{DataArray[1]:D2}.{DataArray[2]:D2}";

        public DeviceHwVersionEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
