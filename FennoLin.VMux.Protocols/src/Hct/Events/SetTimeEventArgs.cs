namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// set time
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class SetTimeEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the time.
        /// </summary>
        public string Time => $"{DataArray[0]:D2}:{DataArray[1]:D2}:{DataArray[2]:D2}";

        /// <summary>
        /// Initializes a new instance of the <see cref="SetTimeEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public SetTimeEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }

}
