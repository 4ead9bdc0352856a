/*
 * Decodes a 13-byte calibration record from an HctDcDg message into a status, two action counters
 * and the last and next calibration day, month and year. The constructor marks the record whole
 * only when at least 13 bytes arrived, and every property checks that flag first, returning
 * Unknown or -1 instead of reading past a short array. Fields sit at fixed offsets: status at 0,
 * two 16-bit counters at 1 and 3, then day, month and 16-bit year at 5–8 and again at 9–12.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Protocols.Hct.Enums;
using System;
using System.Text;

namespace FennoLin.VMux.Protocols.HctDcDg.Events
{
    public class DeviceCalibrationCustomerAccess : HctMainDcDgEventArgs
    {
        public FactoryCalibrationState CalibrationStatus
        {
            get
            {
                if (!IsWholeMessage) return FactoryCalibrationState.Unknown;

                // The raw byte is cast unchecked, so a byte that no FactoryCalibrationState member
                // has yields an unnamed enum value.
                return (FactoryCalibrationState)DataArray[0];
            }
        }

        public int CalibrationMeasurementActionsMax
        {
            get
            {
                if (!IsWholeMessage) return -1;

                // BitConverter follows the machine's byte order, little-endian on usual hardware,
                // so bytes 0xF4 0x01 at offsets 1–2 give 500; from 0x8000 up the result is
                // negative, since it is a signed short.
                return BitConverter.ToInt16(DataArray, 1);
            }
        }

        public int CalibrationMeasurementActionsSinceLast
        {
            get
            {
                if (!IsWholeMessage) return -1;

                return BitConverter.ToInt16(DataArray, 3);
            }
        }

        public int CalibrationLastDay
        {
            get
            {
                if (!IsWholeMessage) return -1;

                return DataArray[5];
            }
        }

        public int CalibrationLastMonth
        {
            get
            {
                if (!IsWholeMessage) return -1;

                return DataArray[6];
            }
        }

        public int CalibrationLastYear
        {
            get
            {
                if (!IsWholeMessage) return -1;

                // Reads offsets 7–8 in the same signed 16-bit way, so the year spans both bytes.
                return BitConverter.ToInt16(DataArray, 7);
            }
        }

        public int CalibrationNextDay
        {
            get
            {
                if (!IsWholeMessage) return -1;

                return DataArray[9];
            }
        }

        public int CalibrationNextMonth
        {
            get
            {
                if (!IsWholeMessage) return -1;

                return DataArray[10];
            }
        }

        public int CalibrationNextYear
        {
            get
            {
                if (!IsWholeMessage) return -1;

                return BitConverter.ToInt16(DataArray, 11);
            }
        }

        public DeviceCalibrationCustomerAccess(byte[] dataArray, HctProtocolDcDgAddresses address, MessageFlag flag)
            : base(dataArray, address, flag)
        {
            // 13 is one past the last byte read, offsets 11–12 in CalibrationNextYear; longer
            // arrays pass and their extra bytes are ignored.
            IsWholeMessage = dataArray.Length >= 13;

            MessageLogger<DeviceCalibrationCustomerAccess>.LogVerbose("Constructor", $"dataArray: {dataArray.ByteArrayToHexString()}");
        }

        /// <summary>
        /// Works on short arrays too, since each property returns its fallback instead of indexing.
        /// </summary>
        public override string ToString()
        {
            return new StringBuilder()
                    .AppendLine(base.ToString())
                    .AppendLine("Calibration status: " + CalibrationStatus.ToString())
                    .AppendLine($"Calibration measurement actions max: {CalibrationMeasurementActionsMax}")
                    .AppendLine($"Calibration measurement actions since last: {CalibrationMeasurementActionsSinceLast}")
                    .AppendLine($"Calibration last day: {CalibrationLastDay}")
                    .AppendLine($"Calibration last month: {CalibrationLastMonth}")
                    .AppendLine($"Calibration last year: {CalibrationLastYear}")
                    .AppendLine($"Calibration next day: {CalibrationNextDay}")
                    .AppendLine($"Calibration next month: {CalibrationNextMonth}")
                    .AppendLine($"Calibration next year: {CalibrationNextYear}")
                    .ToString();
        }
    }
}
