/*
 * String key for the device detail region, kept as one shared constant.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public static class RegionNames
    {
        public const string DEVICE_DETAIL_REGION = "DeviceDetailRegion";
    }
}
