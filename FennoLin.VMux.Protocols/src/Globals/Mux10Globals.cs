namespace FennoLin.VMux.Protocols.Globals
{
    /// <summary>
    /// MUX 10 protocol globals.
    /// </summary>
    public static class Mux10Globals
    {
        /// <summary>
        /// Maximum number of channels allowed in Mux 10.
        /// </summary>
        public static uint MaxChannelsAllowed = 9;

        /// <summary>
        /// Minimum number of characters in the measurement string.
        /// </summary>
        public static int MeasurementOutputLength = 8;

        /// <summary>
        /// Read the program message.
        /// </summary>
        public static string ProgrammersMessage = "!";
        /// <summary>
        /// Read from first and second channels based on the setup.
        /// </summary>
        public static string ReadFirstAndSecondChannel = "B";
        /// <summary>
        /// Disable channel
        /// </summary>
        public static string DisableChannel = "D";
        /// <summary>
        /// Enable Channel
        /// </summary>
        public static string EnableChannel = "E";
        /// <summary>
        /// Get Software info
        /// </summary>
        public static string SoftwareInformation = "I";

        /// <summary>
        /// Two digits, the letter "A", then a signed decimal. For example "01A+1.234".
        /// </summary>
        public static string RegexMeasureKey = @"^\d{2}A[\+\-]\d{1,6}[\,\.]\d{1,6}$";
        /// <summary>
        /// Any reply that starts with three digits is treated as an error code. The 911 and 912
        /// strings below are two such codes.
        /// </summary>
        public static string RegexErrorKey = @"^\d{3}";
        public static string DataFormatCommonErrorString = "912";
        public static string TimeoutCommonString = "911";
    }
}
