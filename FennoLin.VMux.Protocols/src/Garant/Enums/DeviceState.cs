/*
 * Garant device status codes; the three faults are distinct single bits.
 */
namespace FennoLin.VMux.Protocols.Garant.Enums
{
    public enum DeviceState
    {
        Ok = 0x00,
        Overload = 0x01,
        NeedsRecalibration = 0x02,
        Locked = 0x04,
        Unknown = 0xFF
    }
}
