using System;

namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Defines the state flags of a VMux measurement operation.
    /// </summary>
    [Flags]
    public enum MeasurementState : int
    {
        /// <summary>
        /// The operation is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The operation is valid and ok.
        /// </summary>
        Ok = 0x01,

        /// <summary>
        /// The operation did not complete yet.
        /// </summary>
        Ongoing = 0x02,

        /// <summary>
        /// The measurement is a repetition.
        /// </summary>
        Repetition = 0x04,

        /// <summary>
        ///  Indicates that measurement is on and gauge is active.
        /// </summary>
        Running = 0x08
    }
}
