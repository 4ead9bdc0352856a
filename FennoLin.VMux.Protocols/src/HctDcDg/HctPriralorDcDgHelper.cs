/*
 * Converts a raw integer reading in ohms to kilo- or megaohms and rounds it to the number of
 * decimals given by the format.
 */
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using System;

namespace FennoLin.VMux.Protocols.HctDcDg
{
    public static class HctPriralorDcDgHelper
    {
        public static double CalcMeasurement(int measureValue, Unit unit, ValueFormat format)
        {
            double output = measureValue;
            switch (unit)
            {
                case Unit.KiloOhms:
                    // The format's integer value is the decimal count, for example 1500 becomes
                    // 1.5 kΩ.
                    output = Math.Round(measureValue * 0.001, (int)format);
                    break;
                case Unit.MegaOhms:
                    output = Math.Round(measureValue * 0.000001, (int)format);
                    break;
                // Any other unit returns the raw value unscaled and unrounded.
                default: // Unit.Ohms
                    // Nothing do to.
                    break;
            }
            return output;
        }
    }
}
