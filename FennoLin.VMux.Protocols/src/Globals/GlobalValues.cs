using FennoLin.VMux.Core.Enums;

namespace FennoLin.VMux.Protocols.Globals
{
    /// <summary>
    /// Default port and channel values.
    /// </summary>
    public static class GlobalValues
    {
        public static int DataBits = 8;
        public static int DataBaud = 9600;
        public static int ReadTimeOut = 500;
        public static int WriteTimeOut = 500;
        public static ChannelFreq DefaultChannelFreq = ChannelFreq.Ch01;
        public static EcoMode DefaultEcoMode = EcoMode.No;
        public static Unit DefaultMeasureUnit = Unit.Millimeter;
    }
}
