namespace FennoLin.VMux.Protocols.Globals
{
    /// <summary>
    /// Holds common values used for MAHR protocol.
    /// </summary>
    public static class MahrGlobals
    {
        /// <summary>
        /// Binary value for encryption key.
        /// </summary>
        public static byte[] NetWorkKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Binary value for request measurement.
        /// 0x00,0x02,0x3F,0x00,0x00,0x00,0x00,0x00
        /// </summary>
        public static byte[] RequestBytes = { 0x00, 0x02, 0x3F, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Heart beat command.
        /// 0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00
        /// </summary>
        public static byte[] AliveBytes = new byte[8];

        /// <summary>
        /// Use to find the serialport.
        /// </summary>
        public static string PortName = "i-Stick";

        /// <summary>
        /// This is a response timeout, presumably in milliseconds.
        /// </summary>
        public static uint ResponseWaitTime = 500;
        public const string MahrDeviceView = "MahrView";
        public const string MahrChannelView = "MahrChannelView";
    }
}
