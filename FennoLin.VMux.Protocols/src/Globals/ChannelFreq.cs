/*
 * Three labelled channels whose byte values 3, 39 and 75 differ from their display numbers.
 */
using FennoLin.VMux.Core.Attributes;

namespace FennoLin.VMux.Protocols.Globals
{
    public enum ChannelFreq : byte
    {
        [EnumText("Ch 01")]
        Ch01 = 3,
        [EnumText("Ch 02")]
        Ch02 = 39,
        [EnumText("Ch 03")]
        Ch03 = 75
    }
}
