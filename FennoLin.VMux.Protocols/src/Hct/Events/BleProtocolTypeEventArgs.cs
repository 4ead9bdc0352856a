/*
 * Returns the first payload byte unchanged as the protocol type, with no mapping or range check.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class BleProtocolTypeEventArgs : HctMainEventArgs
    {
        public byte ProtocolType => DataArray[0];

        public BleProtocolTypeEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
