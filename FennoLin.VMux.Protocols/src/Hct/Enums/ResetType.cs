// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    /// <summary>
    /// Reset actions as distinct single-bit values from 0x01 to 0x10; DoNothing is 0, Unknown 0xFF.
    /// </summary>
    public enum ResetType
    {
        DoNothing = 0x00,
        Reset = 0x01,
        Factory = 0x02,
        Counter = 0x04,
        PowerOff = 0x08,
        FwDownload = 0x10,
        Unknown = 0xFF
    }
}
