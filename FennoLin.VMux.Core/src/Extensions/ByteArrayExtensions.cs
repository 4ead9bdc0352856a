using System;

namespace FennoLin.VMux.Core.Extensions
{
    /// <summary>
    /// Writes a byte array as a hex string.
    /// </summary>
    public static class ByteArrayExtensions
    {
        public static string ByteArrayToHexString(this byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }
    }
}
