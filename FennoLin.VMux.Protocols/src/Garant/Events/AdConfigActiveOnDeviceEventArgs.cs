using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    /// <summary>
    /// The tool publishes AdConfigActiveOnDevice alone when its configuration menu opens or closes.
    /// </summary>
    public class AdConfigActiveOnDeviceEventArgs : GarantMainEventArgs
    {
        public bool IsConfigOnToolOpen => IsWholeMessage && (DataArray[0] & 0x01) == 0x01;

        public AdConfigActiveOnDeviceEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) : base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 1;
        }
    }
}
