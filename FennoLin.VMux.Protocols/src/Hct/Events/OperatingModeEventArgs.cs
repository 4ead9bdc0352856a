namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// OperatingMode
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class OperatingModeEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the mode.
        /// </summary>
        public Enums.OperatingMode Mode => (Enums.OperatingMode)DataArray[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="OperatingModeEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public OperatingModeEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
