/*
 * Torque wrench model codes 1 to 6 in declaration order, with zero meaning Unknown.
 */
using FennoLin.VMux.Core.Attributes;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum HctTorqueWrenchType
    {
        Unknown = 0x00,
        TW012 = 0x01,
        TW030 = 0x02,
        TW050 = 0x03,
        TW100 = 0x04,
        TW200 = 0x05,
        TW340 = 0x06
    }
}
