/*
 * Measurement start and stop codes 0 to 2 with EnumText labels; Unknown 0xFE and Automatic 0xFF
 * sit at the top of the byte range.
 */
using FennoLin.VMux.Core.Attributes;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum MeasurementControl
    {
        [EnumText("Stop")]
        Stop = 0x00,
        [EnumText("Start")]
        Start = 0x01,
        [EnumText("External Start")]
        StartExternal = 0x02,
        [EnumText("Unknown")]
        Unknown = 0xFE,
        [EnumText("Auto")]
        Automatic = 0xFF
    }
}
