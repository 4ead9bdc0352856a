namespace FennoLin.VMux.Protocols.Hct.Events
{
    /// <summary>
    /// Sequence counter behavior
    /// </summary>
    /// <seealso cref="FennoLin.VMux.Protocols.Hct.Events.HctMainEventArgs" />
    public class SequenceCounterBehaviorEventArgs : HctMainEventArgs
    {
        /// <summary>
        /// Gets a value indicating whether this instance is on.
        /// </summary>
        public bool IsOn => (DataArray[0] & 0x01) == 0x01;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceCounterBehaviorEventArgs"/> class.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        /// <param name="address">The address.</param>
        /// <param name="flag">The flag.</param>
        public SequenceCounterBehaviorEventArgs(byte[] dataArray, HctProtocolAddresses address, Enums.MessageFlag flag) : base(dataArray, address, flag)
        { }
    }
}
