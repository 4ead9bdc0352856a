namespace FennoLin.VMux.Protocols.HctDcDg.Enums
{
    /// <summary>
    /// Zero means no error; device faults take small values, while 254 and 255 cover unsupported
    /// requests and faults without a specific cause.
    /// </summary>
    public enum TemporaryDeviceError : int
    {
        /// <summary>
        /// The device has no issues.
        /// </summary>
        Ok = 0,

        /// <summary>
        /// The device has lost its reference position.
        /// </summary>
        ReferenceLost = 1,

        /// <summary>
        /// The device has sensor issues.
        /// </summary>
        SensorError = 2,

        /// <summary>
        /// The requested functionality is not supported by the device.
        /// </summary>
        NotSupported = 254,

        /// <summary>
        /// The device has an unspecific error.
        /// </summary>
        UnspecificError = 255
    }
}
