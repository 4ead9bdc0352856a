namespace FennoLin.VMux.Protocols.Hct.Events
{
    using System;

    /// <summary>
    /// Measurement lifetime counter
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class MeasurementLifetimeCounterEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets the count.
        /// </summary>
        public int Count => BitConverter.ToInt32(DataArray, 0);

        /// <summary>
        /// Initializes a new instance of the <see cref="MeasurementLifetimeCounterEventArgs"/> class.
        /// </summary>
        /// <param name="lifetimeArray">The lifetime array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public MeasurementLifetimeCounterEventArgs(byte[] lifetimeArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(lifetimeArray, address, flag)
        { }
    }
}
