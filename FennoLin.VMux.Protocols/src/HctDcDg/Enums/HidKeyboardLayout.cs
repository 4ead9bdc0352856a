namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines the supported keyboard layouts for the VMux protocol.
    /// </summary>
    public enum HidKeyboardLayout : int
    {
        /// <summary>
        /// Zero marks an unset layout; the named layouts run from 0x01 to 0x05.
        /// </summary>
        Unknown = 0x00,

        En = 0x01,

        De = 0x02,

        Fr = 0x03,

        It = 0x04,

        Es = 0x05
    }
}
