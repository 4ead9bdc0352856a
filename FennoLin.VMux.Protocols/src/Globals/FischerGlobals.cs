/*
 * Fischer view key plus a measure pattern with optional sign and decimals.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public static class FischerGlobals
    {
        public static string RegexMeasureKey = @"[\+\-]?\d{1,6}[\,\.]?\d{0,6}$";

        public static string FischerView = "FischerView";
    }
}
