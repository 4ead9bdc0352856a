/*
 * Bluetooth LE address kind as a signed byte: public 0, random 1.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public enum AddressType : sbyte
    {
        Public = 0,
        Random = 1,
    }
}
