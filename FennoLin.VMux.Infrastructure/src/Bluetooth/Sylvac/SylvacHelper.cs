/*
 * Converts a raw integer reading into a double, using the GATT presentation format's unit and
 * exponent together with the client's unit and decimal places. Lengths in meters are scaled to
 * millimeters or inches and rounded. Unitless, unknown and plane angle values come back unchanged.
 * Any other unit throws.
 */
using FennoLin.VMux.Protocols.BluetoothLowEnergy;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Sylvac;
using FennoLin.VMux.Protocols.Sylvac.Enums;
using System;


namespace FennoLin.VMux.Infrastructure.Bluetooth.Sylvac
{
    public static class SylvacHelper
    {
        public static double CalcMeasurement(int value, SylvacLiveParameter parameter, Windows.Devices.Bluetooth.GenericAttributeProfile.GattPresentationFormat format)
        {
            double result = value;

            var measureUnit = (GattUnit)format.Unit;
            // The format's exponent is read as a signed byte. For example, 250 becomes -6, which
            // scales the value to micrometers.
            int measureExponent = FixExponentValue(format.Exponent);
            var clientMeasureUnit = parameter.MeasurementUnit;
            int decimalPlaces = parameter.GetDecimalPlaces();

            switch (measureUnit)
            {
                case GattUnit.LengthInMeter:
                    // Client units other than MM or Inch leave the raw value unscaled.
                    switch (clientMeasureUnit)
                    {
                        case MeasurementUnit.MM:
                            // Example: a value of 12345 with exponent -6 is 0.012345 m. Dividing
                            // by 0.001 gives 12.345 mm before rounding.
                            result = Math.Round(value * Math.Pow(10, measureExponent) / 0.001, decimalPlaces);
                            break;
                        case MeasurementUnit.Inch:
                            result = Math.Round(value * Math.Pow(10, measureExponent) / 0.001 * MathGlobals.MillimeterToInch, decimalPlaces);
                            break;
                    }
                    break;
                case GattUnit.Unitless:
                case GattUnit.Unknown:
                case GattUnit.PlaneAngle:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            return result;
        }

        private static int FixExponentValue(int exponent)
        {
            // Byte values above 127 stand for negative exponents in two's complement, so 255 maps
            // to -1.
            if (exponent > 127)
            {
                return exponent - 256;
            }
            else
            {
                return exponent;
            }
        }
    }
}
