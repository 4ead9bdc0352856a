namespace FennoLin.VMux.Core.Enums
{
    /// <summary>
    /// How values go out to the host: a COM port or keyboard emulation.
    /// </summary>
    public enum OutputPortType
    {
        Unknown,
        ComPort,
        Keyboard
    }
}
