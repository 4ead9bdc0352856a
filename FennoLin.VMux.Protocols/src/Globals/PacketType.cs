/*
 * Advertising packet kinds as the even codes 0, 2, 4 and 6.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public enum PacketType
    {
        ConnectableAdvertisement = 0,
        NonConnectableAdvertisement = 0x02,
        ScanResponse = 0x04,
        DiscoverableAdvertisement = 0x06
    }
}
