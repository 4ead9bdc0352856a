// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    /// <summary>
    /// HCT device class codes 0 to 5, with 0xFF marking a class that is not defined.
    /// </summary>
    public enum DeviceClassType
    {
        Generic = 0x00,
        TorqueWrench = 0x01,
        Caliper = 0x02,
        DialGauge = 0x03,
        TorqueTester = 0x04,
        MicroMeter = 0x05,
        NotDefined = 0xFF
    }
}
