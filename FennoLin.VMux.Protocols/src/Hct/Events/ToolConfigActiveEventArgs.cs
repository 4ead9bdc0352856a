namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// ToolConfigActive
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class ToolConfigActiveEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets a value indicating whether this instance is active.
        /// </summary>
        public bool IsActive => DataArray[0] == 0x01;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolConfigActiveEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public ToolConfigActiveEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
