/*
 * Exposes the first payload byte of an Hct message as an integer threshold, so it ranges from 0 to
 * 255.
 */
namespace FennoLin.VMux.Protocols.Hct.Events
{
    public class ActuatorSignalizationThresholdEventArgs : HctMainEventArgs
    {
        public int Threshold => DataArray[0];

        public ActuatorSignalizationThresholdEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) :
            base(dataArray, address, flag)
        {
        }
    }
}
