namespace FennoLin.VMux.Core.Enums
{
    public enum OutputProtocolType
    {
        EuroMux,
        Mux10,
        Mux50,
        Dmx16
    }
}
