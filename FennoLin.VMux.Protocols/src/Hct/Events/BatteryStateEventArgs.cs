/*
 * Casts the first payload byte to BatteryStates; a byte with no matching enum member passes
 * through as an undefined value.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class BatteryStateEventArgs : HctMainEventArgs
    {
        public Enums.BatteryStates State => (Enums.BatteryStates) DataArray[0];

        public BatteryStateEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
