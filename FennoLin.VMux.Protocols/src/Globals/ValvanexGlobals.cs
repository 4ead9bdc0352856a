/*
 * Holds the Valvanex config view key and the default name "Valvanex".
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public static class ValvanexGlobals
    {
        public static string ValvanexConfigView = "ValvanexConfigView";

        public static string ValvanexDefaultName = "Valvanex";
    }
}
