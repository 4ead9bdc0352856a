/*
 * Byte codes 1 to 5 for device models, each with EnumText display text; zero has no member, so a
 * zero byte casts to an unnamed value.
 */
using FennoLin.VMux.Core.Attributes;

namespace FennoLin.VMux.Protocols.Globals
{
    public enum MahrDeviceType : byte
    {
        [EnumText("MarCator 1087 Ri")]
        MarCator_1087Ri = 1,
        [EnumText("MarCator 1087 BRi")]
        MarCator_1087BRi = 2,
        [EnumText("MarCator 1086 Ri")]
        MarCator_1086Ri = 3,
        [EnumText("MarCal 16 EWRi")]
        MarCal_xxEwRi = 4,
        [EnumText("Micromar 40 EWRi")]
        Micromar_40EwRi = 5,
    }
}
