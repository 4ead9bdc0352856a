/*
 * Holds view keys and a USB value pattern: optional sign, 1–6 digits, optional separator and
 * decimals.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public static class PeterHirtGlobals
    {
        public const string PeterHirtDeviceView = "PeterHirtDeviceView";
        public const string PeterHirtDeviceConfigView = "PeterHirtDeviceConfigView";

        /* USB Measurement key */
        public static string RegexUsbMeasureKey = @"[\+\-]?\d{1,6}[\,\.]?\d{0,6}$";
    }
}
