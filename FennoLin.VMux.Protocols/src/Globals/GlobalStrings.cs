namespace FennoLin.VMux.Protocols.Globals
{
    /// <summary>
    /// Global strings for the protocol.
    /// </summary>
    public static class GlobalStrings
    {
        /// <summary>
        /// String Carrige return '\r'.
        /// </summary>
        public static string Cr = "\r";
        /// <summary>
        /// String Carriage return and line feed '\r\n'.
        /// </summary>
        public static string CrLf = "\r\n";
        /// <summary>
        /// String contains the binary resource name of  devicecollection.
        /// </summary>
        public static string Devices = "DeviceCollection1051.xml";
        /// <summary>
        /// Name of the meterologic, self defined device name.
        /// </summary>
        public static string SelfDefinedDeviceName = "Selbstdefinierbar";

        /// <summary>
        /// Pedal request string.
        /// </summary>
        public static string FootSwitchGetMeasurement = "00";

        /// <summary>
        /// Time out string for invalid messages.
        /// </summary>
        public static string InvalidMessageString = "TO 999999.99 mm";

        /// <summary>
        /// Time out string for channel.
        /// </summary>
        public static string ChannelTimeOutString = "MW -999.999";

        /// <summary>
        /// If not of the above two, then show this string.
        /// </summary>
        public static string NoValidData = "no valid data";

        //Version Info
        public static string MajorVersion = "VALVANEX V3.0";

        public static string HyphenSpaced = " - ";
        public static string ProductNameValvanex = "EuroMux";
        public static string ManufacturerNameValvanex = "Valvanex";
        public static string ProductNameTesaTwin = "TWIN STATION";
        public static string ManufacturerNameTesaTwin = "TESA";
    }
}
