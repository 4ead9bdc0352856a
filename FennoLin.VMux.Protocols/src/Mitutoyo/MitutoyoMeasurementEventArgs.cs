/*
 * Immutable event data for one decoded reading: a unit code mapped to the Unit enum, the number of
 * decimal places, a sequence number and the raw integer, with Measurement scaling the raw value.
 */
using FennoLin.VMux.Core.Enums;
using System;

namespace FennoLin.VMux.Protocols.Mitutoyo
{
    public class MitutoyoMeasurementEventArgs : MitutoyoMainEventArgs
    {
        public Unit Unit => _unit;
        public int DecimalPoint => _decimalPoint;
        public int Sequence => _sequence;
        public int MeasurementRaw => _measurement;

        /// <summary>
        /// Divides the raw integer by 10^DecimalPoint and rounds to that many places, so raw 12345
        /// with 3 decimals gives 12.345.
        /// </summary>
        public double Measurement => Math.Round(MeasurementRaw / Math.Pow(10, DecimalPoint), DecimalPoint);

        private readonly Unit _unit;
        private readonly int _decimalPoint;
        private readonly int _sequence;
        private readonly int _measurement;
        public MitutoyoMeasurementEventArgs(int unit, int decimalPoint, int measurement, int sequence)
        {
            // A unit code other than 0, 1 or 2 matches no case, so _unit keeps the enum's default
            // value.
            switch (unit)
            {
                case 0:
                    _unit = Unit.Millimeter;
                    break;
                case 1:
                    _unit = Unit.Inch;
                    break;
                case 2:
                    _unit = Unit.Unknown;
                    break;
            }
            _decimalPoint = decimalPoint;
            _sequence = sequence;
            _measurement = measurement;
        }
    }
}
