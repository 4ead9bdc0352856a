using System;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Protocols.Garant.Enums;
using FennoLin.VMux.Protocols.Garant.Events;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.Garant
{
    /// <summary>
    /// Parser for the Garant wrench. Same frame as HctProtocolDcDgParser: 4-byte address, 2-byte
    /// data length, flag byte 6, data at the end. Each block address raises one event on
    /// GarantMainEvent for a response or a publish.
    /// </summary>
    public class GarantProtocolParser : HctProtocolMainParser
    {
        public event EventHandler<GarantMainEventArgs> GarantMainEvent;

        public override void Parse(byte[] payload)
        {
            if (payload == null)
                throw new ArgumentNullException("payload");
            if (payload.Length < 7)
            {
                MessageLogger<GarantProtocolParser>.LogWarning("Parse", "payload length is less than seven " +
                    "bytes long. PAYLOAD = " + payload.ByteArrayToHexString());
                return;
            }

            GarantProtocolAddresses protocolAddress = (GarantProtocolAddresses) BitConverter.ToInt32(payload, 0);
            short payloadLength = BitConverter.ToInt16(payload, AddressLength);
            if (payloadLength < 0 || payloadLength > payload.Length - 7)
            {
                MessageLogger<GarantProtocolParser>.LogWarning("Parse", "payload length field does not fit the " +
                    "message. PAYLOAD = " + payload.ByteArrayToHexString());
                return;
            }
            int payloadLocation = payload.Length - payloadLength;
            MessageFlag messageFlag = (MessageFlag) payload[FlagPosition];

            if (messageFlag == MessageFlag.RequestData || messageFlag == MessageFlag.TransmitData || messageFlag == MessageFlag.Acknowledge)
                return;

            GarantMainEventArgs eventArgs = null;
            if (messageFlag == MessageFlag.ResponseDataRequest || messageFlag == MessageFlag.PublishData)
            {
                byte[] data = GetPayloadData(payload, payloadLength, payloadLocation);
                switch (protocolAddress)
                {
                    case GarantProtocolAddresses.DiToolTypeNumber:
                        eventArgs = new DeviceInformationEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.DvHardwareVersion:
                        eventArgs = new DeviceVersionEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.DeIdUsbVid:
                        eventArgs = new DeviceIdentificationEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.AsActuators:
                        eventArgs = new AppearanceSetupEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.CsBtRegime:
                        eventArgs = new CommunicationSetupEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.AdSetDate:
                        eventArgs = new AdministrationEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.AdConfigActiveOnDevice:
                        eventArgs = new AdConfigActiveOnDeviceEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.BcWarningLevel:
                        eventArgs = new BatteryConfigurationEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.DssSaveHistoryData:
                        eventArgs = new DataSavingSetupEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.DeStBatteryState:
                        eventArgs = new DeviceStatusEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.MdbActualTorque:
                        eventArgs = new MeasurementDataBlockEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.SdbOperatingMode:
                        eventArgs = new SetPointDataBlockEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.SccId:
                        eventArgs = new ScrewCaseConfigEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.WfId:
                        eventArgs = new WorkflowContentEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.OcId:
                        eventArgs = new OverloadContentEventArgs(data, protocolAddress, messageFlag);
                        break;
                    case GarantProtocolAddresses.CcStatus:
                        eventArgs = new CustomerCalibrationEventArgs(data, protocolAddress, messageFlag);
                        break;
                }
            }

            if (eventArgs == null)
            {
                MessageLogger<GarantProtocolParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                    " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                return;
            }

            GarantMainEvent?.Invoke(this, eventArgs);
        }
    }
}
