namespace FennoLin.VMux.Protocols.VMux.Enums
{
    /// <summary>
    /// Enumerates the message types of the VMux radian protocol.
    /// </summary>
    public enum MessageType : int
    {
        /// <summary>
        /// Values are implicit from zero, so MajorInformation is 0 and UnknownMessage is 13;
        /// reordering members changes every later value.
        /// </summary>
        MajorInformation,
        MinorInformation,
        DisableChannel,
        DisableAllChannels,
        EnableChannel,
        EnableAllChannels,
        GetMeasurement,
        GetAllMeasurements,
        DisableLoadButton,
        EnableLoadButton,
        Reset,
        FootSwitchCheck,
        GetMeasurementsOfFirstTwoChannels,
        UnknownMessage
    }
}
