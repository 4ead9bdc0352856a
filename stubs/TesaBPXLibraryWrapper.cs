// Stands in for TESA's BPX library wrapper (TesaBPXLibraryWrapper) with no TESA proxy port attached.
namespace TesaBPXLibraryWrapper
{
    /// <summary>
    /// The BPX library call that finds the proxy port.
    /// </summary>
    public static class TesaNativeFunctionsStatic
    {
        // Returns the number of the proxy port found, 0 when there is none.
        public static int BPX_FindPorxyPort(int startPort)
        {
            return 0;
        }
    }
}
