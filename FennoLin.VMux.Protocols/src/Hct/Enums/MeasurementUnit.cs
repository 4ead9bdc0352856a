/*
 * Units with EnumText labels: codes 1 to 6 are concrete units, 0xFE and 0xFF name unit systems,
 * and Unknown 0 shows as a single space. SetPointDataBlockEventArgs reads byte 31 into this type.
 */
using FennoLin.VMux.Core.Attributes;

namespace FennoLin.VMux.Protocols.Hct.Enums
{
    public enum MeasurementUnit
    {
        [EnumText(" ")]
        Unknown = 0x00,
        [EnumText("Nm")]
        Nm = 0x01,
        [EnumText("Ncm")]
        Ncm = 0x02,
        [EnumText("lbf.ft")]
        LbfFt = 0x03,
        [EnumText("lbf.inch")]
        LbfInch = 0x04,
        [EnumText("mm")]
        mm = 0x05,
        [EnumText("inch")]
        inch = 0x06,
        [EnumText("metric")]
        Metric = 0xFE,
        [EnumText("imperial")]
        Imperial = 0xFF
    }
}
