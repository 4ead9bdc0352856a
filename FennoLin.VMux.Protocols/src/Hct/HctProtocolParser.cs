/*
 * Decodes one binary message from the handheld torque tool per call and republishes it as a typed
 * event. Parse rejects a null input, drops payloads that are too short or whose length field does
 * not fit, and reads the address and the flag from the header. It then uses a nested switch: the
 * address picks the EventArgs type, and the flag decides whether that type is built and raised,
 * quietly ignored, or answered with an exception. The header sizes, the flag position and
 * GetPayloadData are not declared in this class, so they come by inheritance through
 * HctProtocolMainParser. A message split across two calls is judged as two separate payloads, each
 * of which must pass the checks on its own.
 */
using System;
using FennoLin.Common.Logger;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Events;

namespace FennoLin.VMux.Protocols.Hct
{
    /// <summary>
    /// Parser for messages from the handheld torque tool. It turns each accepted message into one
    /// typed event on HctMainEvent. This class keeps no state between calls, so every message is
    /// decoded on its own and nothing is combined across messages.
    /// </summary>
    public class HctProtocolParser : HctProtocolMainParser
    {
        /// <summary>
        /// Message layout: bytes 0-3 hold the address, bytes 4-5 give the data length, byte 6 holds
        /// the flag, and the data are that many trailing bytes, from offset Length minus that length.
        /// Payloads that are too short or have an out-of-range length are logged and
        /// dropped. A null payload, or an unexpected flag on a known address, throws to the caller.
        /// </summary>
        public override void Parse(byte[] payload)
        {
            // A null payload is a caller error and throws. A payload that is merely malformed only
            // logs a warning and returns.
            if (payload == null) throw new ArgumentNullException("payload");

            // Seven bytes is the smallest payload that holds the whole header (4 + 2 + 1). This
            // check is what keeps both block copies and the read of payload[6] within bounds. A
            // payload of exactly seven bytes passes.
            if (payload.Length < 7)
            {
                // The warning goes through the logger's static generic type, tagged with this
                // class, and nothing else records the dropped bytes. Parse returns void, so a
                // caller cannot tell a dropped message from one that matched no case, or from one
                // that raised an event nobody handles. The log is the only trace of the
                // difference. A six-byte payload, for example, ends here before any header field
                // is read.
                MessageLogger<HctProtocolParser>.LogWarning("payload length is less than seven bytes long");
                // Returning before any copy means a short payload never reaches Buffer.BlockCopy.
                // That method throws ArgumentException when the requested source range runs past
                // the end of the array, so without this early return a short message would surface
                // as an exception instead of a warning.
                return;
            }

            // The header fields are copied into separate arrays so that each BitConverter call
            // starts at index 0.
            var rawAddress = new byte[AddressLength];
            // BitConverter.ToInt16 reads two bytes starting at index 0 and ToInt32 reads four.
            // These arrays therefore have to be at least that long. If LengthBytes or
            // AddressLength were smaller, the conversions below would throw rather than misread
            // the header.
            var rawDataLength = new byte[LengthBytes];

            // The two copies do not depend on each other, so their order does not matter.
            Buffer.BlockCopy(payload, AddressLength, rawDataLength, 0, rawDataLength.Length);
            // The length copy above uses AddressLength as its source offset, so the length field
            // is taken to start right after the address. If the address size changes, the place
            // the length is read from moves with it, while this copy still starts at offset 0.
            // With the four-byte address and two-byte length described above, a payload beginning
            // 0A 00 00 00 03 00 puts 0A 00 00 00 into rawAddress and 03 00 into rawDataLength.
            Buffer.BlockCopy(payload, 0, rawAddress, 0, rawAddress.Length);

            // BitConverter reads in host byte order, which is little-endian on the Windows
            // machines .NET Framework 4.8 runs on. Casting an int to an enum never checks the
            // value. An address the enum does not name still gets through here and is dealt with
            // at the switch.
            var address = (HctProtocolAddresses)BitConverter.ToInt32(rawAddress, 0);
            // The two bytes are read as a signed 16-bit value and used as the length of the data,
            // which are the trailing bytes of the payload. On a little-endian host, 07 00 reads as 7.
            // Anything from 00 80 to FF FF reads as negative, so the largest length that can pass
            // the next check is 32767.
            var dataLength = BitConverter.ToInt16(rawDataLength, 0);

            // The accepted range is 0 up to and including payload.Length. A length of 0 is
            // allowed and produces empty data rather than a rejection. Negative values,
            // which come from a set top bit, are dropped here.
            if (dataLength < 0 || dataLength > payload.Length)
            {
                // Two kinds of input end here. A 10-byte payload whose length bytes read 0B 00
                // asks for 11 bytes of data, and 11 > 10, so it is dropped. Length bytes 00 80
                // read as -32768 and are caught by the negative test. The message speaks of the
                // data start because the offset is counted back from the end of the payload, so a
                // length larger than payload.Length would put the start before index 0.
                MessageLogger<HctProtocolParser>.LogWarning("payload data start is outside of the payload");
                // Returning here means a negative offset can never be passed to GetPayloadData.
                // The flag byte has not been read yet on this path. A payload with both a bad
                // length and an unknown flag therefore produces only a warning, not an exception.
                return;
            }

            // The offset is Length minus the data length. This is never negative, because of the
            // check above. For example, a 20-byte payload with length 7 gives offset 13, and with
            // length 0 it gives offset 20.
            var dataOffset = payload.Length - dataLength;

            // As with the address, this cast is not checked. Flag values the enum does not name
            // reach the default branch of whichever address case matches.
            var messageFlag = (MessageFlag)payload[FlagPosition];

            // There is no default branch. An address without a case is ignored silently: no event,
            // no log and no exception, and its flag is never looked at. Any new address needs its
            // own case here, or its messages are lost. Every case below follows the same pattern:
            // it raises one event for ResponseDataRequest or PublishData, ignores RequestData,
            // TransmitData and Acknowledge, and throws for any other flag.
            switch (address)
            {
                // Each case builds an EventArgs type specific to its address. That type has to be
                // assignable to HctMainEventArgs for the Invoke call to compile. The address and
                // flag go along with the data, so handlers can tell a response from a published
                // value.
                case HctProtocolAddresses.DeviceClass:
                    // The flag is a single byte cast to MessageFlag, so only the values 0 to 255
                    // can reach this switch, whatever the enum's underlying type is. Five flag
                    // labels are named in each address case and the default catches everything
                    // else. The flag only decides whether an event is raised. It does not change
                    // which EventArgs type is built or how the data is cut out of the payload.
                    switch (messageFlag)
                    {
                        // Only these two flags carry data coming from the tool, so only they raise
                        // an event.
                        case MessageFlag.ResponseDataRequest:
                        // Stacking two empty case labels is how C# lets two values share one body,
                        // because a section that contains statements may not fall through into the
                        // next one. Both flags reach the same constructor and the flag value is
                        // passed along with the data. The EventArgs type alone does not tell a
                        // handler whether the message was a reply to a request or an unprompted
                        // publication.
                        case MessageFlag.PublishData:
                            // GetPayloadData receives the length and offset worked out above, so an
                            // empty data section is passed on as a length of 0.
                            var deviceClassEventArgs = new DeviceClassEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            // If there are no subscribers, the message is decoded and then
                            // dropped. Handlers run synchronously on the thread that calls Parse.
                            // An exception thrown by a handler passes out of Parse, and this call
                            // raises no further events.
                            HctMainEvent?.Invoke(this, deviceClassEventArgs);
                            // This break leaves only the inner switch. Control then reaches the
                            // break after it, which leaves the outer switch and ends Parse. Both
                            // breaks are required: C# rejects a switch section whose end can be
                            // reached, so leaving either one out stops the file from compiling. It
                            // would not silently run into the next address.
                            break;
                        // These flags are received without any event being raised. This leaves
                        // nothing for a subscriber to confirm, for example that a write was
                        // acknowledged.
                        case MessageFlag.RequestData:
                        // These three labels are listed on purpose rather than left to the
                        // default, because the default throws. Removing one of them from a case
                        // would turn that flag, at that address, from silently ignored into an
                        // exception.
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            // Nothing is built for these flags, so GetPayloadData is never called
                            // and the length and offset worked out earlier go unused. An
                            // Acknowledge ends quietly here whatever its data section holds, as
                            // long as the length passed the range check.
                            break;
                        // A cast enum value matches only the exact labels written, so the default
                        // also receives any value the enum names that is not listed above. The
                        // exception is built with the parameterless constructor and carries
                        // neither the address nor the flag value. A caller who wants those details
                        // in a log has to record the payload before it calls Parse.
                        default:
                            // Unlike a short payload, an unexpected flag throws, and it does so
                            // after the header has already been accepted. Callers of Parse have to
                            // catch this if one stray message must not stop their receive loop.
                            throw new ArgumentOutOfRangeException();
                    }

                    // This break is reached only after the inner switch ends normally. The default
                    // path never gets here, because throw leaves the method. Every address case
                    // ends with this same pair of breaks, so a case copied to add a new address
                    // needs its outer break as well.
                    break;

                // This case differs from the one above only in the EventArgs type it builds. A
                // handler that wants just this value can test its argument with e is
                // DeviceSubTypeEventArgs and ignore the rest of the traffic on the shared event.
                case HctProtocolAddresses.DeviceSubType:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var deviceSubTypeEventArgs = new DeviceSubTypeEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, deviceSubTypeEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // A worked case: take a 9-byte payload whose address bytes select this case, with
                // length bytes 02 00 and the flag PublishData. dataLength is 2 and the offset is 9
                // - 2 = 7. The constructor is therefore handed the two data bytes at indices 7 and
                // 8, together with the parsed address and PublishData.
                case HctProtocolAddresses.BleProtocolType:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var bleProtocolTypeEventArgs = new BleProtocolTypeEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, bleProtocolTypeEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Send the same message with RequestData instead, and it ends at the empty break
                // below. Nothing is built and no handler sees it, even though its header and
                // length passed every check before the switch.
                case HctProtocolAddresses.BleProtocolVersion:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var bleProtocolVersionEventArgs = new BleProtocolVersionEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, bleProtocolVersionEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The offset is counted from the end, so bytes between the header and the data are
                // never read. A 12-byte payload with length 03 00 gives offset 12 - 3 = 9. Indices
                // 7 and 8 are skipped, and only indices 9, 10 and 11 reach the constructor as
                // data.
                case HctProtocolAddresses.DeviceHwVersion:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var deviceHwVersionEventArgs = new DeviceHwVersionEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, deviceHwVersionEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Nothing checks the data length against what this EventArgs type needs. A
                // PublishData message at this address with length 00 00 still builds the object,
                // from empty data. Any check on the number of bytes is left to the EventArgs
                // constructor or to the handler.
                case HctProtocolAddresses.DeviceSwVersion:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var deviceSwVersionEventArgs = new DeviceSwVersionEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, deviceSwVersionEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The null-conditional Invoke reads the event's delegate once and then calls that
                // delegate. If the last handler unsubscribes on another thread between the read
                // and the call, the handlers that were read are still invoked and no
                // NullReferenceException occurs.
                case HctProtocolAddresses.DeviceStateBatteryLevel:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var deviceStateBatteryLevelEventArgs = new DeviceStateBatteryLevelEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, deviceStateBatteryLevelEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // With several subscribers, the multicast delegate calls them in the order they
                // were added. Each of them receives this same BatteryStateEventArgs instance, not
                // a separate one.
                case HctProtocolAddresses.BatteryState:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var batteryStateEventArgs = new BatteryStateEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, batteryStateEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This case and the CalibrationState case further down build different EventArgs
                // types. Which of the two a message gets depends only on the numeric address in
                // its header, never on its data.
                case HctProtocolAddresses.FactoryCalibrationState:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var factoryCalibrationStateEventArgs = new FactoryCalibrationStateEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, factoryCalibrationStateEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The type built here, MeasurementLifetimeCounterEventArgs, is not named exactly
                // like the address MeasureLifetimeCounter. Searching for the address name alone
                // will not find the type a handler has to test for.
                case HctProtocolAddresses.MeasureLifetimeCounter:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementLifetimeCounterEventArgs = new MeasurementLifetimeCounterEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementLifetimeCounterEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Handlers run before Parse returns. A slow handler for this event therefore
                // delays the caller's next call to Parse, and in a read loop nothing further is
                // decoded until every handler for this message has returned.
                case HctProtocolAddresses.ExternalConfigActive:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var externalConfigActiveEventArgs = new ExternalConfigActiveEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, externalConfigActiveEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // If the EventArgs constructor throws on the data it receives, the exception
                // leaves Parse before Invoke, so no handler sees the message. The checks before
                // the switch only make sure that offset and length lie within the payload. They do
                // not check that the data makes sense for this address.
                case HctProtocolAddresses.ToolConfigActive:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var toolConfigActiveEventArgs = new ToolConfigActiveEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, toolConfigActiveEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // A worked case with ResponseDataRequest: length bytes 04 00 in an 11-byte payload
                // give offset 11 - 4 = 7. Four data bytes, at indices 7 to 10, are passed on, and
                // the event's flag tells handlers that this was a reply.
                case HctProtocolAddresses.TimerAutoPowerOff:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var timerAutoPowerOffEventArgs = new TimerAutoPowerOffEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, timerAutoPowerOffEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Parse performs no unit or scale conversion for this or any address. The bytes in
                // the data section are passed on as they arrived, and any interpretation belongs
                // to TimeDimmingInSecondsEventArgs or to the handler.
                case HctProtocolAddresses.TimeDimmingInSeconds:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var timeDimmingInSecondsEventArgs = new TimeDimmingInSecondsEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, timeDimmingInSecondsEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The case labels are constants, and C# rejects two labels with the same value in
                // one switch. If two enum members ever share a number, only one of them can have a
                // case here, and every message carrying that number goes to that one.
                case HctProtocolAddresses.DisplayBrightness:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var displayBrightnessEventArgs = new DisplayBrightnessEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, displayBrightnessEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // A message at this address only raises an event. The parser itself takes no
                // action.
                case HctProtocolAddresses.DeviceReset:
                    // The same flag rules hold here as at every other address. A message at this
                    // address that carries RequestData, TransmitData or Acknowledge leaves no
                    // trace at all, not even a log line, and only the two data-carrying flags
                    // reach a handler.
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var deviceResetEventArgs = new DeviceResetEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, deviceResetEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Parse decodes no text at this address or any other. The data go to
                // SystemLanguageEventArgs just as they were cut from the payload, so any character
                // encoding is chosen there or by the handler.
                case HctProtocolAddresses.SystemLanguage:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var systemLanguageEventArgs = new SystemLanguageEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, systemLanguageEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Data at the password addresses is passed to subscribers unchanged, like any
                // other value.
                case HctProtocolAddresses.AdminPassword:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var adminPasswordEventArgs = new AdminPasswordEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, adminPasswordEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Each password address has its own EventArgs type. A handler can therefore pick
                // out one of them by type without reading the address carried in the arguments.
                case HctProtocolAddresses.MeasureCasePassword:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measureCasePasswordEventArgs = new MeasureCasePasswordEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measureCasePasswordEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.WorkflowPassword:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var workflowPasswordEventArgs = new WorkflowPasswordEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, workflowPasswordEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;

                // Parse sets nothing at this address. A message here is decoded and announced in
                // the same way as a read value, and any change to the tool's clock or the host's
                // clock happens only if a handler makes it.
                case HctProtocolAddresses.SetDate:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var setDateEventArgs = new SetDateEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, setDateEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Date and time come on separate addresses and raise separate events. A handler
                // that wants a full timestamp has to combine a SetDateEventArgs with a
                // SetTimeEventArgs itself. The parser imposes no order between them, and one can
                // arrive without the other.
                case HctProtocolAddresses.SetTime:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var setTimeEventArgs = new SetTimeEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, setTimeEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This calibration state and the factory calibration state above are independent
                // cases. A message at one address never raises the other's event type.
                case HctProtocolAddresses.CalibrationState:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var calibrationStateEventArgs = new CalibrationStateEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, calibrationStateEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This count and the MeasurementsSinceReCalibration count below arrive as separate
                // messages. The parser does not add, subtract or compare them, and either one can
                // reach handlers without the other.
                case HctProtocolAddresses.MeasureActionUntilRecalibration:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measureActionUntilRecalibrationEventArgs = new MeasureActionUntilRecalibrationEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measureActionUntilRecalibrationEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The address is written MeasurementsSinceReCalibration but the type is
                // MeasurementsSinceRecalibrationEventArgs. The two names differ in capitalisation
                // and word form, so a text search has to allow for that.
                case HctProtocolAddresses.MeasurementsSinceReCalibration:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementsSinceRecalibrationEventArgs = new MeasurementsSinceRecalibrationEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementsSinceRecalibrationEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The last and the next calibration dates are forwarded as separate events.
                // Nothing here compares them or checks that one comes before the other.
                case HctProtocolAddresses.DateLastCalibration:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var dateLastCalibrationEventArgs = new DateLastCalibrationEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, dateLastCalibrationEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This date is passed on in whatever form the tool sends it. Parse does not build
                // a DateTime or check it against the date at the SetDate address.
                case HctProtocolAddresses.DateNextCalibration:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var dateNextCalibrationEventArgs = new DateNextCalibrationEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, dateNextCalibrationEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.TraceabilityMode:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var traceabilityModeEventArgs = new TraceabilityModeEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, traceabilityModeEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The session id is not stored or compared with earlier values. Each message here
                // raises a fresh event, even when the value repeats that of the previous message.
                case HctProtocolAddresses.SessionId:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var sessionIdEventArgs = new SessionIdEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, sessionIdEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This address and MeasurementUnit further down build different types. The parser
                // does not relate the two units to each other, and it does not apply either of
                // them to the torque values forwarded below.
                case HctProtocolAddresses.StandardMeasureUnit:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var standardMeasurementUnitEventArgs = new StandardMeasurementUnitEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, standardMeasurementUnitEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.EnabledActuators:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var enabledActuatorsEventArgs = new EnabledActuatorsEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, enabledActuatorsEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.SequenceCounterBehavior:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var sequenceCounterBehaviorEventArgs = new SequenceCounterBehaviorEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, sequenceCounterBehaviorEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The threshold value is passed on without any range check. A value of any size,
                // or an empty data section, reaches the handler unchanged.
                case HctProtocolAddresses.ActuatorSignalizationThreshold:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var actuatorSignalizationThresholdEventArgs = new ActuatorSignalizationThresholdEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, actuatorSignalizationThresholdEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.EvaluationTimeFactor:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var evaluationTimeFactorEventArgs = new EvaluationTimeFactorEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, evaluationTimeFactorEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.EffectiveLength:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var effectiveLengthEventArgs = new EffectiveLengthEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, effectiveLengthEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The value is forwarded like any read value. Parse sends nothing back to the
                // tool, and this class has no method for sending at all, so any control action has
                // to be sent by other code.
                case HctProtocolAddresses.DeviceMeasurementControl:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var deviceMeasurementControlEventArgs = new DeviceMeasurementControlEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, deviceMeasurementControlEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.OperatingMode:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var operatingModeEventArgs = new OperatingModeEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, operatingModeEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The type built here is spelled MeasurementJodIdEventArgs. A handler has to test
                // for that exact name to receive messages sent to the MeasurementJobId address.
                case HctProtocolAddresses.MeasurementJobId:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementJodIdEventArgs = new MeasurementJodIdEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementJodIdEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The address is ActivePositionInWorkflow, but the type is the shorter
                // ActivePosInWorkflowEventArgs. Keep this in mind when looking up which type a
                // handler should match.
                case HctProtocolAddresses.ActivePositionInWorkflow:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var activePosInWorkflowEventArgs = new ActivePosInWorkflowEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, activePosInWorkflowEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Counter values are not checked for gaps or order. A repeated or skipped count
                // reaches handlers unchanged, and detecting either has to happen in a handler.
                case HctProtocolAddresses.SequenceCounter:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var sequenceCounterEventArgs = new SequenceCounterEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, sequenceCounterEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.MeasurementCaseConfiguration:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementCaseConfigurationEventArgs = new MeasurementCaseConfigurationEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementCaseConfigurationEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.MeasurementMode:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementModeEventArgs = new MeasurementModeEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementModeEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The upper and lower supervision values arrive independently. Nothing in Parse
                // checks that the lower value stays below the upper one, or that both are present.
                case HctProtocolAddresses.SuperVisionUpperValue:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var superVisionUpperValueEventArgs = new SuperVisionUpperValueEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, superVisionUpperValueEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.SuperVisionLowerValue:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var superVisionLowerValueEventArgs = new SuperVisionLowerValueEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, superVisionLowerValueEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The set point and the two tolerances below are three separate events. A handler
                // that validates a measurement against them has to collect all three first,
                // because the parser supplies no combined value.
                case HctProtocolAddresses.ValueSetPoint:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var valueSetPointEventArgs = new ValueSetPointEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, valueSetPointEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.UpperTolerance:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var upperToleranceEventArgs = new UpperToleranceEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, upperToleranceEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.LowerTolerance:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var lowerToleranceEventArgs = new LowerToleranceEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, lowerToleranceEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This value is handed on in the same way as the set point and the tolerances
                // above, with no conversion and no comparison against them.
                case HctProtocolAddresses.SnugTorqueValue:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var snugTorqueValueEventArgs = new SnugTorqueValueEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, snugTorqueValueEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This unit is a separate address from StandardMeasureUnit above, with its own
                // EventArgs type. Receiving one does not update or imply the other.
                case HctProtocolAddresses.MeasurementUnit:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementUnitEventArgs = new MeasurementUnitEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementUnitEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This direction of rotation and the ErrorDirectionOfRotation address near the end
                // build different types. A handler that tests for DirectionOfRotationEventArgs
                // does not receive error reports.
                case HctProtocolAddresses.DirectionOfRotation:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var directionOfRotationEventArgs = new DirectionOfRotationEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, directionOfRotationEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // PasswordProtection here and PasswordProtectedFlag further down are separate
                // addresses with differently named types. Which type a handler receives follows
                // from the header's address only.
                case HctProtocolAddresses.PasswordProtection:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var passwordProtectionEventArgs = new PasswordProtectionEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, passwordProtectionEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.MeasurementCaseName:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementCaseNameEventArgs = new MeasurementCaseNameEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementCaseNameEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The workflow id and the workflow name below arrive as separate messages. Pairing
                // a name with its id is left to the handler, since Parse keeps no record of
                // either.
                case HctProtocolAddresses.WorkflowId:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var workflowIdEventArgs = new WorkflowIdEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, workflowIdEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.WorkflowName:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var workflowNameEventArgs = new WorkflowNameEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, workflowNameEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The data for this address is handed on as it is. Any splitting into individual
                // ids happens in the EventArgs type, not here.
                case HctProtocolAddresses.MeasurementCaseIdArray:
                    // The type built here carries a Workflow prefix,
                    // WorkflowMeasurementCaseIdArrayEventArgs, which the address name
                    // MeasurementCaseIdArray lacks. Handlers have to test for the prefixed name.
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var workflowMeasurementCaseIdArrayEventArgs = new WorkflowMeasurementCaseIdArrayEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, workflowMeasurementCaseIdArrayEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.PasswordProtectedFlag:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var workflowPasswordProtectedFlagEventArgs = new WorkflowPasswordProtectedFlagEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, workflowPasswordProtectedFlagEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // Each measurement result field arrives as its own message at its own address and
                // raises its own event. A consumer that needs a complete result has to gather
                // these events itself, because the parser does not group them.
                case HctProtocolAddresses.MeasurementResultDataState:
                    // The fields of one measurement result reach handlers in exactly the order the
                    // caller passes their payloads to Parse. This class adds no sequence number or
                    // grouping key that would let handlers tell which result a field belongs to.
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementResultDataStateEventArgs = new MeasurementResultDataStateEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementResultDataStateEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.MeasurementResultDataFactoryCalibrationState:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            // Every case passes its constructor the same three arguments in the
                            // same order: the data, then the address, then the flag. The address
                            // passed is the parsed header value, which equals this case's label.
                            var measurementResultDataFactoryCalibrationStateEventArgs =
                                new MeasurementResultDataFactoryCalibrationStateEventArgs(
                                    GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementResultDataFactoryCalibrationStateEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This count and the sequence count below are different addresses with different
                // EventArgs types. They do not share an event, and neither is derived from the
                // other.
                case HctProtocolAddresses.MeasurementResultDataCount:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementResultDataCountEventArgs = new MeasurementResultDataCountEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementResultDataCountEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.MeasurementResultDataSequenceCount:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementResultDataSequenceCountEventArgs =
                                new MeasurementResultDataSequenceCountEventArgs(
                                    GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementResultDataSequenceCountEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The torque value is forwarded as the tool reports it. Parse does not look up the
                // unit addresses above, so the handler has to know the unit in effect from those
                // separate events.
                case HctProtocolAddresses.MeasurementResultDataActualTorqueInSelectedUnit:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementResultDataActualTorqueInSelectedUnitEventArgs =
                                new MeasurementResultDataActualTorqueInSelectedUnitEventArgs(
                                    GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementResultDataActualTorqueInSelectedUnitEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.MeasurementResultDataPeakTorqueInSelectedUnit:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementResultDataPeakTorqueInSelectedUnitEventArgs =
                                new MeasurementResultDataPeakTorqueInSelectedUnitEventArgs(
                                    GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementResultDataPeakTorqueInSelectedUnitEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The actual and the peak angle are independent events, just as the actual and the
                // peak torque above are. Each can arrive without its counterpart.
                case HctProtocolAddresses.MeasurementResultDataActualTighteningAngle:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementResultDataActualTighteningAngleEventArgs =
                                new MeasurementResultDataActualTighteningAngleEventArgs(
                                    GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementResultDataActualTighteningAngleEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.MeasurementResultDataPeakAngle:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var measurementResultDataPeakAngleEventArgs =
                                new MeasurementResultDataPeakAngleEventArgs(
                                    GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, measurementResultDataPeakAngleEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The parts of an error report, such as id, code, responsible value, date, time
                // and direction of rotation, come as separate messages, each raising its own
                // event. Nothing here ties them together or waits for all of them to arrive.
                case HctProtocolAddresses.ErrorWarningId:
                    // The error id is the first of several error addresses in this switch. Its
                    // position in the source says nothing about arrival order, because case order
                    // has no effect on matching.
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var errorWarningIdEventArgs = new ErrorWarningIdEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, errorWarningIdEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                // Each error part raises its event as soon as it is parsed. A handler that
                // receives ErrorCodeEventArgs cannot assume that the ErrorWarningIdEventArgs of
                // the same report has already arrived. That depends only on the order in which the
                // caller hands messages to Parse.
                case HctProtocolAddresses.ErrorCode:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var errorCodeEventArgs = new ErrorCodeEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, errorCodeEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
                // The responsible value is forwarded without reference to the unit, set point or
                // tolerance addresses. Reading it against those values happens outside Parse.
                case HctProtocolAddresses.ErrorResponsibleValue:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var errorResponsibleValueEventArgs = new ErrorResponsibleValueEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, errorResponsibleValueEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // The error date and the error time below are separate messages, much like SetDate
                // and SetTime. A handler that wants a single timestamp for the error has to join
                // them itself.
                case HctProtocolAddresses.ErrorDate:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var errorDateEventArgs = new ErrorDateEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, errorDateEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case HctProtocolAddresses.ErrorTime:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var errorTimeEventArgs = new ErrorTimeEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, errorTimeEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                // This is the error-report direction, separate from the DirectionOfRotation
                // setting above. Its EventArgs type is ErrorDirectionOfRotationEventArgs, not
                // DirectionOfRotationEventArgs.
                case HctProtocolAddresses.ErrorDirectionOfRotation:
                    switch (messageFlag)
                    {
                        case MessageFlag.ResponseDataRequest:
                        case MessageFlag.PublishData:
                            var errorDirectionOfRotationEventArgs = new ErrorDirectionOfRotationEventArgs(
                                GetPayloadData(payload, dataLength, dataOffset), address, messageFlag);

                            HctMainEvent?.Invoke(this, errorDirectionOfRotationEventArgs);
                            break;
                        case MessageFlag.RequestData:
                        case MessageFlag.TransmitData:
                        case MessageFlag.Acknowledge:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // This is the last case. To support a new address, copy a case like this one:
                    // give it a new EventArgs type assignable to HctMainEventArgs, stack
                    // ResponseDataRequest and PublishData over the Invoke call, list the three
                    // flags that are ignored, keep the default throw and keep both breaks.
                    // Otherwise messages at that address fall through the outer switch with no
                    // effect.
                    break;


            }


        }
        
        /// <summary>
        /// This is the single event for every decoded message. Subscribers tell the messages apart
        /// by the runtime type of the EventArgs, or by the address it carries. It is raised from
        /// inside Parse on the caller's thread.
        /// </summary>
        public event EventHandler<HctMainEventArgs> HctMainEvent;
    }
}
