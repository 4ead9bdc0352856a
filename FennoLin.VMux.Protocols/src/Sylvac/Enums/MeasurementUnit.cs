/*
 * Measurement units for the Sylvac protocol, as int codes 0x00 to 0x07, with Undefined at zero.
 */
namespace FennoLin.VMux.Protocols.Sylvac.Enums
{
    public enum MeasurementUnit : int
    {
        Undefined = 0x00,

        MM = 0x01,

        Inch = 0x02,

        Reserved = 0x03,

        Radians = 0x04,

        Degrees = 0x05,

        DegreesMinutes = 0x06,

        Reserved2 = 0x07
    }
}
