/*
 * Sylvac resolution settings as codes 0x00 to 0x06; zero is Undefined and 0x06 is Reserved.
 */
namespace FennoLin.VMux.Protocols.Sylvac.Enums
{
    public enum Resolution : int
    {
        Undefined = 0x00,

        Hundred = 0x01,

        Ten = 0x02,

        One = 0x03,

        PointOne = 0x04,

        PointZeroOne = 0x05,

        Reserved = 0x06
    }
}
