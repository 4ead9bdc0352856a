namespace FennoLin.VMux.Core.Enums
{
    public enum PortType
    {
        COM = 1 // passed as the first counter of GetAvailableVirtualChannelNumber
    }
}
