namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System.Text;

    /// <summary>
    /// WorkflowName
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class WorkflowNameEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name => Encoding.ASCII.GetString(DataArray);

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowNameEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public WorkflowNameEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
