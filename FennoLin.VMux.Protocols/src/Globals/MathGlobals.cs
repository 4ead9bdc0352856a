/*
 * Constants: Pi to eight decimals and the millimetre-to-inch factor 1/25.4.
 */
using System;

namespace FennoLin.VMux.Protocols.Globals
{
    public static class MathGlobals
    {
        public const Double Pi = 3.14159265;
        public const Double MillimeterToInch = 0.0393700787401575;
    }
}
