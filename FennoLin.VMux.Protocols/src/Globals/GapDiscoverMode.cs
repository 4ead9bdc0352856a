/*
 * Byte codes for GAP discovery: limited 0, general 1, all 2.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public enum GapDiscoverMode : byte
    {
        DiscoverLimited = 0,
        DiscoverGeneric = 1,
        DiscoverAll = 2
    }
}
