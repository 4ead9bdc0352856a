/*
 * Holds the latest reading for one slot and parses each incoming text message with SetMessage. A
 * message that reads as a number becomes MeasuredValue and sets IsNewMeasurement. The texts "mm"
 * and "in", in any case, set Unit. Any other text is stored as SerialNumber. Because
 * IsNewMeasurement is cleared at the start of every call, it is true only right after a numeric
 * message.
 */
using System;
using System.Globalization;

namespace ZalroLio.CM
{
    public class Cap
    {
        public Cap(string id, SLOTS slot, string parentSn)
        {
            ParentSerialNumber = parentSn;
            Id = id;
            Slot = slot;
        }

        #region Properties

        public SLOTS Slot { get; set; }

        public string ParentSerialNumber { get; set; }

        public string Id { get; }

        public string SerialNumber { get; set; }

        public decimal MeasuredValue { get; private set; }

        public bool IsNewMeasurement { get; private set; }

        public Unit Unit { get; private set; }

        #endregion

        #region Methods

        public void SetMessage(string message)
        {
            // Reset first, so a unit or serial-number message marks the reading as not new even
            // though MeasuredValue keeps its earlier value.
            IsNewMeasurement = false;

            // Commas become dots before decimal.TryParse, which reads a dot as the decimal
            // separator whatever the current culture.
            message = message.Replace(',', '.');

            decimal dec;
            // For example, "12,5" becomes "12.5" and parses to 12.5. "1,234.5" becomes "1.234.5",
            // fails to parse, and ends up as SerialNumber.
            if (decimal.TryParse(message, NumberStyles.Number, CultureInfo.InvariantCulture, out dec))
            {
                MeasuredValue = dec;
                IsNewMeasurement = true;
            }
            else
            {
                switch (message.ToLowerInvariant())
                {
                    case "mm":
                        Unit = Unit.MM;
                        break;

                    case "in":
                        Unit = Unit.INCH;
                        break;

                    default:
                        // Any text that is not a number or a known unit overwrites SerialNumber,
                        // so the field holds the last such message received.
                        SerialNumber = message;
                        break;
                }
            }
        }

        public override string ToString()
        {
            // Builds a multi-line text with fixed labels. Unit prints its enum name, and
            // SerialNumber is empty text until a non-numeric message arrives.
            return "Base : " + ParentSerialNumber + " \nSlot : " + Conversions.SlotToString(Slot) + "\nID : " + Id + "\n" +
                                string.Format("Messwert : {0}\n", MeasuredValue) +
                                string.Format("Einheit : {0}\n", Unit) +
                                "Serien-Nr: " + SerialNumber ;
        }

        #endregion
    }
}
