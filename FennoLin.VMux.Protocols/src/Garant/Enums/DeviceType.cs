/*
 * Codes for the Garant device models, with zero meaning Unknown.
 */
namespace FennoLin.VMux.Protocols.Garant.Enums
{
    public enum DeviceType
    {
        Unknown = 0x00,
        GarantBasic = 0x01,
        GarantPlus = 0x02,
        PriralorBasic = 0x03,
        PriralorPlus = 0x04
    }
}
