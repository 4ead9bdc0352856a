namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// SetDate
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class SetDateEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the date.
        /// </summary>
        public string Date => $"{DataArray[0]:D2}.{DataArray[1]:D2}.{DataArray[2]:D2}{DataArray[3]:D2}";

        /// <summary>
        /// Initializes a new instance of the <see cref="SetDateEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public SetDateEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
