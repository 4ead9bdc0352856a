namespace FennoLin.VMux.Core.Enums
{
    /// <summary>
    /// The multiplexer protocols spoken on the output port.
    /// </summary>
    public enum OutputProtocolType
    {
        EuroMux,
        Mux10,
        Mux50,
        Dmx16
    }
}
