using System;
using System.Linq;

namespace FennoLin.VMux.Protocols.Globals
{
    /// <summary>
    /// Mux 50 controler protocol related globals.
    /// </summary>
    public static class Mux50Globals
    {
        /// <summary>
        /// maximum number of channels allowed.
        /// </summary>
        public static uint MaxChannelsAllowed = 9;

        /// <summary>
        /// Measurement length.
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
        /// A single-digit channel, because this device has at most 9 channels.
        /// </summary>
        public static string RegexMeasureKey = @"^\d{1} MW [\+\-]\d{1,6}[\,\.]\d{1,6} (inch|mm) *$";
        /// <summary>
        /// The dot is unescaped here, just as in Dmx16Globals.
        /// </summary>
        public static string RegexErrorKey = @"^\d{1} (TO|MT) 999999.99 (inch|mm) *$";
        
        /// <summary>
        /// This is the same padded timeout text as Dmx16Globals.TimeOutTemplateString.
        /// </summary>
        public static string TimeoutString = "TO 999999.99 mm    ";
    }
}
