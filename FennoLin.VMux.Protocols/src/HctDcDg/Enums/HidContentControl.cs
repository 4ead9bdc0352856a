using System;

namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines whether to send or not each of these segments.
    /// </summary>
    [Flags]
    public enum HidContentControl : int
    {
        /// <summary>
        /// The sign of the measurement.
        /// </summary>
        Sign = 0x01,

        /// <summary>
        /// The unit (metric - "mm" or imperial - "in.").
        /// </summary>
        Unit = 0x02,

        /// <summary>
        /// The identifier column on the configuration page.
        /// </summary>
        Id = 0x04,

        /// <summary>
        /// The sequence number of the measurement.
        /// </summary>
        SequenceNumber = 0x08,

        /// <summary>
        /// The channel number associated with the measurement.
        /// </summary>
        ChannelNumber = 0x10,

        /// <summary>
        /// The serial number of the connected gauge.
        /// </summary>
        SerialNumber = 0x20,

        /// <summary>
        /// An unknown content flag.
        /// </summary>
        Unknown = 0xFF
    }
}
