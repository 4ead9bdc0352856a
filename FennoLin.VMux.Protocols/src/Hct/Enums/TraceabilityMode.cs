/*
 * Traceability states: off 0, init 1, active 2, Unknown 0xFF.
 */
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum TraceabilityMode
    {
        Off = 0x00,
        Init = 0x01,
        Active = 0x02,
        Unknown = 0xFF
    }
}
