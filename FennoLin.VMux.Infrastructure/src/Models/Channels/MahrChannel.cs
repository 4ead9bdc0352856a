/*
 * Drives one ANT radio channel as a master that talks to a single paired instrument and turns its
 * replies into data events. InitializeChannel configures the channel from PairingNumber,
 * ChannelType, ChannelFreq and EcoMode, then records it in a dictionary that every instance
 * shares, keyed by channel number. Connect must follow it: Connect subscribes to replies, opens
 * the channel and starts a two-second keep-alive timer. GetMeasurement and the timer both send
 * acknowledged messages under one lock, and IsAlive changes are posted to the WPF dispatcher.
 * Disconnect and Dispose undo this, with Dispose leaving a null slot in the dictionary so the
 * number can be taken again.
 */
using ANT_Managed_Library;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Exceptions.Ant;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class MahrChannel : ChannelBase
    {
        /// <summary>
        /// Static, so it tracks channel numbers across all instances. A null value marks a slot
        /// released by Dispose, which CheckChannelNumber treats as free.
        /// </summary>
        private static readonly Dictionary<byte, ANT_Channel> ChannelDictionary = new Dictionary<byte, ANT_Channel>();
        /// <summary>
        /// Counts consecutive failed keep-alive sends; any successful send resets it to zero.
        /// </summary>
        private int _cantReceiveAckCounter;
        /// <summary>
        /// Number of failed keep-alives that are tolerated before IsAlive is reported false.
        /// </summary>
        private int _channelIsAliveRetryCount = 3;
        /// <summary>
        /// Rolling counter written into byte 1 of each measurement request.
        /// </summary>
        private byte _responseId;
        /// <summary>
        /// Serialises acknowledged sends between the keep-alive timer thread and measurement tasks.
        /// </summary>
        private object _sendAcknowledgedLocker = new object();
        public AntUsbPort AntUsbPort { get; set; }
        private ANT_Device _antDevice;
        [JsonIgnore]
        public ANT_Device AntDevice
        {
            get => _antDevice;
            set => _antDevice = value;
        }
        private ANT_Channel _antChannel;
        [JsonIgnore]
        protected Timer _channeIsAliveTimer;
        private int _delayInMilliseconds;
        /// <summary>
        /// Minimum gap between forwarded replies; ChannelResponseHandler drops anything that
        /// arrives sooner.
        /// </summary>
        public int DelayInMilliseconds
        {
            get => _delayInMilliseconds;
            set
            {
                if (_delayInMilliseconds == value)
                    return;
                _delayInMilliseconds = value;
                OnPropertyChanged(nameof(DelayInMilliseconds));
            }
        }
        private DateTime _lastSendTime;
        private ushort _pairingNumber;
        private MahrDeviceType _channelType;
        private ChannelFreq _channelFreq;
        private EcoMode _ecoMode;
        /// <summary>
        /// Passed to setChannelID as the device number when the channel is configured.
        /// </summary>
        public virtual ushort PairingNumber
        {
            get => _pairingNumber;
            set
            {
                if (_pairingNumber == value)
                    return;
                _pairingNumber = value;
                OnPropertyChanged(nameof(PairingNumber));
            }
        }
        public MahrDeviceType ChannelType
        {
            get => _channelType;
            set
            {
                if (_channelType == value)
                    return;
                _channelType = value;
                OnPropertyChanged(nameof(ChannelType));
            }
        }
        public ChannelFreq ChannelFreq
        {
            get => _channelFreq;
            set
            {
                if (_channelFreq == value)
                    return;
                _channelFreq = value;
                OnPropertyChanged(nameof(ChannelFreq));
            }
        }
        public EcoMode EcoMode
        {
            get => _ecoMode;
            set
            {
                if (_ecoMode == value)
                    return;
                _ecoMode = value;
                OnPropertyChanged(nameof(EcoMode));
            }
        }
        [JsonIgnore]
        public IEnumerable<ChannelFreq> ChannelFreqs =>
            Enum.GetValues(typeof(ChannelFreq)).Cast<ChannelFreq>();
        [JsonIgnore]
        public IEnumerable<EcoMode> EcoModes =>
            Enum.GetValues(typeof(EcoMode)).Cast<EcoMode>();

        public MahrChannel() : base()
        {
            IsActive = true;
            // The command's only effect is to flip IsActive, which gates ChannelResponseHandler;
            // the channel stays open either way.
            EnableDisableCommand = new ActionCommand(CommandAction, CommandCanExecute);
        }

        private void CommandAction(object b)
        {
            if (IsActive)
                Disable();
            else
                Enable();
        }
        private bool CommandCanExecute(object arg)
        {
            return true;
        }

        protected override void SetVirtualChannelAsTelegramString()
        {
            // Plain decimal text of the number, e.g. 12 gives "12".
            TelegramString = VirtualChannelNumber.ToString();
        }

        public override void InitializeChannel()
        {
            // Drops any keep-alive timer left from an earlier connection before reconfiguring.
            _channeIsAliveTimer?.Dispose();

            if (_antDevice == null)
            {
                // Subscribes to the port's device event so a later device can be stored in
                // _antDevice. The throw still follows, so the caller must retry once the device is
                // there.
                BindAntDevice();
                throw new MahrChannelAntDeviceNotAvailableException(Resources.AntDeviceNotAvailable);
            }

            // May change ChannelNumber before the channel is fetched, so it must run first.
            CheckChannelNumber();

            _antChannel = _antDevice.getChannel(ChannelNumber);

            if (_antChannel == null)
            {
                throw new ANT_Exception(string.Format("Channel {0} is null and can not be initialized", ChannelNumber));
                
            }
            ANT_ChannelStatus channelStatus = _antChannel.requestStatus(MahrGlobals.ResponseWaitTime);

            if (channelStatus.ChannelType != ANT_ReferenceLibrary.ChannelType.BASE_Master_Transmit_0x10)
            {
                // assign it as master unless it is already bound as master
                assignChannel(ANT_ReferenceLibrary.ChannelType.BASE_Master_Transmit_0x10, 0, MahrGlobals.ResponseWaitTime);
            }

            // Uses the pairing number as the device number, the ChannelType byte as the device
            // type ID, and transmission type 1.
            if (!setChannelID(PairingNumber, true, (byte)ChannelType, 1, MahrGlobals.ResponseWaitTime))
            {
                throw new ANT_Exception(string.Format("Channel {0} set channel failed", ChannelNumber));
            }

            if (!setChannelFreq((byte)ChannelFreq, MahrGlobals.ResponseWaitTime))
            {
                throw new ANT_Exception(string.Format("Channel {0} set channel frequence failed", ChannelNumber));
            }

            // The EcoMode value is cast and sent directly as the channel message period.
            if (!setChannelPeriod((ushort)EcoMode, MahrGlobals.ResponseWaitTime))
            {
                throw new ANT_Exception(string.Format("Channel {0} set eco mode failed", ChannelNumber));
            }

            // Registers or replaces this channel under its hardware number. This lets later calls
            // to CheckChannelNumber recognise the slot as belonging to this instance.
            if (ChannelDictionary.ContainsKey(_antChannel.getChannelNum()))
                ChannelDictionary[_antChannel.getChannelNum()] = _antChannel;
            else
                ChannelDictionary.Add(_antChannel.getChannelNum(), _antChannel);

            MessageLogger<MahrChannel>.LogVerbose(nameof(InitializeChannel), DeviceName, "Channel is initialized");
        }

        private void BindAntDevice()
        {
            if (AntUsbPort == null)
            {
                // Falls back to the parent device's communication port when no port was set.
                AntUsbPort = ((IConnect)this.ParentDevice)?.CommunicationPort as AntUsbPort;
                if (AntUsbPort == null)
                    throw new NullReferenceException(nameof(AntUsbPort));
            }
            // Removing before adding keeps repeated calls from attaching the handler twice.
            AntUsbPort.AntUsbPortStateChanged -= AntUsbPort_AntUsbPortStateChanged;
            AntUsbPort.AntUsbPortStateChanged += AntUsbPort_AntUsbPortStateChanged;

            AntUsbPort.AntDeviceStateChanged -= AntUsbPort_AntDeviceStateChanged;
            AntUsbPort.AntDeviceStateChanged += AntUsbPort_AntDeviceStateChanged;
        }

        private void AntUsbPort_AntDeviceStateChanged(ANT_Device obj)
        {
            // Stores the device reported by the port so that the next InitializeChannel can
            // proceed.
            _antDevice = obj;
        }

        private void CheckChannelNumber()
        {
            // No conflict if the number is unregistered or already held by this instance's
            // channel.
            if ((ChannelDictionary.ContainsKey((byte)ChannelNumber)) == false
                || ReferenceEquals(ChannelDictionary[(byte)ChannelNumber], _antChannel))
                return;

            // Only numbers below the requested one are searched. If none of them is free, the
            // channel cannot be initialized because that slot is already registered.
            for (byte i = 0; i < ChannelNumber; i++)
            {
                // A slot counts as free if it was never registered or was nulled by Dispose.
                // Example: requested 3, slots 0 and 1 in use, 2 null, so ChannelNumber becomes 2.
                if (!ChannelDictionary.TryGetValue(i, out var channel) || channel == null)
                {
                    ChannelNumber = i;
                    return;
                }
            }

            throw new ANT_Exception(string.Format("Channel {0} is already in use and no free channel was found", ChannelNumber));
        }

        private void StartTimer()
        {
            // Created disabled so the handler is attached before the first tick.
            _channeIsAliveTimer = new Timer(2000)
            {
                Enabled = false,
                AutoReset = true,
            };
            _channeIsAliveTimer.Elapsed += ChannelIsAliveTimerOnElapsed;
            _channeIsAliveTimer.Enabled = true;
        }

        /// <summary>
        /// Runs on a timer thread every 2000 ms and pings the instrument with the alive bytes.
        /// </summary>
        private void ChannelIsAliveTimerOnElapsed(object o, ElapsedEventArgs elapsedEventArgs)
        {
            var aliveState = false;

            ANT_ReferenceLibrary.MessagingReturnCode res;
            lock (_sendAcknowledgedLocker)
            {
                res = _antChannel.sendAcknowledgedData(MahrGlobals.AliveBytes, MahrGlobals.ResponseWaitTime);
            }

            if (res == ANT_ReferenceLibrary.MessagingReturnCode.Pass)
            {
                _cantReceiveAckCounter = 0;
                aliveState = true;
            }
            else
            {
                ++_cantReceiveAckCounter;
                MessageLogger<MahrChannel>.LogWarning(nameof(ChannelIsAliveTimerOnElapsed), DeviceName,
                    "Send acknowledge data failed! Result : " + res.ToString());
            }

            // A success is published at once, but failures are published only from the fourth in a
            // row onward. With a retry count of 3, failures 1 to 3 leave IsAlive unchanged, and
            // failure 4 and each later one post false.
            if (_cantReceiveAckCounter == 0 || _cantReceiveAckCounter > _channelIsAliveRetryCount)
            {
                // Marshals the change to the UI dispatcher because this runs off the UI thread.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
                {
                    IsAlive = aliveState;
                    OnIsAliveChanged(this, IsAlive);
                }));
            }
        }

        public override void Dispose()
        {
            IsAlive = false;

            if (_channeIsAliveTimer != null)
            {
                _channeIsAliveTimer.Enabled = false;
            }

            _channeIsAliveTimer?.Dispose();

            try
            {
                // Assigning through the indexer nulls the slot rather than removing it, so the
                // number stays counted but can be reused.
                ChannelDictionary[(byte)ChannelNumber] = null;
                MessageLogger<MahrChannel>.LogVerbose(nameof(Dispose), DeviceName, "Dispose channel and set position in channel dictionary null");
            }
            catch (Exception e2)
            {
                MessageLogger<MahrChannel>.LogError(e2, nameof(Dispose), DeviceName, "Error occurred while setting channel position in dictionary to null. ");
            }

            try
            {
                _antChannel?.Dispose();
                _antChannel = null;
            }
            catch (Exception e)
            {
                MessageLogger<MahrChannel>.LogError(e, nameof(Dispose), DeviceName, "Error occurred while disposing _antChannel. ");
            }

            IsAlive = false;
        }

        public int GetChannelNumber()
        {
            // Count includes slots nulled by Dispose, so it is the number of channel numbers ever
            // registered, not the number open.
            return ChannelDictionary.Count;
        }

        public virtual byte getChannelNum()
        {
            // Resyncs ChannelNumber with the number the hardware channel reports.
            ChannelNumber = _antChannel.getChannelNum();
            return (byte)ChannelNumber;
        }

        public override void GetMeasurement(string baseId = null)
        {
            // Runs in the background so the caller does not wait up to ResponseWaitTime for the
            // acknowledgement.
            Task.Factory.StartNew(() =>
            {
                // The counter cycles 1 to 6 while sends pass, and is reset to 0 after a successful
                // send once it exceeds 5. Failed sends do not reset it, and as a byte it wraps
                // from 255 to 0.
                _responseId++;
                var msg = MahrGlobals.RequestBytes;
                msg[1] = _responseId;
                ANT_ReferenceLibrary.MessagingReturnCode result;
                lock (_sendAcknowledgedLocker)
                {
                    result = _antChannel.sendAcknowledgedData(msg, MahrGlobals.ResponseWaitTime);
                }

                if (result != ANT_ReferenceLibrary.MessagingReturnCode.Pass)
                {
                    // Two-digit virtual channel number plus the global timeout suffix, e.g. 7
                    // gives "07" followed by the suffix.
                    var timeout = string.Format("{0:D2}", VirtualChannelNumber) + GlobalStrings.ChannelTimeOutString;
                    // The result is only used to test for empty; a value that cannot be
                    // represented is logged and dropped.
                    var value = Parser.ParseChannel(this, timeout);
                    if (string.IsNullOrEmpty(value))
                    {
                        MessageLogger<MahrChannel>.LogVerbose(nameof(GetMeasurement), DeviceName,
                            $"Virtual channel no. {VirtualChannelNumber}. Instrument is down and the global timeout channel string will not be send because the protocol does not support channel numbers > 9");
                        return;
                    }
                    // MahrDevice parses what its channels hand on, so the timeout goes on unparsed.
                    OnDataReceived(this, timeout);

                }
                else if (_responseId > 5)
                {
                    _responseId = 0;
                }
            });
        }

        public virtual bool assignChannel(ANT_ReferenceLibrary.ChannelType channelTypeByte, byte networkNumber, uint responseWaitTime)
        {
            return _antChannel.assignChannel(channelTypeByte, networkNumber, responseWaitTime);
        }

        public virtual bool assignChannelExt(ANT_ReferenceLibrary.ChannelType channelTypeByte, byte networkNumber, ANT_ReferenceLibrary.ChannelTypeExtended extAssignByte, uint responseWaitTime)
        {
            return _antChannel.assignChannelExt(channelTypeByte, networkNumber, extAssignByte, responseWaitTime);
        }

        public virtual bool unassignChannel(uint responseWaitTime)
        {
            return _antChannel.unassignChannel(responseWaitTime);
        }

        public virtual bool setChannelID(ushort deviceNumber, bool pairingEnabled, byte deviceTypeId, byte transmissionTypeId, uint responseWaitTime)
        {
            // Returns false with no channel, which InitializeChannel turns into an exception.
            if (_antChannel == null) return false;
            MessageLogger<MahrChannel>.LogVerbose("SetChannelID", DeviceName, $"Set channel pairing number to {deviceNumber} . Pairing enabled {pairingEnabled} . DeviceType ID : {deviceTypeId}");
            return _antChannel.setChannelID(deviceNumber, pairingEnabled, deviceTypeId, transmissionTypeId, responseWaitTime);
        }

        public virtual bool setChannelPeriod(ushort messagePeriod, uint responseWaitTime)
        {
            if (_antChannel == null) return false;
            MessageLogger<MahrChannel>.LogVerbose("SetChannelPeriod", DeviceName, $"Set channel eco mode to {messagePeriod}");
            return _antChannel.setChannelPeriod(messagePeriod, responseWaitTime);
        }

        public virtual bool setChannelFreq(byte rfFreqOffset, uint responseWaitTime)
        {
            if (_antChannel == null) return false;
            MessageLogger<MahrChannel>.LogVerbose("SetChannelFreq", DeviceName, $"Set channel frequency to {rfFreqOffset}");
            return _antChannel.setChannelFreq(rfFreqOffset, responseWaitTime);
        }

        public override void Connect()
        {
            // Initialization comes first because it can throw and can change ChannelNumber.
            // BindAntDevice then makes sure the port events are hooked even when a device was
            // already present.
            InitializeChannel();
            BindAntDevice();

            if (_channeIsAliveTimer != null)
            {
                _channeIsAliveTimer.Enabled = false;
            }

            // Starts the throttle window, so replies within DelayInMilliseconds of connecting are
            // dropped.
            _lastSendTime = DateTime.Now;
            // Unsubscribing first prevents duplicate reply events across reconnects.
            _antChannel.channelResponse -= ChannelResponseHandler;
            _antChannel.channelResponse += ChannelResponseHandler;
            // IsAlive starts as the result of opening the channel; after that the keep-alive timer
            // maintains it.
            IsAlive = _antChannel.openChannel(MahrGlobals.ResponseWaitTime);
            StartTimer();
        }

        private void AntUsbPort_AntUsbPortStateChanged(bool b)
        {
            // A true state from the port tears the channel down; false is ignored.
            if (b)
                Disconnect();
        }

        private void CloseChannel()
        {
            if (_channeIsAliveTimer != null)
            {
                _channeIsAliveTimer.Enabled = false;
            }

            // Stops the keep-alive timer first so it cannot post a true IsAlive after this.
            SetAliveState(false);
        }

        private void ChannelResponseHandler(ANT_Response response)
        {
            // Replies with ID 0x40 are never forwarded.
            if (response.responseID == 0x40)
            {
                return;
            }
            else
            {
                if (!IsActive) return;

                // Throttles forwarding. For example, with a 500 ms delay, a reply 300 ms after the
                // last forwarded one is dropped, while one 600 ms after is forwarded and restarts
                // the window.
                if ((DateTime.Now - _lastSendTime).TotalMilliseconds <= DelayInMilliseconds)
                    return;
                _lastSendTime = DateTime.Now;

                Task.Factory.StartNew(() =>
                {
                    // Only 9-byte payloads are forwarded, as hyphenated hex text such as
                    // "01-A2-...".
                    if (response.messageContents.Length != 9) return;
                    OnDataReceived(this, BitConverter.ToString(response.messageContents));
                });
            }
        }

        public virtual ANT_ReferenceLibrary.MessagingReturnCode sendAcknowledgedData(byte[] data, uint ackWaitTime)
        {
            // Reports Cancelled instead of throwing when no channel exists.
            return _antChannel?.sendAcknowledgedData(data, ackWaitTime) ?? ANT_ReferenceLibrary.MessagingReturnCode.Cancelled;
        }

        public override void Disconnect()
        {
            CloseChannel();

            if (_antChannel == null)
                return;

            try
            {
                // Unhooking before closing stops replies arriving during shutdown from raising
                // data events.
                _antChannel.channelResponse -= ChannelResponseHandler;
                _antChannel.closeChannel(MahrGlobals.ResponseWaitTime);
            }
            catch (Exception e)
            {
                SetAliveState(false);
                MessageLogger<MahrChannel>.LogError(e, nameof(Disconnect), DeviceName, "Exception Handling. ");
            }

            // After a short pause, false is posted again so that the last dispatched state is not
            // alive.
            System.Threading.Thread.Sleep(100);
            SetAliveState(false);
        }

        /// <summary>
        /// Fire-and-forget update on the UI dispatcher. Any exception from dispatching is
        /// swallowed, so teardown paths continue.
        /// </summary>
        private async void SetAliveState(bool isAlive)
        {
            try
            {
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    this.IsAlive = isAlive;
                    return isAlive;
                });
            }
            catch (Exception) { }
        }

        public override void Enable()
        {
            // Only reopens the gate in ChannelResponseHandler; it does not reconnect the channel.
            IsActive = true;
        }

        public override void Disable()
        {
            IsActive = false;
        }
    }
}
