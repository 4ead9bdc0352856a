// Stands in for FTDI's D2XX .NET wrapper (FTD2XX_NET.FTDI) with no FTDI device plugged in: it lists none and opens none.
namespace FTD2XX_NET
{
    /// <summary>
    /// An FTDI D2XX device; none is attached.
    /// </summary>
    public class FTDI
    {
        /// <summary>
        /// Results of the D2XX calls.
        /// </summary>
        public enum FT_STATUS
        {
            FT_OK,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED
        }

        /// <summary>
        /// Flow control values.
        /// </summary>
        public class FT_FLOW_CONTROL
        {
            public const ushort FT_FLOW_NONE = 0x0000;
        }

        /// <summary>
        /// Stop bit values.
        /// </summary>
        public class FT_STOP_BITS
        {
            public const byte FT_STOP_BITS_1 = 0x00;
        }

        /// <summary>
        /// Parity values.
        /// </summary>
        public class FT_PARITY
        {
            public const byte FT_PARITY_NONE = 0x00;
        }

        /// <summary>
        /// One listed FTDI device.
        /// </summary>
        public class FT_DEVICE_INFO_NODE
        {
            public string Description;
        }

        // No device is attached, so the list stays empty.
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetCharacters(byte EventChar, bool EventCharEnable, byte ErrorChar, bool ErrorCharEnable)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }
    }
}
