/*
 * Formats the first four payload bytes as two-digit fields, with dots after the first two, so {7,
 * 9, 1, 2} gives "07.09.0102".
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ErrorDateEventArgs : HctMainEventArgs
    {
        public string Date => $"{DataArray[0]:D2}.{DataArray[1]:D2}.{DataArray[2]:D2}{DataArray[3]:D2}";

        public ErrorDateEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
