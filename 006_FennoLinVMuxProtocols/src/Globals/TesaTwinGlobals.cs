namespace FennoLin.VMux.Protocols.Globals
{
    public static class TesaTwinGlobals
    {
        public static string TesaTwinPortName = "TESA Twin";

        public static string TwinCapMeasurement = "?";
    }
}
