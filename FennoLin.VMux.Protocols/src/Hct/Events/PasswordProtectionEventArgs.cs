namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// PasswordProtection
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class PasswordProtectionEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets a value indicating whether this instance is protected.
        /// </summary>
        public bool IsProtected => (DataArray[0] & 0x01) == 0x01;

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordProtectionEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public PasswordProtectionEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
