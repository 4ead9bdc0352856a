/*
 * Groups the EuroMux command letters, reply patterns and view keys; the all-channel commands are
 * the single-channel letters D and E followed by 00, the same 00 that GetAllMeasurements holds.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    /// <summary>
    /// Stores all the global values for Valvanex/Euromux VMux protocol.
    /// </summary>
    public static class EuroMuxGlobals
    {
        /// <summary>
        /// Maximum number of channels acceptable.
        /// </summary>
        public static uint MaxChannelsAllowed = 99;

        public static int MeasurementLength = 8;

        public static string DisableLoad = "O";
        public static string EnableLoad = "L";

        public static string DisableAllChannels = "D00";
        public static string EnableAllChannels = "E00";

        public static string EnableChannel = "E";
        public static string DisableChannel = "D";
        public static string MinorSoftwareInformation = "i";
        public static string MajorSoftwareInformation = "I";
        public static string ResetSoftware = $"{'\u0003'}";
        public static string FootSwitchCheck = "F";
        public static string GetAllMeasurements = "00";

        /// <summary>
        /// Matches a whole reply line: two channel digits, MW, a space, then a signed value with
        /// 1–6 digits on each side of a comma or point, e.g. 03MW +12,345.
        /// </summary>
        public static string RegexMeasureKey = @"^\d{2}MW [\+\-]\d{1,6}[\,\.]\d{1,6}$";
        public static string RegexTimeOutKey = @"^TO 999999[\.\,]99 mm$";
        /// <summary>
        /// Same as RegexTimeOutKey but with a two-digit channel prefix required, e.g. 05TO
        /// 999999.99 mm.
        /// </summary>
        public static string RegexTimeOutKeyWithChannel = @"^\d{2}TO 999999[\.\,]99 mm$";

        public static string ValvanexMuxView = "ValvanexView";

        public static string ValvanexDeviceFactoryView = "IValvanexDeviceFactoryView";

        public static string EuroMuxTimeOutString = "TO 999999.99 mm";
    }
}
