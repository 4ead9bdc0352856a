/*
 * Holds a single German error text: only one application instance may run.
 */
namespace FennoLin.VMux.Protocols.Globals
{
    [System.Serializable]
    public static class BootstrapperGlobals
    {
        public static string DoubleRunApplicationError = "Es kann nur eine Instanz von Valvanex VMux geöffnet werden!";
    }
}
