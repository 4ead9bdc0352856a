/*
 * Picks a ValueFormat for torque values from the wrench type and measurement unit. TW012, TW030
 * and TW050 give F2 for Nm and LbfFt and F1 for LbfInch. TW100, TW200 and TW340 give F1 for Nm and
 * LbfFt and F0 for LbfInch. Other named units, and the Unknown wrench type, keep the F0 default.
 * Integer values that match no enum member throw ArgumentOutOfRangeException.
 */
using System;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Hct
{
    /// <summary>
    /// Has no fields, so a single instance can serve any number of lookups.
    /// </summary>
    public class ValueFormatHelper
    {
        public ValueFormat GetValueFormatByWrenchTypeAndUnit(HctTorqueWrenchType wrenchType, MeasurementUnit unit)
        {
            // F0 is the result for Unknown, Ncm, Metric and Imperial units and for the Unknown
            // wrench type, since those cases leave it unchanged. For example, TW050 with LbfInch
            // gives F1, while TW050 with Ncm gives F0.
            ValueFormat format = ValueFormat.F0;
            switch (wrenchType)
            {
                case HctTorqueWrenchType.TW012:
                case HctTorqueWrenchType.TW030:
                case HctTorqueWrenchType.TW050:
                    switch (unit)
                    {
                        case MeasurementUnit.Nm:
                            format = ValueFormat.F2;
                            break;
                        case MeasurementUnit.LbfFt:
                            format = ValueFormat.F2;
                            break;
                        case MeasurementUnit.LbfInch:
                            format = ValueFormat.F1;
                            break;
                        case MeasurementUnit.Unknown:
                            break;
                        case MeasurementUnit.Ncm:
                            break;
                        case MeasurementUnit.Metric:
                            break;
                        case MeasurementUnit.Imperial:
                            break;
                        // Reached only by a unit value not named above, such as
                        // (MeasurementUnit)99.
                        default:
                            throw new ArgumentOutOfRangeException("unit", unit, null);
                    }

                    break;
                case HctTorqueWrenchType.TW100:
                case HctTorqueWrenchType.TW200:
                case HctTorqueWrenchType.TW340:
                    switch (unit)
                    {
                        case MeasurementUnit.Nm:
                            format = ValueFormat.F1;
                            break;
                        case MeasurementUnit.LbfFt:
                            format = ValueFormat.F1;
                            break;
                        case MeasurementUnit.LbfInch:
                            format = ValueFormat.F0;
                            break;
                        case MeasurementUnit.Unknown:
                            break;
                        case MeasurementUnit.Ncm:
                            break;
                        case MeasurementUnit.Metric:
                            break;
                        case MeasurementUnit.Imperial:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("unit", unit, "unknown measurement unit!");
                    }

                    break;
                case HctTorqueWrenchType.Unknown:
                    break;
                // Reached only by a wrench type value not named above; an undefined type throws
                // here before any unit is checked.
                default:
                    throw new ArgumentOutOfRangeException("wrenchType", wrenchType, "unknown wrench type!");
            }

            return format;
        }
    }
}
