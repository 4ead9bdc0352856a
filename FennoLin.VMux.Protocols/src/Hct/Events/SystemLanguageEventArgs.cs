namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// SystemLanguage
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class SystemLanguageEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the language.
        /// </summary>
        public Enums.SystemLanguage Language => (Enums.SystemLanguage)DataArray[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemLanguageEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public SystemLanguageEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
