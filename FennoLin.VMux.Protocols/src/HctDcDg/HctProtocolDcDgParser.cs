/*
 * Turns one raw message into a typed event. Parse reads an address from the start of the byte
 * array, a signed 16-bit data length right after it, and a message flag at a fixed position. It
 * checks the length against the message size, then picks an event-args type from the address.
 * Response and publish messages for fifteen addresses are raised through HctMainEvent, each
 * carrying the trailing data bytes, the address and the flag. Other flags, and a list of other
 * known addresses, are dropped quietly, while undefined values and malformed messages are logged
 * as warnings with a hex dump.
 */
using System;
using FennoLin.Common.Logger;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.HctDcDg.Events;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Protocols.HctDcDg
{
    /// <summary>
    /// Field sizes, the flag position and the data extraction all come from HctProtocolMainParser,
    /// so this subclass only decides which addresses and flags become events and what event-args
    /// type each one gets. It adds no fields besides the event.
    /// </summary>
    public class HctProtocolDcDgParser : HctProtocolMainParser
    {
        /// <summary>
        /// Raised synchronously inside Parse, on the caller's thread, once for each accepted
        /// message. The declared type is the base args type, so a handler has to test for the
        /// concrete subtype (DeviceInformationEventArgs, DeviceVersionEventsArgs and so on) to read
        /// group-specific data.
        /// </summary>
        public event EventHandler<HctMainDcDgEventArgs> HctMainEvent;

        /// <summary>
        /// Produces no return value. A message either raises HctMainEvent once, is logged as a
        /// warning, or is dropped without trace. Only a null payload makes it throw, so a malformed
        /// byte sequence never reaches the caller as an exception.
        /// </summary>
        public override void Parse(byte[] payload)
        {
            // A null array is treated as a caller error and throws, unlike the malformed-content
            // cases below, which are logged and ignored.
            if(payload == null)
                throw new ArgumentNullException("payload");
            // Messages shorter than seven bytes are rejected before any field is read, so the
            // copies and the flag read below work on a buffer of at least this size. The warning
            // includes the whole message as hex for diagnosis.
            if(payload.Length < 7)
            {
                MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "payload length is less than seven " +
                    "bytes long. PAYLOAD = " + payload.ByteArrayToHexString());
                return;
            }

            // Both buffers are sized by constants from the base class, so the split between
            // address and length bytes is defined there and not here.
            byte[] addressBuffer = new byte[AddressLength];
            byte[] payloadLengthBuffer = new byte[LengthBytes];

            // The length field is read from the bytes that directly follow the address, starting
            // at offset AddressLength.
            Buffer.BlockCopy(payload, AddressLength, payloadLengthBuffer, 0, payloadLengthBuffer.Length);
            // The address occupies the first AddressLength bytes of the message.
            Buffer.BlockCopy(payload, 0, addressBuffer, 0, addressBuffer.Length);

            // BitConverter reads the bytes in the platform's byte order. Casting an int to an enum
            // never validates it, so a number with no named member still gets through and ends up
            // in the outer default branch, where it is logged as a bare number.
            HctProtocolDcDgAddresses protocolAddress = (HctProtocolDcDgAddresses) BitConverter.ToInt32(addressBuffer, 0);
            // The length is a signed 16-bit value, so raw values of 0x8000 and above come out
            // negative and are rejected by the check below.
            short payloadLength = BitConverter.ToInt16(payloadLengthBuffer, 0);
            // The declared data length must fit in what remains after the seven bytes that the
            // minimum check reserves. For example, a 12-byte message accepts lengths 0 to 5, while
            // a length of 6 is logged and dropped before any event is raised.
            if(payloadLength < 0 || payloadLength > payload.Length - 7)
            {
                MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "payload length field does not fit the " +
                    "message. PAYLOAD = " + payload.ByteArrayToHexString());
                return;
            }

            // The data is taken from the tail of the message rather than from a fixed offset. For
            // example, a 12-byte message with length 5 gives a start of 7, covering bytes 7 to 11.
            // A length of 0 puts the start at payload.Length, just past the last byte.
            int payloadLocation = (payload.Length - payloadLength);

            // The flag byte is cast to the enum without validation, like the address. An undefined
            // flag value falls into the inner default branches and is logged there, but only for
            // the fifteen addresses that raise events.
            MessageFlag messageFlag = (MessageFlag) payload[FlagPosition];
            // Dispatch is on the address first and the flag second. Every address that raises an
            // event follows the same pattern: responses and publications raise, requests,
            // transmissions and acknowledgements are ignored, and any other flag is logged.
            switch(protocolAddress)
            {
                #region DeviceInformation
                // DeviceClass is the only address that produces DeviceInformationEventArgs. The
                // DeviceSubType and protocol addresses listed further down are ignored.
                case HctProtocolDcDgAddresses.DeviceClass:
                {
                    switch (messageFlag)
                    {
                        // A response to a data request and an unsolicited publication are handled
                        // the same way. The flag is passed into the args, so a handler can still
                        // tell them apart.
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                        {
                            // GetPayloadData gets the whole message together with the length and
                            // start offset worked out above, and its result is handed straight to
                            // the args constructor along with the address and flag.
                            DeviceInformationEventArgs deviceInformationEventArgs =
                                new DeviceInformationEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                    protocolAddress, messageFlag);
                            // With no subscribers the null-conditional call raises nothing, but
                            // the payload data has already been extracted and the args object
                            // already built.
                            HctMainEvent?.Invoke(this, deviceInformationEventArgs);
                            break;
                        }
                        // These flags mark traffic that is not carrying data to report. They end
                        // the inner switch without a warning, so they are expected messages and
                        // not errors.
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        // Any other flag value, including one with no enum member, is logged with
                        // the address, the flag and the full message, and no event is raised.
                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some of the attributes are not defined " +
                                " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }
                    break;
                }
                #endregion

                #region DeviceVersion
                // Only the hardware version address raises an event here. DeviceSoftwareVersion
                // and DeviceBleVersion are in the ignored list below and never produce
                // DeviceVersionEventsArgs from this parser.
                case HctProtocolDcDgAddresses.DeviceHardwareVersion:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                        {
                            // The args type is DeviceVersionEventsArgs, with a plural "Events",
                            // and not a type named after the hardware version address.
                            DeviceVersionEventsArgs hardwareVersionEventArgs =
                                new DeviceVersionEventsArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                    protocolAddress, messageFlag);
                            HctMainEvent?.Invoke(this, hardwareVersionEventArgs);
                            break;
                        }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some of the attributes are not defined " +
                                " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceState
                // DeviceBatteryLevel raises DeviceStateEventArgs, while DeviceBatteryState and
                // DeviceFactoryCalibrationState are in the ignored list and produce nothing.
                case HctProtocolDcDgAddresses.DeviceBatteryLevel:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // The flag is kept in the args, so a state handler can tell a
                                // requested battery reading from a published one.
                                DeviceStateEventArgs deviceStateEventArgs =
                                    new DeviceStateEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceStateEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }
                    break;
                }
                #endregion

                #region DeviceAccessSynchronization
                // ExternalConfigActive is the only address that reaches
                // DeviceAccessSynchronizationEventArgs. The similar ToolConfigActive and SessionId
                // appear in the ignored list below.
                case HctProtocolDcDgAddresses.ExternalConfigActive:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // The args receive the address as well as the data, so a handler
                                // does not need to know which address the parser chose for this
                                // type.
                                DeviceAccessSynchronizationEventArgs deviceAccessSynchronizationEventArgs =
                                    new DeviceAccessSynchronizationEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceAccessSynchronizationEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceAppearanceSetup
                // TimerAutoPowerOff raises the appearance-setup event. TimeDimmingInSeconds and
                // SystemLanguage are ignored further down.
                case HctProtocolDcDgAddresses.TimerAutoPowerOff:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // DeviceAppearanceSetup has no EventArgs suffix, but it is passed
                                // to HctMainEvent, so it must convert to HctMainDcDgEventArgs.
                                DeviceAppearanceSetup deviceAppearanceSetup =
                                    new DeviceAppearanceSetup(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceAppearanceSetup);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceAdministration
                // Only DeviceReset feeds the administration event. Its payload data is passed on
                // without any interpretation here.
                case HctProtocolDcDgAddresses.DeviceReset:
                {
                    switch(messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // As with every event here, the args object is built fresh for
                                // each message, and nothing is cached in the parser.
                                DeviceAdministrationEventArgs deviceAdministrationEventArgs =
                                    new DeviceAdministrationEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceAdministrationEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceCalibrationCustomerAccess
                // CalibrationStatus raises the customer-access calibration event, while
                // MeasurementFactoryCalibrationState and DeviceFactoryCalibrationState are
                // ignored.
                case HctProtocolDcDgAddresses.CalibrationStatus:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // DeviceCalibrationCustomerAccess, like DeviceAppearanceSetup,
                                // lacks the EventArgs suffix, but the event signature requires it
                                // to convert to HctMainDcDgEventArgs.
                                DeviceCalibrationCustomerAccess deviceCalibrationCustomerAccess =
                                    new DeviceCalibrationCustomerAccess(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceCalibrationCustomerAccess);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceTraceability
                // TraceabilityMode is the only traceability address that produces an event.
                // SequenceCounter and SequenceCounterBehavior are in the ignored list.
                case HctProtocolDcDgAddresses.TraceabilityMode:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // The trailing data bytes go to the args unchanged, so any
                                // decoding of the traceability mode value happens in the args type
                                // or in the handler.
                                DeviceTraceabilityEventArgs deviceTraceabilityEventArgs =
                                    new DeviceTraceabilityEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceTraceabilityEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceConnectionConfiguration
                // ConnectionType raises the connection-configuration event. The Hid keyboard and
                // separator addresses are ignored below.
                case HctProtocolDcDgAddresses.ConnectionType:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // Like every branch, this one uses the same payloadLength and
                                // payloadLocation, so a change to the header layout affects all
                                // event types at once.
                                DeviceConnectionConfigurationEventArgs deviceConnectionConfigurationEventArgs =
                                    new DeviceConnectionConfigurationEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceConnectionConfigurationEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceMeasurementConfiguration
                // StandardMeasureUnit raises the measurement-configuration event, while the
                // separate MeasurementUnit address is in the ignored list.
                case HctProtocolDcDgAddresses.StandardMeasureUnit:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // Handlers receive this as
                                // DeviceMeasurementConfigurationEventArgs. Only responses and
                                // publications reach this point.
                                DeviceMeasurementConfigurationEventArgs deviceMeasurementConfiguration =
                                    new DeviceMeasurementConfigurationEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceMeasurementConfiguration);

                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceMeasurementControl
                // DeviceMeasurementStartCondition is the only address that produces
                // DeviceMeasurementControlEventArgs. OperatingMode and MeasurementMode are
                // ignored.
                case HctProtocolDcDgAddresses.DeviceMeasurementStartCondition:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // The event is raised at most once per parsed message, even though
                                // the message belongs to a group of related addresses.
                                DeviceMeasurementControlEventArgs deviceMeasurementControlEventArgs =
                                    new DeviceMeasurementControlEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceMeasurementControlEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceMeasurementCaseConfiguration
                // MeasurementCaseConfigurationCaseId raises the case-configuration event, and
                // MeasurementJobId and ActivePositionInWorkflow are ignored below.
                case HctProtocolDcDgAddresses.MeasurementCaseConfigurationCaseId:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // The full message, the data length and the data start are all
                                // passed along, so GetPayloadData decides how many bytes end up in
                                // the args.
                                DeviceMeasurementCaseConfigurationEventArgs deviceMeasurementCaseConfigurationEventArgs =
                                    new DeviceMeasurementCaseConfigurationEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceMeasurementCaseConfigurationEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceMeasurementResult
                // MeasurementResultState raises the result event. MeasurementResultCount,
                // MeasurementResultSequenceCount and MeasurementResultDistance fall into the
                // ignored list.
                case HctProtocolDcDgAddresses.MeasurementResultState:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // A handler that needs the result count or distance gets nothing
                                // from this parser, because those addresses never raise an event.
                                DeviceMeasurementResultEventArgs deviceMeasurementResultEventArgs =
                                    new DeviceMeasurementResultEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceMeasurementResultEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceMeasurementGroup   
                // DeviceMeasurementGroupState raises the group event, while
                // DeviceMeasurementInGroupNumber is ignored.
                case HctProtocolDcDgAddresses.DeviceMeasurementGroupState:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // Request, transmit and acknowledge messages for the group address
                                // never reach this point. They leave through the silent case
                                // below.
                                DeviceMeasurementGroupEventArgs deviceMeasurementGroupEventArgs =
                                    new DeviceMeasurementGroupEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceMeasurementGroupEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                #endregion

                #region DeviceBleFeature
                // BleAvailableModes is the only BLE-related address that raises an event.
                // DeviceBleVersion is handled by the ignored list.
                case HctProtocolDcDgAddresses.BleAvailableModes:
                {
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            {
                                // This is the last address that produces an event. Every later
                                // case either ignores the message or logs it.
                                DeviceBleFeaturesEventArgs deviceBleFeaturesEventArgs =
                                    new DeviceBleFeaturesEventArgs(GetPayloadData(payload, payloadLength, payloadLocation),
                                        protocolAddress, messageFlag);
                                HctMainEvent?.Invoke(this, deviceBleFeaturesEventArgs);
                                break;
                            }
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;

                        default:
                        {
                            MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                               " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                            break;
                        }
                    }

                    break;
                }
                    #endregion

                // These known addresses are accepted for every flag without raising an event or
                // writing a log line. Listing them here keeps them out of the warning below.
                // Moving one of them into its own case is how a new event would be added.
                case HctProtocolDcDgAddresses.DeviceSubType:
                case HctProtocolDcDgAddresses.ProtocolType:
                case HctProtocolDcDgAddresses.ProtocolVersion:
                case HctProtocolDcDgAddresses.DeviceSoftwareVersion:
                case HctProtocolDcDgAddresses.DeviceBleVersion:
                case HctProtocolDcDgAddresses.DeviceBatteryState:
                case HctProtocolDcDgAddresses.DeviceFactoryCalibrationState:
                case HctProtocolDcDgAddresses.DeviceMeasureCounter:
                case HctProtocolDcDgAddresses.ToolConfigActive:
                case HctProtocolDcDgAddresses.TimeDimmingInSeconds:
                case HctProtocolDcDgAddresses.SystemLanguage:
                case HctProtocolDcDgAddresses.SessionId:
                case HctProtocolDcDgAddresses.HidKeyBoardLayout:
                case HctProtocolDcDgAddresses.HidContentControl:
                case HctProtocolDcDgAddresses.HidNumberSeparator:
                case HctProtocolDcDgAddresses.HidValueSeparator:
                case HctProtocolDcDgAddresses.HidDataSetSeparator:
                case HctProtocolDcDgAddresses.EnabledActuators:
                case HctProtocolDcDgAddresses.SequenceCounterBehavior:
                case HctProtocolDcDgAddresses.OperatingMode:
                case HctProtocolDcDgAddresses.MeasurementJobId:
                case HctProtocolDcDgAddresses.ActivePositionInWorkflow:
                case HctProtocolDcDgAddresses.SequenceCounter:
                case HctProtocolDcDgAddresses.MeasurementMode:
                case HctProtocolDcDgAddresses.PresentValue:
                case HctProtocolDcDgAddresses.MeasurementUnit:
                case HctProtocolDcDgAddresses.Direction:
                case HctProtocolDcDgAddresses.MeasurementFactoryCalibrationState:
                case HctProtocolDcDgAddresses.MeasurementResultCount:
                case HctProtocolDcDgAddresses.MeasurementResultSequenceCount:
                case HctProtocolDcDgAddresses.MeasurementResultDistance:
                case HctProtocolDcDgAddresses.DeviceMeasurementInGroupNumber:
                case HctProtocolDcDgAddresses.MeasurementValueAsLiveChar:
                case HctProtocolDcDgAddresses.AvailableMeasurementValues:
                case HctProtocolDcDgAddresses.AvailableMeasurementOpModes:
                case HctProtocolDcDgAddresses.AvailableMeasurementMode:
                case HctProtocolDcDgAddresses.MeasurementValueRangeMax:
                case HctProtocolDcDgAddresses.LiveValue:
                case HctProtocolDcDgAddresses.DeviceSigHidValue:
                case HctProtocolDcDgAddresses.DeviceSigBasValue:
                case HctProtocolDcDgAddresses.DeviceSigDisValue:
                    break;

                // Addresses with no case, including numbers that are not enum members, are logged
                // with the flag and the full message in hex, and the message is then dropped.
                default:
                {
                    MessageLogger<HctProtocolDcDgParser>.LogWarning("Parse", "WARNING some attributes are not defined " +
                       " ADDRESS ID => " + protocolAddress + " MESSAGE FLAG => " + messageFlag + " payload : " + payload.ByteArrayToHexString());
                    break;
                }
            }

        }
    }
}
