/*
 * HCT subtype codes; GarantPlus is 3 here but 2 in Garant DeviceType, so never cast between them.
 */
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum DeviceSubType
    {
        GarantBasic = 0x01,
        PriralorBasic = 0x02,
        GarantPlus = 0x03,
        PriralorPlus = 0x04,
        Hazett = 0x05,
        Facom = 0x06,
        NotDefined = 0xFF
    }
}
