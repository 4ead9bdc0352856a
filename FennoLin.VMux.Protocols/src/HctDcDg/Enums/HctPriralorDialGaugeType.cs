namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines the types of gauging machines supported by the VMux protocol.
    /// </summary>
    public enum HctPriralorDialGaugeType : int
    {
        /// <summary>
        /// The gauge has a measuring range of 1.25 mm (50 mils).
        /// </summary>
        DI125 = 0x01,

        /// <summary>
        /// The gauge has a measuring range of 2.50 mm (100 mils).
        /// </summary>
        DI250 = 0x02,

        /// <summary>
        /// The type of device is unknown to this instance.
        /// </summary>
        Unknown = 0xFF
    }
}
