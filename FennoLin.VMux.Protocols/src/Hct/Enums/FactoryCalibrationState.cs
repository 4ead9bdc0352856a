/*
 * Single-bit states shifted one place from Garant DeviceState: Overload is 2 here but 1 there,
 * Locked 8 against 4; NotOk is 0, Unknown 0xFF.
 */
using FennoLin.VMux.Core.Attributes;

namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum FactoryCalibrationState
    {
        [EnumText("not Ok")]
        NotOk = 0,
        [EnumText("Ok")]
        Ok = 1,
        [EnumText("overload")]
        Overload = 2,
        [EnumText("recalibration necessery")]
        RecalibrationNecessary = 4,
        [EnumText("locked")]
        Locked = 8,
        [EnumText("Unknown")]
        Unknown = 0xff
    }
}
