namespace FennoLin.VMux.Core.Enums
{
    public enum OutputPortType
    {
        Unknown,
        ComPort,
        Keyboard
    }
}
