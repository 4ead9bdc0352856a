/*
 * Tests only bit 0 of the first payload byte, so 0x03 gives true and 0x02 gives false.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class DirectionOfRotationEventArgs : HctMainEventArgs
    {
        public bool IsRight => (DataArray[0] & 0x01) == 1;

        public DirectionOfRotationEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
