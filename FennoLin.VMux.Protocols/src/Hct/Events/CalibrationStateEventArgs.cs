/*
 * Reports a valid calibration only when the first payload byte equals 1; 0, 2 and every other
 * value give false.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class CalibrationStateEventArgs : HctMainEventArgs
    {
        public bool IsValid => DataArray[0] == 1;

        public CalibrationStateEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
