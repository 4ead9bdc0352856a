namespace FennoLin.VMux.Protocols.Globals
{
    /// <summary>
    /// The TESA Twin port name and cap measurement request.
    /// </summary>
    public static class TesaTwinGlobals
    {
        public static string TesaTwinPortName = "TESA Twin";

        public static string TwinCapMeasurement = "?";
    }
}
