namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines the measurement start conditions supported by the VMux protocol.
    /// </summary>
    public enum MeasurementStartCondition : int
    {
        /// <summary>
        /// No measurement allowed.
        /// </summary>
        Stop = 0,

        /// <summary>
        /// Start measurement on tool.
        /// </summary>
        StartOnTool,

        /// <summary>
        /// External start signal required.
        /// </summary>
        StartExternal,

        /// <summary>
        /// Snapshot with or without external start signal.
        /// </summary>
        SnapShot,

        /// <summary>
        /// Zero reset and snapshot (without external start signal).
        /// </summary>
        SetToZero,

        /// <summary>
        /// Preset a value to the gauge and snapshot.
        /// </summary>
        SetToPreset,

        /// <summary>
        /// The automatic mode.
        /// </summary>
        Automatic = 255,

        /// <summary>
        /// The measurement start condition is unknown.
        /// </summary>
        Unknown = 254
    }
}
