/*
 * Sequence counter behaviours as single bits 1, 2 and 4; 0xFF means NotSupported.
 */
using FennoLin.VMux.Core.Attributes;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    public enum Behavior
    {
        SequenceCounter = 0x01,
        DoNotAskForRepetition = 0x02,
        HoldValue = 0x04,
        NotSupported = 0xFF
    }
}
