/*
 * Decodes a setpoint data block payload into typed properties. The constructor marks the message
 * whole only when the array holds at least 33 bytes; each getter then reads a fixed offset of
 * DataArray, and for a shorter payload returns a default (an Unknown member, an HctBleGlobals
 * default, or false) without indexing. ToString formats every property through those getters. The
 * constructor requires a non-null array.
 */
using System;
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class SetPointDataBlockEventArgs : GarantMainEventArgs
    {
        public OperatingMode OperatingMode
        {
            get
            {
                if (!IsWholeMessage) return OperatingMode.Unknown;

                // The byte is cast unchecked: a value with no OperatingMode member, e.g. 5, yields
                // an unnamed value, and Unknown comes back here only for a short message.
                return (OperatingMode) DataArray[0];
            }
        }

        public MeasureMode MeasureMode
        {
            get
            {
                if (!IsWholeMessage) return MeasureMode.UnKnown;

                return (MeasureMode) DataArray[1];
            }
        }

        public int WorkflowId
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultIntValue;

                // Bytes 2 and 3 as a signed 16-bit value in machine byte order (little-endian on
                // common platforms): 0x01 0x00 gives 1, 0xFF 0xFF gives -1.
                return BitConverter.ToInt16(DataArray, 2);
            }
        }

        public int ScrewCaseId
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultIntValue;

                return BitConverter.ToInt16(DataArray, 4);
            }
        }

        public int ActivePositionInWorkflow
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultIntValue;

                // One unsigned byte, so 0 to 255.
                return DataArray[6];
            }
        }

        public double SuperVisionUpperValue
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultDoubleValue;

                // Bytes 7 to 10 as a single-precision float widened to double, so a stored 1.1
                // reads back as about 1.1000000238; the next five floats follow at 11, 15, 19, 23
                // and 27.
                return BitConverter.ToSingle(DataArray, 7);
            }
        }

        public double SuperVisionLowerValue
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultDoubleValue;

                return BitConverter.ToSingle(DataArray, 11);
            }
        }

        public double SetPoint
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultDoubleValue;

                return BitConverter.ToSingle(DataArray, 15);
            }
        }

        public double UpperTolerance
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultDoubleValue;

                return BitConverter.ToSingle(DataArray, 19);
            }
        }

        public double LowerTolerance
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultDoubleValue;

                return BitConverter.ToSingle(DataArray, 23);
            }
        }

        public double SnugTorqueValue
        {
            get
            {
                if (!IsWholeMessage) return HctBleGlobals.DefaultDoubleValue;

                return BitConverter.ToSingle(DataArray, 27);
            }
        }

        public MeasurementUnit Unit
        {
            get
            {
                if (!IsWholeMessage) return MeasurementUnit.Unknown;

                return (MeasurementUnit) DataArray[31];
            }
        }

        public bool IsRightDirection
        {
            get
            {
                if (!IsWholeMessage) return false;

                // Only bit 0 of byte 32 counts: 0x03 is right, 0x02 is not.
                return (DataArray[32] & 0x01) == 0x01;
            }
        }

        public SetPointDataBlockEventArgs(byte[] dataArray, GarantProtocolAddresses address,
            MessageFlag flag) : base(dataArray, address, flag)
        {
            // 33 is the highest offset read, 32, plus one.
            IsWholeMessage = dataArray.Length >= 33;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"Operating mode : " + OperatingMode);
            sb.AppendLine(@"Measurement mode : " + MeasureMode);
            sb.AppendLine($@"Workflow id : {WorkflowId}");
            sb.AppendLine($@"Screw case id {ScrewCaseId}");
            sb.AppendLine($@"Active position in workflow : {ActivePositionInWorkflow}");
            sb.AppendLine($@"Supervision upper value : {SuperVisionUpperValue}");
            sb.AppendLine($@"Supervision lower value : {SuperVisionLowerValue}");
            sb.AppendLine($@"Setpoint : {SetPoint}");
            sb.AppendLine($@"Upper tolerance : {UpperTolerance}");
            sb.AppendLine($@"Lower tolerance : {LowerTolerance}");
            sb.AppendLine($@"Snug torque value : {SnugTorqueValue}");
            sb.AppendLine(@"Unit : " + Unit);
            sb.AppendLine($@"Right direction : {IsRightDirection}");
            return sb.ToString();
        }
    }
}
