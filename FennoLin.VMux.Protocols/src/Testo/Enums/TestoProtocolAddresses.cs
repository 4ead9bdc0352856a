namespace FennoLin.VMux.Protocols.Testo.Enums
{
    /// <summary>
    /// Defines the different addresses of the Testo application layer protocol.
    /// </summary>
    public enum TestoProtocolAddresses : int
    {
        /// <summary>
        /// The address has not been defined yet.
        /// </summary>
        NotDefined = 0x00,

        /// <summary>
        /// The address is of type response message.
        /// </summary>
        ResponseMessage = 0x07,

        /// <summary>
        /// The address is of type payload message type.
        /// </summary>
        PayloadMessage = 0x10
    }
}
