namespace FennoLin.VMux.Protocols.Testo.Enums
{
    /// <summary>
    /// Enumerates the message types of the Testo protocol.
    /// </summary>
    public enum MessageType : int
    {
        /// <summary>
        /// A message containing the air temperature value.
        /// </summary>
        AirTemperature = 0x4D04,

        /// <summary>
        /// A message containing the surface temperature value.
        /// </summary>
        SurfaceTemperature = 0x7D05,

        /// <summary>
        /// A message containing the actual temperature value.
        /// </summary>
        Temperature = 0xE106,

        /// <summary>
        /// A message containing the button click information.
        /// </summary>
        ButtonClick = 0x2D06,

        /// <summary>
        /// A message containing the humidity value.
        /// </summary>
        Humidity = 0xA506,

        /// <summary>
        /// A message containing the battery level information.
        /// </summary>
        BatteryLevel = 0x1D07,

        /// <summary>
        /// A message meant as response for a connection.
        /// </summary>
        MainFirstConnectionResponse = 0xAC01
    }
}
