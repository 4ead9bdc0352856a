namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines the decimal separators supported by the VMux protocol.
    /// </summary>
    public enum HidNumberSeparator : int
    {
        /// <summary>
        /// Use the comma sign (,).
        /// </summary>
        Comma = 0x2C,

        /// <summary>
        /// Use the dot sign (.).
        /// </summary>
        Dot = 0x2E,

        /// <summary>
        /// An unknown number separator.
        /// </summary>
        Unknown = 0xFF
    }
}
