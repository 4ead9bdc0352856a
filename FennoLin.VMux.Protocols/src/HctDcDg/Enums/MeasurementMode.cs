namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines the measurement modes supported by the VMux protocol.
    /// </summary>
    public enum MeasurementMode : int
    {
        /// <summary>
        /// The indicating measurement mode.
        /// </summary>
        Indicating,

        /// <summary>
        /// The minimum measurement mode.
        /// </summary>
        Min,

        /// <summary>
        /// The maximum measurement mode.
        /// </summary>
        Max,

        /// <summary>
        /// The delta measurement mode.
        /// </summary>
        Delta,

        /// <summary>
        /// The tolerance measurement mode.
        /// </summary>
        Tolerance,

        /// <summary>
        /// The tolerance measurement mode with a nominal value.
        /// </summary>
        ToleranceNominal = 8,

        /// <summary>
        /// An unknown measurement mode.
        /// </summary>
        Unknown = 255
    }
}
