/*
 * Battery codes; 1 means Charging here but CablePluggedIn in Hct BatteryStates.
 */
using FennoLin.VMux.Core.Attributes;

namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    public enum BatteryState
    {
        Ok = 0x00,
        Charging = 0x01,
        CableConnected = 0x02,
        Unknown = 0xFF
    }
}
