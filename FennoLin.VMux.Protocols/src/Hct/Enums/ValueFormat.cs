/*
 * Codes F0 to F5 whose values 0 to 5 equal the number in each name.
 */
using FennoLin.VMux.Core.Attributes;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum ValueFormat
    {
        F0 = 0x00,
        F1 = 0x01,
        F2 = 0x02,
        F3 = 0x03,
        F4 = 0x04,
        F5 = 0x05
    }
}
