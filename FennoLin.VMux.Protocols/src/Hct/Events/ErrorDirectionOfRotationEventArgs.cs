/*
 * Tests only bit 0 of the first payload byte; the higher bits do not affect IsRightDirection.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ErrorDirectionOfRotationEventArgs : HctMainEventArgs
    {
        public bool IsRightDirection => (DataArray[0] & 0x01) == 1;

        public ErrorDirectionOfRotationEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
