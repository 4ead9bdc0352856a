namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines the single character to separate the measurement segments.
    /// </summary>
    public enum HidValueDataSetSeparator : int
    {
        /// <summary>
        /// The 'tab' character.
        /// </summary>
        Tab = 0x09,

        /// <summary>
        /// The 'enter' character.
        /// </summary>
        Enter = 0x0A,

        /// <summary>
        /// The 'right' character.
        /// </summary>
        Right = 0xB1,

        /// <summary>
        /// The 'left' character.
        /// </summary>
        Left = 0xB2,

        /// <summary>
        /// The 'down' character.
        /// </summary>
        Down = 0xB3,

        /// <summary>
        /// The 'up' character.
        /// </summary>
        Up = 0xB4,

        /// <summary>
        /// An unknown value dataset separator.
        /// </summary>
        Unknown = 0xFF
    }
}
