/*
 * Splits a 16-bit parameter word into a measurement unit (top four bits) and a resolution (next
 * four bits), then maps that pair to how many decimal places a reading shows. Both are recomputed
 * from Parameter on every read, so setting Parameter changes them at once; the low eight bits are
 * not used here.
 */
using FennoLin.VMux.Protocols.Sylvac.Enums;

namespace FennoLin.VMux.Protocols.Sylvac {
    public class SylvacLiveParameter {
        public ushort Parameter {
            get; set; }

        /// <summary>
        /// Shifting a ushort right by 12 leaves only the top nibble, so the raw unit value is
        /// always 0 to 15; for 0x1234 it is 1.
        /// </summary>
        public MeasurementUnit MeasurementUnit => (MeasurementUnit)(this.Parameter >> 12);

        /// <summary>
        /// Shift binds tighter than &amp;, so this is (Parameter &gt;&gt; 8) &amp; 15; for 0x1234
        /// that gives 2.
        /// </summary>
        public Resolution Resolution => (Resolution)(this.Parameter >> 8 & 15);

        /// <summary>
        /// Returns 0 for Undefined, for resolution values not listed and for units missing from a
        /// resolution's inner switch, while PointZeroOne gives 5 whatever the unit; at the other
        /// listed resolutions inch gets two more places than MM.
        /// </summary>
        public int GetDecimalPlaces() {
            int result = 0;
            Resolution resolution = this.Resolution;
            switch (resolution) {
                case Resolution.Undefined:
                    result = 0;
                    break;
                case Resolution.Hundred:
                    switch (this.MeasurementUnit) {
                        case MeasurementUnit.MM:
                            result = 1;
                            break;
                        case MeasurementUnit.Inch:
                            result = 3;
                            break;
                    }
                    break;
                case Resolution.Ten:
                    switch (this.MeasurementUnit) {
                        case MeasurementUnit.MM:
                            result = 2;
                            break;
                        case MeasurementUnit.Inch:
                            result = 4;
                            break;
                        case MeasurementUnit.Radians:
                            result = 4;
                            break;
                        case MeasurementUnit.Degrees:
                            result = 2;
                            break;
                    }
                    break;
                case Resolution.One:
                    switch (this.MeasurementUnit) {
                        case MeasurementUnit.MM:
                            result = 3;
                            break;
                        case MeasurementUnit.Inch:
                            result = 5;
                            break;
                    }
                    break;
                case Resolution.PointOne:
                    switch (this.MeasurementUnit) {
                        case MeasurementUnit.MM:
                            result = 4;
                            break;
                        case MeasurementUnit.Inch:
                            result = 6;
                            break;
                    }
                    break;
                case Resolution.PointZeroOne:
                    result = 5;
                    break;
            }

            return result;
        }

        public SylvacLiveParameter(ushort parameter) {
            this.Parameter = parameter;
        }
    }
}
