/*
 * Carries a battery configuration message without decoding it; IsWholeMessage stays false, and
 * ToString returns fixed text rather than the base hex dump.
 */
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class BatteryConfigurationEventArgs : GarantMainEventArgs
    {
        public BatteryConfigurationEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
        }

        public override string ToString()
        {
            return string.Format("not used");
        }
    }
}
