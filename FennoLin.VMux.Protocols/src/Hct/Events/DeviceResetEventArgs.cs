/*
 * Casts the first payload byte to ResetType; a byte with no matching enum member passes through as
 * an undefined value.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class DeviceResetEventArgs : HctMainEventArgs
    {
        public Enums.ResetType ResetType => (Enums.ResetType) DataArray[0];

        public DeviceResetEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(
            dataArray, address, flag)
        {
        }
    }
}
