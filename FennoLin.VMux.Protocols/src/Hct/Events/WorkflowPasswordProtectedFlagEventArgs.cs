namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// Workflow password protected
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class WorkflowPasswordProtectedFlagEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets a value indicating whether this instance is protected.
        /// </summary>
        public bool IsProtected => (DataArray[0] & 0x01) == 0x01;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowPasswordProtectedFlagEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public WorkflowPasswordProtectedFlagEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
