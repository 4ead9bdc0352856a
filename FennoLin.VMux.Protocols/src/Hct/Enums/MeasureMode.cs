/*
 * Measuring modes of HCT torque tools as one-byte codes, 0 to 4 plus 0xFF for UnKnown, which
 * SetPointDataBlockEventArgs reads from byte 1 and also returns for short messages. Each member
 * names a key in MeasureModeResources through LocalizedDescription and the enum is bound to
 * EnumDescriptionTypeConverter; because the key is given with nameof, a renamed or removed
 * resource entry fails at compile time rather than at display time.
 */
using System.ComponentModel;
using FennoLin.VMux.Core.Attributes;
using FennoLin.VMux.Core.Converter;
using FennoLin.VMux.Protocols.Hct.Resources;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.Hct.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum MeasureMode
    {
        [LocalizedDescription(nameof(MeasureModeResources.TorqueIndicating), typeof(MeasureModeResources))]
        TorqueIndicating = 0x00,
        [LocalizedDescription(nameof(MeasureModeResources.TorqueTriggeringNoSupervision), typeof(MeasureModeResources))]
        TorqueTriggeringNoSupervision = 0x01,
        [LocalizedDescription(nameof(MeasureModeResources.TorqueTriggeringWithAngleSupervision), typeof(MeasureModeResources))]
        TorqueTriggeringWithAngleSupervision = 0x02,
        [LocalizedDescription(nameof(MeasureModeResources.AngleNoSupervision), typeof(MeasureModeResources))]
        AngleNoSupervision = 0x03,
        [LocalizedDescription(nameof(MeasureModeResources.AngleWithTorqueSupervision), typeof(MeasureModeResources))]
        AngleWithTorqueSupervision = 0x04,
        [LocalizedDescription(nameof(MeasureModeResources.UnKnown), typeof(MeasureModeResources))]
        UnKnown = 0xFF
    }
}
