/*
 * Connection types: Off 0, Hid 1, App 2, and 0xFF for Unknown.
 */
using FennoLin.VMux.Core.Attributes;

// ReSharper disable InconsistentNaming
namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    public enum ConnectionType
    {
        Off = 0x00,
        Hid = 0x01,
        App = 0x02,
        Unknown = 0xFF
    }
}
