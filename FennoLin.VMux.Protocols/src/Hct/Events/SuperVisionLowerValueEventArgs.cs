namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// SuperVisionLowerValue
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class SuperVisionLowerValueEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the value.
        /// </summary>
        public int Value => BitConverter.ToInt32(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="SuperVisionLowerValueEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public SuperVisionLowerValueEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
