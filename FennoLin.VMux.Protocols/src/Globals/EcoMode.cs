/*
 * Two-value ushort setting, No 0x2000 and Yes 0x4000; each member carries a description key into
 * EcoModeEnumResources, and the enum is bound to EnumDescriptionTypeConverter for conversion.
 */
using System.ComponentModel;
using FennoLin.VMux.Core.Attributes;
using FennoLin.VMux.Core.Converter;
using FennoLin.VMux.Protocols.Resources;

namespace FennoLin.VMux.Protocols.Globals
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum EcoMode : ushort
    {
        [LocalizedDescription(nameof(EcoModeEnumResources.No), typeof(EcoModeEnumResources))]
        No = 0x2000,
        [LocalizedDescription(nameof(EcoModeEnumResources.Yes), typeof(EcoModeEnumResources))]
        Yes = 0x4000
    }
}
