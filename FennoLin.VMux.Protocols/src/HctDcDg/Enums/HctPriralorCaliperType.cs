/*
 * Caliper model codes 1 to 3, with 0xFF for UnKnown; zero has no member.
 */
using FennoLin.VMux.Core.Attributes;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    public enum HctPriralorCaliperType
    {
        DC150 = 1,
        DC200 = 2,
        DC300 = 3,
        UnKnown = 0xFF
    }
}
