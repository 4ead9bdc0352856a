namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// TraceabilityMode
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class TraceabilityModeEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the traceability.
        /// </summary>
        public Enums.TraceabilityMode Traceability => (Enums.TraceabilityMode)DataArray[0];

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceabilityModeEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public TraceabilityModeEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
