using System;

namespace FennoLin.VMux.Protocols.Globals
{
    /// <summary>
    /// Dmx16 globals make use to all the values required for DMX 16 protocol and for message handling.
    /// </summary>
    public static class Dmx16Globals
    {
        /// <summary>
        /// Maximum number of channels allowed.
        /// </summary>
        public static uint MaxChannelsAllowed = 99;

        /// <summary>
        /// Total length of measuremnet, inclusive the minus/plus signs.
        /// </summary>
        public static int MeasurementOutputLength = 8;

        /// <summary>
        /// Disabe Channel from global scan mode.
        /// </summary>
        public static string DisableChannel = "D";
        /// <summary>
        /// Enable Channel for global scan mode.
        /// </summary>
        public static string EnableChannel = "E";
        /// <summary>
        /// Enable Footswtiche pedal.
        /// </summary>
        public static string FootSwitchEnable = "L";
        /// <summary>
        /// Disable Footswitche pedal.
        /// </summary>
        public static string FootSwitchDisable = "O";
        /// <summary>
        /// String to read the Version of Software.
        /// </summary>
        public static string SoftwareInformation = "I";
        /// <summary>
        /// Command to reset the controller to native state.
        /// </summary>
        public static string Reset = $"{'\u0003'}";

        /// <summary>
        /// The channel may have a leading space and one or two digits, and trailing spaces are
        /// allowed. For example " 5 MW -0.123 mm  ".
        /// </summary>
        public static string RegexMeasureKey = @"^ ?\d{1,2} MW [\+\-]\d{1,6}(\,|\.)\d{1,6} (inch|mm) *$";
        /// <summary>
        /// The dot in "999999.99" is unescaped, so it matches any character.
        /// </summary>
        public static string RegexErrorKey = @"^ ?\d{1,2} (TO|MT) 999999.99 (inch|mm) *$";
        
        /// <summary>
        /// The trailing spaces pad the text to the fixed reply width that the patterns above
        /// accept.
        /// </summary>
        public static string TimeOutTemplateString = "TO 999999.99 mm    ";
    }
}
