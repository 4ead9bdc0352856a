/*
 * Supported BLE features as single bits 1, 2 and 4, with zero meaning Unknown.
 */
using FennoLin.VMux.Core.Attributes;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    public enum BleFeatures
    {
        Unknown = 0x00,
        Traceability = 0x01,
        MeasurementGroup = 0x02,
        DeviceCalibration = 0x04
    }
}
