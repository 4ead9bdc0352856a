namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// Event Args for measurement password
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasureCasePasswordEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the password.
        /// </summary>
        public string Password => BitConverter.ToUInt16(DataArray, 0).ToString("D4");

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasureCasePasswordEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasureCasePasswordEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
