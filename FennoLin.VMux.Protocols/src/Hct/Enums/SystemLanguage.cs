// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    /// <summary>
    /// Display language byte codes 1 to 5, with zero meaning Unknown.
    /// </summary>
    public enum SystemLanguage
    {
        Unknown = 0x00,
        English = 0x01,
        German = 0x02,
        French = 0x03,
        Italian = 0x04,
        Spanish = 0x05
    }
}
