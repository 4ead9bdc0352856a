/*
 * Decodes charging state, battery level, device state and factory calibration state from a status
 * payload of at least five bytes. Short payloads give false, 0 or Unknown.
 */
using System.Text;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant.Events
{
    public class DeviceStatusEventArgs : GarantMainEventArgs
    {
        public bool IsCharging => IsWholeMessage && (DataArray[0] & 0x01) == 0x01;

        /// <summary>
        /// The raw byte is returned as is, from 0 to 255, with no scaling.
        /// </summary>
        public int BatteryLevel => IsWholeMessage ? DataArray[1] : 0;

        /// <summary>
        /// Byte 3 lies between the state byte and the calibration state byte and is not read here.
        /// </summary>
        public DeviceState State => IsWholeMessage ? (DeviceState)DataArray[2] : DeviceState.Unknown;

        public FactoryCalibrationState CalibrationState => IsWholeMessage
            ? (FactoryCalibrationState)DataArray[4]
            : FactoryCalibrationState.Unknown;

        public DeviceStatusEventArgs(byte[] dataArray, GarantProtocolAddresses address, MessageFlag flag) :
            base(dataArray, address, flag)
        {
            IsWholeMessage = dataArray.Length >= 5;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("Is charging : {0}", IsCharging));
            sb.AppendLine(string.Format("Battery level: {0}", BatteryLevel));
            sb.AppendLine("Device State : " + State);
            sb.AppendLine(string.Format("Calibration state : {0}", CalibrationState));
            return sb.ToString();
        }
    }
}
