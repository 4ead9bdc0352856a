/*
 * Reports active only when the first payload byte equals 1; any other value gives false.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ExternalConfigActiveEventArgs : HctMainEventArgs
    {
        public bool IsActive => DataArray[0] == 1;

        public ExternalConfigActiveEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
