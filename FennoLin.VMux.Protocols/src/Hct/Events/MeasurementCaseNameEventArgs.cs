namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System.Text;

    /// <summary>
    /// measurement case name
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementCaseNameEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the case name.
        /// </summary>
        public string CaseName => Encoding.ASCII.GetString(DataArray);

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementCaseNameEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementCaseNameEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
