/*
 * HCT battery status codes 0 to 3, one member per value.
 */
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum BatteryStates
    {
        Ok = 0x00,
        CablePluggedIn = 0x01,
        State2 = 0x02,
        BatteryCharging = 0x03
    }
}
