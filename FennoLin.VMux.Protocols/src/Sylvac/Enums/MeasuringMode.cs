/*
 * Sylvac measuring modes as codes 0x00 to 0x03, with Undefined at zero.
 */
namespace FennoLin.VMux.Protocols.Sylvac.Enums
{
    public enum MeasuringMode : int
    {
        Undefined = 0x00,

        Minimum = 0x01,

        Maximum = 0x02,

        DeltaTir = 0x03
    }
}
