namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines the types of gauging machines supported by the VMux protocol.
    /// </summary>
    public enum HctPriralorMicroMeterType : int
    {
        /// <summary>
        /// The gauge has a measuring range of 0.25 mm (0.01 inch).
        /// </summary>
        MM025 = 0x01,

        /// <summary>
        /// The gauge has a measuring range of 0.50 mm (0.02 inch).
        /// </summary>
        MM050 = 0x02,

        /// <summary>
        /// The gauge has a measuring range of 0.75 mm (0.03 inch).
        /// </summary>
        MM075 = 0x03,

        /// <summary>
        /// The gauge has a measuring range of 1.00 mm (0.04 inch).
        /// </summary>
        MM100 = 0x04,

        /// <summary>
        /// The type of device is unknown to this instance.
        /// </summary>
        Unknown = 0xFF
    }
}
