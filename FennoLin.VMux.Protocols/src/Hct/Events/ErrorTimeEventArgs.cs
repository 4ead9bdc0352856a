/*
 * Formats the first three payload bytes as colon-separated two-digit fields, so {9, 5, 0} gives
 * "09:05:00".
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ErrorTimeEventArgs : HctMainEventArgs
    {
        public string Time => $"{DataArray[0]:D2}:{DataArray[1]:D2}:{DataArray[2]:D2}";

        public ErrorTimeEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
