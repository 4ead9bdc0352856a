namespace FennoLin.VMux.Protocols.Sylvac.Enums
{
    /// <summary>
    /// Enumerates the device information commands available on a Sylvac gauge.
    /// </summary>
    public enum DeviceInformationCommands : int
    {
        /// <summary>
        /// Request the current gauge measurement value.
        /// </summary>
        Measurement,

        /// <summary>
        /// Request the serial number of the Sylvac gauge.
        /// </summary>
        SerialNumber,

        /// <summary>
        /// Request the identification number of the Sylvac gauge.
        /// </summary>
        Id,

        /// <summary>
        /// Request the software version of the Sylvac gauge.
        /// </summary>
        Version,

        /// <summary>
        /// Members carry no explicit values, so each takes its position: Num is 4 and AskUnit is
        /// 15. Inserting or reordering a member shifts every later value.
        /// </summary>
        Num,

        Battery,

        VBattery,

        Art,

        PBattery,

        APar,

        ABlink,

        BlinkOn,

        BlinkOff,

        AskEcho,

        AskEco,

        AskUnit
    }
}
