/*
 * Reads two flags from the first payload byte: bit 0 for vibra and bit 2 for buzzer. Bit 1 is
 * ignored, so 0x05 sets both flags.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class EnabledActuatorsEventArgs : HctMainEventArgs
    {
        public bool IsVibraOn => (DataArray[0] & 0x01) == 1;
        public bool IsBuzzerOn => (DataArray[0] & 0x04) == 4;

        public EnabledActuatorsEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
