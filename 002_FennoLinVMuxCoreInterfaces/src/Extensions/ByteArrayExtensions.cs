using System;

namespace FennoLin.VMux.Core.Extensions
{
    public static class ByteArrayExtensions
    {
        public static string ByteArrayToHexString(this byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }
    }
}
