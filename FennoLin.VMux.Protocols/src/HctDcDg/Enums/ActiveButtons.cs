// ReSharper disable InconsistentNaming
using FennoLin.VMux.Core.Attributes;

namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Device buttons as distinct single-bit values from 0x01 to 0x10.
    /// </summary>
    public enum ActiveButtons
    {
        Data = 0x01,
        Menu = 0x02,
        Set = 0x04,
        Left = 0x08,
        Right = 0x10
    }
}
