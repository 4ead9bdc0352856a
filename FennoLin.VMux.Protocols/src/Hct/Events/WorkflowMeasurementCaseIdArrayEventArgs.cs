namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// workflow measurement case id array
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class WorkflowMeasurementCaseIdArrayEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the array.
        /// </summary>
        public byte[] Array => DataArray;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowMeasurementCaseIdArrayEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public WorkflowMeasurementCaseIdArrayEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
