/*
 * Holds one string, the application name, kept as an error caption.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    public static class DialogserviceGlobals
    {
        public static string ErrorCaptionString = "Valvanex VMux";
    }
}
