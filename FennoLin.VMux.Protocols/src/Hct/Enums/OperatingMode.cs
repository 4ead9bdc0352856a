/*
 * Operating modes with EnumText labels; SetPointDataBlockEventArgs reads byte 0 into this type and
 * returns Unknown 0xFF for short messages.
 */
using FennoLin.VMux.Core.Attributes;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum OperatingMode
    {
        [EnumText("Direct")]
        Direct = 0x00,
        [EnumText("Case")]
        Case = 0x01,
        [EnumText("Workflow")]
        Workflow = 0x02,
        [EnumText("Unknown")]
        Unknown = 0xFF
    }
}
