/*
 * Exposes the first payload byte of an Hct message as an integer position from 0 to 255.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ActivePosInWorkflowEventArgs : HctMainEventArgs
    {
        public int Position => DataArray[0];

        public ActivePosInWorkflowEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
