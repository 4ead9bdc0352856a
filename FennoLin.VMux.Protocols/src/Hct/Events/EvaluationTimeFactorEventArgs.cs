/*
 * Exposes the first payload byte as an integer time factor from 0 to 255, unscaled.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class EvaluationTimeFactorEventArgs : HctMainEventArgs
    {
        public int TimeFactor => DataArray[0];

        public EvaluationTimeFactorEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(
            dataArray, address, flag)
        {
        }
    }
}
