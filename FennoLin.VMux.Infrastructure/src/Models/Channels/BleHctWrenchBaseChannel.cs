/*
 * Acts as the abstract base for a Bluetooth LE torque-wrench channel. It holds the wrench's
 * settings and live torque and angle readings as change-notifying properties, and it wires GATT
 * notifications for a Tx characteristic and four live-data characteristics that derived classes
 * supply. It writes commands to the Rx characteristic and turns the current readings into text
 * passed to OnDataReceived, choosing which values to send by MeasureMode. Connection state moves
 * to Connected only after the Tx subscription succeeds, and EnableAsync turns any failure there
 * into Disconnected with IsAlive false. A companion angle channel is created and added to the
 * device separately, and Enable, Disable and angle-based measurements use it.
 */
using System;
using System.Globalization;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Infrastructure.Models.Devices;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.Hct.Enums;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    /// <summary>
    /// Derived classes must assign LiveDataService and the four Live*Characteristic fields before
    /// calling InitializeLiveCharacteristicsAsync, because any field still null is skipped and
    /// receives no notifications. They also implement the six abstract hooks that react to mode,
    /// unit and notification changes.
    /// </summary>
    public abstract class BleHctWrenchBaseChannel : BleWinChannel
    {
        /// <summary>
        /// The companion channel is set lazily by AddTighteningChannelToDevice. Disable
        /// dereferences it without a null check, so AddTighteningChannelToDevice must run before
        /// Disable is called. Enable needs it only when MeasureMode is one of the three angle
        /// modes.
        /// </summary>
        [JsonIgnore] private BleHctWrenchAngleChannel angleChannel;
        [JsonIgnore] private bool directionOfRotation;
        private ToolType toolType;
        private HctTorqueWrenchType torqueWrenchType;
        private bool isManualSendData;
        /// <summary>
        /// These live-data handles are protected so that derived classes can fill them in.
        /// DisconnectAsync unsubscribes them, disposes the service and then resets all five to
        /// null, so they must be assigned again before the next subscription.
        /// </summary>
        [JsonIgnore] protected GattDeviceService LiveDataService;
        [JsonIgnore] protected GattCharacteristic LiveActualTorqueCharacteristic;
        [JsonIgnore] protected GattCharacteristic LivePeakTorqueCharacteristic;
        [JsonIgnore] protected GattCharacteristic LiveActualAngleCharacteristic;
        [JsonIgnore] protected GattCharacteristic LivePeakAngleCharacteristic;
        /// <summary>
        /// The setpoint, supervision and limit values are plain settings here. No code in this
        /// class reads them.
        /// </summary>
        [JsonIgnore] private double setPoint;
        [JsonIgnore] private double superVisionUpperValue;
        [JsonIgnore] private double superVisionLowerValue;
        [JsonIgnore] private double upperLimit;
        [JsonIgnore] private double lowerLimit;
        [JsonIgnore] private double snugTorque;
        /// <summary>
        /// These four live readings are the values FireSendMeasurementAsync formats and sends.
        /// InitializeValuesAsync resets them to zero.
        /// </summary>
        [JsonIgnore] private double actualTorque;
        [JsonIgnore] private double peakTorque;
        [JsonIgnore] private double tighteningAngle;
        [JsonIgnore] private double peakAngle;
        [JsonIgnore] private int sequenceCount;
        [JsonIgnore] private MeasureMode measureMode;
        [JsonIgnore] private MeasurementUnit unit;
        /// <summary>
        /// ValueFormat.ToString() is passed as the numeric format string to double.ToString when
        /// measurements are sent. Whatever it yields must therefore be accepted as a .NET format
        /// pattern.
        /// </summary>
        [JsonIgnore] private ValueFormatHelper valueFormatHelper;
        [JsonIgnore] private ValueFormat valueFormat;

        [JsonIgnore]
        public BleHctWrenchAngleChannel AngleChannel
        {
            get => angleChannel;
            protected set => angleChannel = value;
        }

        [JsonIgnore]
        public bool DirectionOfRotation
        {
            get => directionOfRotation;
            set
            {
                directionOfRotation = value;
                OnPropertyChanged(nameof(DirectionOfRotation));
            }
        }

        /// <summary>
        /// The type and manual-send flag properties carry no JsonIgnore, unlike the live values and
        /// settings. They are therefore kept when the channel is serialized with System.Text.Json.
        /// </summary>
        public ToolType ToolType
        {
            get => toolType;
            protected set => toolType = value;
        }

        public HctTorqueWrenchType HctTorqueWrenchType
        {
            get => torqueWrenchType;
            set => torqueWrenchType = value;
        }

        public bool IsManualSendData
        {
            get => isManualSendData;
            set
            {
                isManualSendData = value;
                OnPropertyChanged(nameof(IsManualSendData));
            }
        }

        [JsonIgnore]
        public double SetPoint
        {
            get => setPoint;
            set
            {
                setPoint = value;
                OnPropertyChanged(nameof(SetPoint));
            }
        }

        [JsonIgnore]
        public double SuperVisionUpperValue
        {
            get => superVisionUpperValue;
            set
            {
                superVisionUpperValue = value;
                OnPropertyChanged(nameof(SuperVisionUpperValue));
            }
        }

        [JsonIgnore]
        public double SuperVisionLowerValue
        {
            get => superVisionLowerValue;
            set
            {
                superVisionLowerValue = value;
                OnPropertyChanged(nameof(SuperVisionLowerValue));
            }
        }

        [JsonIgnore]
        public double UpperLimit
        {
            get => upperLimit;
            set
            {
                upperLimit = value;
                OnPropertyChanged(nameof(UpperLimit));
            }
        }

        [JsonIgnore]
        public double LowerLimit
        {
            get => lowerLimit;
            set
            {
                lowerLimit = value;
                OnPropertyChanged(nameof(LowerLimit));
            }
        }

        [JsonIgnore]
        public double SnugTorque
        {
            get => snugTorque;
            set
            {
                snugTorque = value;
                OnPropertyChanged(nameof(SnugTorque));
            }
        }

        [JsonIgnore]
        public double ActualTorque
        {
            get => actualTorque;
            set
            {
                actualTorque = value;
                OnPropertyChanged(nameof(ActualTorque));
            }
        }

        [JsonIgnore]
        public double PeakTorque
        {
            get => peakTorque;
            set
            {
                peakTorque = value;
                OnPropertyChanged(nameof(PeakTorque));
            }
        }

        [JsonIgnore]
        public double TighteningAngle
        {
            get => tighteningAngle;
            set
            {
                tighteningAngle = value;
                OnPropertyChanged(nameof(TighteningAngle));
            }
        }

        [JsonIgnore]
        public double PeakAngle
        {
            get => peakAngle;
            set
            {
                peakAngle = value;
                OnPropertyChanged(nameof(PeakAngle));
            }
        }

        [JsonIgnore]
        public int SequenceCount
        {
            get => sequenceCount;
            set
            {
                sequenceCount = value;
                OnPropertyChanged(nameof(SequenceCount));
            }
        }

        [JsonIgnore]
        public MeasureMode MeasureMode
        {
            // The setter has no equality check, so assigning the same mode again still raises
            // PropertyChanged and calls OnMeasureModeChanged. Derived handlers must tolerate
            // repeated calls.
            get => measureMode;
            set
            {
                measureMode = value;
                OnPropertyChanged(nameof(MeasureMode));
                OnMeasureModeChanged(measureMode);
            }
        }

        [JsonIgnore]
        public MeasurementUnit Unit
        {
            get => unit;
            set
            {
                // Unlike MeasureMode, an unchanged unit returns early, so OnMeasurementUnitChanged
                // runs only on a real change. For example, setting the current unit a second time
                // does nothing.
                if (unit == value) return;
                unit = value;
                OnPropertyChanged(nameof(Unit));
                OnMeasurementUnitChanged(unit);
            }
        }

        [JsonIgnore]
        public ValueFormatHelper ValueFormatHelper
        {
            get => valueFormatHelper;
            protected set => valueFormatHelper = value;
        }

        [JsonIgnore]
        public ValueFormat ValueFormat
        {
            get => valueFormat;
            set
            {
                valueFormat = value;
                OnPropertyChanged(nameof(ValueFormat));
            }
        }

        /// <summary>
        /// The four notification handlers are passed as method groups both when subscribing and
        /// when unsubscribing. Delegates built from the same method on the same instance compare
        /// equal, so removal matches the earlier registration.
        /// </summary>
        protected abstract void OnMeasureModeChanged(MeasureMode measureMode);
        public abstract void OnMeasurementUnitChanged(MeasurementUnit unit);
        protected abstract void OnLiveActualTorqueValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args);
        protected abstract void OnLivePeakTorqueValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args);
        protected abstract void OnLiveActualAngleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args);
        protected abstract void OnLivePeakAngleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args);

        /// <summary>
        /// Subscribes each live characteristic independently. A null characteristic is skipped, and
        /// an exception is logged and swallowed so the remaining characteristics are still tried.
        /// The boolean that SubscribeCharacteristicForNotification returns is ignored here, so
        /// callers cannot tell which subscriptions succeeded.
        /// </summary>
        protected async Task InitializeLiveCharacteristicsAsync()
        {
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE START ...");
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE Getting LiveActualTorqueCharacteristic");
            if (LiveActualTorqueCharacteristic != null)
            {
                try
                {
                    await SubscribeCharacteristicForNotification(LiveActualTorqueCharacteristic, OnLiveActualTorqueValueChanged);
                }
                catch (Exception ex)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(ex, nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE Subscribe LIVE TORQUE characteristic Exception Handling. ");
                }
            }
            
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE Getting LivePeakTorqueCharacteristic");
            if (LivePeakTorqueCharacteristic != null)
            {
                try
                {
                    await SubscribeCharacteristicForNotification(LivePeakTorqueCharacteristic, OnLivePeakTorqueValueChanged);
                }
                catch (Exception ex)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(ex, nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE Subscribe LIVE TORQUE PEAK Characteristic Exception Handling. ");
                }
            }
            
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE Getting LiveActualAngleCharacteristic");
            if (LiveActualAngleCharacteristic != null)
            {
                try
                {
                    await SubscribeCharacteristicForNotification(LiveActualAngleCharacteristic, OnLiveActualAngleValueChanged);
                }
                catch (Exception ex)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(ex, nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE Subscribe LIVE ANGLE Characteristic Exception Handling. ");
                }
            }
            
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE Getting LivePeakAngleCharacteristic");
            if (LivePeakAngleCharacteristic != null)
            {
                try
                {
                    await SubscribeCharacteristicForNotification(LivePeakAngleCharacteristic, OnLivePeakAngleValueChanged);
                }
                catch (Exception ex)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(ex, nameof(InitializeLiveCharacteristicsAsync), DeviceName, "HCT BASE Subscribe LIVE ANGLE PEAK Characteristic Exception Handling. ");
                }
            }
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(InitializeLiveCharacteristicsAsync), DeviceName, " ... HCT BASE END");
        }
        
        /// <summary>
        /// Completes the link by subscribing Tx notifications. A missing Tx only logs a warning and
        /// leaves ChannelState untouched. A false result also only warns. An exception is logged
        /// and rethrown so that EnableAsync can mark the channel Disconnected.
        /// </summary>
        protected override async Task InitializeTxCharacteristicAsync()
        {
            if (TxCharacteristic == null)
            {
                MessageLogger<BleHctWrenchBaseChannel>.LogWarning(nameof(InitializeTxCharacteristicAsync), DeviceName, "HCT BASE Tx characteristic is not available. Tx is of type NULL ");
                return;
            }
            
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, "HCT BASE START ...");
            try
            {
                if(await SubscribeCharacteristicForNotification(TxCharacteristic, TxCharacteristicOnValueChanged))
                {
                    // The state write happens under LockObject, the same lock EnableAsync takes
                    // when it sets Disconnected. This keeps the two transitions from interleaving.
                    lock (LockObject)
                    {
                        ChannelState = BleDeviceState.Connected;
                    }

                    MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, " ... HCT BASE END");
                }
                else
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogWarning(nameof(InitializeTxCharacteristicAsync), DeviceName, "HCT BASE Subscribing tx for notification FAILED ");
                }
            }
            catch (Exception e)
            {
                MessageLogger<BleHctWrenchBaseChannel>.LogError(e, nameof(InitializeTxCharacteristicAsync), DeviceName, $"HCT BASe Something went wrong while subscribing tx for notification Details : {e.Message}");
                throw;
            }
        }
        
         /// <summary>
         /// Reverses InitializeLiveCharacteristicsAsync one characteristic at a time, so one
         /// failure does not stop the rest. ObjectDisposedException is dropped without logging. Any
         /// other exception is logged and swallowed, so the method itself does not throw from an
         /// unsubscribe.
         /// </summary>
         protected async Task UnsubscribeLiveDataCharacteristics()
        {
            if (LiveActualTorqueCharacteristic != null)
            {
                try
                {
                    await UnSubscribeCharacteristic(LiveActualTorqueCharacteristic, OnLiveActualTorqueValueChanged);
                }
                catch (ObjectDisposedException) { }
                catch (Exception ex)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(ex, nameof(UnsubscribeLiveDataCharacteristics), DeviceName, "HCT BASE Live Actual Torque Exception Handling. ");
                }
            }
            
            if (LivePeakTorqueCharacteristic != null)
            {
                try
                {
                    await UnSubscribeCharacteristic(LivePeakTorqueCharacteristic, OnLivePeakTorqueValueChanged);
                }
                catch (ObjectDisposedException) { }
                catch (Exception ex)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(ex, nameof(UnsubscribeLiveDataCharacteristics), DeviceName, "HCT BASE Live Peak Torque Exception Handling. ");
                }
            }

            if (LiveActualAngleCharacteristic != null)
            {
                try
                {
                    await UnSubscribeCharacteristic(LiveActualAngleCharacteristic, OnLiveActualAngleValueChanged);
                }
                catch (ObjectDisposedException) { }
                catch (Exception ex)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(ex, nameof(UnsubscribeLiveDataCharacteristics), DeviceName, "HCT BASE Live Angle Exception Handling. ");
                }
            }
            
            if (LivePeakAngleCharacteristic != null)
            {
                try
                {
                    await UnSubscribeCharacteristic(LivePeakAngleCharacteristic, OnLivePeakAngleValueChanged);
                }
                catch (ObjectDisposedException) { }
                catch (Exception ex)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(ex, nameof(UnsubscribeLiveDataCharacteristics), DeviceName, "HCT BASE Peak Angle Exception Handling. ");
                }
            }
        }

        /// <summary>
        /// Formats the current readings on a thread-pool task and hands them to OnDataReceived. A
        /// "return" inside the lambda ends only that lambda, and the end log line still runs. If
        /// the torque value parses to empty, the angle value is not sent either.
        /// </summary>
        protected async Task FireSendMeasurementAsync()
        {
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(FireSendMeasurementAsync), DeviceName, "HCT BASE START ...");
            
            await Task.Run(() =>
            {
                switch (MeasureMode)
                {
                    // Triggering without supervision sends PeakTorque. For instance, if
                    // ValueFormat yields "F2", a PeakTorque of 12.5 becomes "12.50" before
                    // Parser.ParseChannel sees it.
                    case MeasureMode.TorqueTriggeringNoSupervision:
                    {
                        var value = Parser.ParseChannel(this, PeakTorque.ToString(ValueFormat.ToString(), CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(value)) return;
                        OnDataReceived(this, value);
                        break;
                    }
                    // Indicating mode sends the running ActualTorque rather than the peak.
                    case MeasureMode.TorqueIndicating:
                    {
                        var value = Parser.ParseChannel(this, ActualTorque.ToString(ValueFormat.ToString(), CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(value)) return;
                        OnDataReceived(this, value);
                        break;
                    }
                    // This mode sends ActualTorque, not PeakTorque, and is followed by PeakAngle.
                    // The angle is parsed against AngleChannel, but OnDataReceived still reports
                    // this channel as the sender.
                    case MeasureMode.TorqueTriggeringWithAngleSupervision:
                    {
                        var value = Parser.ParseChannel(this, ActualTorque.ToString(ValueFormat.ToString(), CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(value)) return;
                        OnDataReceived(this, value);

                        var angle = Parser.ParseChannel(AngleChannel, PeakAngle.ToString(ValueFormat.ToString(), CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(angle)) return;
                        OnDataReceived(this, angle);
                        break;
                    }
                    // Both angle modes send the same pair, PeakTorque and then PeakAngle. The
                    // branches differ only in which enum value selects them.
                    case MeasureMode.AngleNoSupervision:
                    {
                        var value = Parser.ParseChannel(this, PeakTorque.ToString(ValueFormat.ToString(), CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(value)) return;
                        OnDataReceived(this, value);
                        
                        var angle = Parser.ParseChannel(AngleChannel, PeakAngle.ToString(ValueFormat.ToString(), CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(angle)) return;
                        OnDataReceived(this, angle);
                        break;
                    }
                    case MeasureMode.AngleWithTorqueSupervision:
                    {
                        var value = Parser.ParseChannel(this, PeakTorque.ToString(ValueFormat.ToString(), CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(value)) return;
                        OnDataReceived(this, value);

                        var angle = Parser.ParseChannel(AngleChannel, PeakAngle.ToString(ValueFormat.ToString(), CultureInfo.InvariantCulture));
                        if (string.IsNullOrEmpty(angle)) return;
                        OnDataReceived(this, angle);
                        break;
                    }
                    // An unknown mode sends nothing and only warns.
                    case MeasureMode.UnKnown:
                        MessageLogger<BleHctWrenchBaseChannel>.LogWarning(nameof(FireSendMeasurementAsync), DeviceName, "HCT BASE MeasureMode is unknown");
                        break;
                    default:
                        // Any other enum value throws inside Task.Run. The exception surfaces to
                        // the caller through the await.
                        throw new ArgumentOutOfRangeException();
                }
            });
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(FireSendMeasurementAsync), DeviceName, " ... HCT BASE END");
        }

        /// <summary>
        /// Zeroes the live readings through the WPF dispatcher. Each setter raises PropertyChanged,
        /// so the updates are marshalled to the UI thread and the method completes only after all
        /// four are set.
        /// </summary>
        protected async Task InitializeValuesAsync()
        {
            await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                ActualTorque = 0;
                PeakTorque = 0;
                TighteningAngle = 0;
                PeakAngle = 0;
            });
        }

        /// <summary>
        /// This method is async void, so exceptions cannot reach a caller and both catch blocks
        /// must end in a consistent state. Either failure path sets Disconnected with IsAlive false
        /// under LockObject. An inactive channel returns before anything is logged or subscribed.
        /// </summary>
        protected override async void EnableAsync()
        {
            if (!IsActive)
            {
                return;
            }
            
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(EnableAsync), DeviceName, "HCT BASE START ...");

            try
            {
                // Only the Tx characteristic is set up here. Success is reflected by
                // InitializeTxCharacteristicAsync setting Connected.
                await InitializeTxCharacteristicAsync();
            }
            catch (BleWinSubscribeNotificationException e)
            {
                MessageLogger<BleHctWrenchBaseChannel>.LogError(e, nameof(EnableAsync), DeviceName, "HCT BASE BleWinSubscribeNotificationException Handling. ");
                lock (LockObject)
                {
                    ChannelState = BleDeviceState.Disconnected;
                    IsAlive = false;
                }
            }
            catch (Exception e)
            {
                MessageLogger<BleHctWrenchBaseChannel>.LogError(e, nameof(EnableAsync), DeviceName, "Exception Handling. ");
                lock (LockObject)
                {
                    ChannelState = BleDeviceState.Disconnected;
                    IsAlive = false;
                }
            }
            
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(EnableAsync),DeviceName, " ... HCT BASE END");
        }

        /// <summary>
        /// Tears down the live data before the base disconnect. Handlers are removed first, while
        /// the characteristics are still usable, and only then is the service disposed. A disposal
        /// error is logged, and the "disposed" message is still written.
        /// </summary>
        protected override async Task DisconnectAsync()
        {
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(DisconnectAsync), DeviceName, "HCT BASE START ...");

            if (BleDevice != null)
            {
                MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(DisconnectAsync), DeviceName, "HCT BASE Start unsubscribe live data characteristics");
                await UnsubscribeLiveDataCharacteristics();
                
                try
                {
                    LiveDataService?.Dispose();
                }
                catch (Exception e)
                {
                    MessageLogger<BleHctWrenchBaseChannel>.LogError(e, nameof(DisconnectAsync), DeviceName, "HCT BASE Exception Handling. ");
                }

                MessageLogger<BleHctWrenchBaseChannel>.Log(nameof(DisconnectAsync), DeviceName, "HCT BASE LiveDataService disposed");
            }

            // The references are cleared even when BleDevice is null, so a later connect never
            // reuses stale handles. The base DisconnectAsync runs last, after this cleanup.
            LiveDataService = null;
            LiveActualTorqueCharacteristic = null;
            LivePeakTorqueCharacteristic = null;
            LiveActualAngleCharacteristic = null;
            LivePeakAngleCharacteristic = null;
            await base.DisconnectAsync();
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(DisconnectAsync), DeviceName, " ... HCT BASE END");
        }

        /// <summary>
        /// Only sets activity flags and performs no I/O. AngleChannel is activated only for the
        /// three modes that report an angle. In TorqueIndicating, for example, its IsActive flag is
        /// left unchanged.
        /// </summary>
        public override void Enable()
        {
            IsActive = true;
            if (MeasureMode is MeasureMode.AngleNoSupervision or MeasureMode.TorqueTriggeringWithAngleSupervision
                or MeasureMode.AngleWithTorqueSupervision)
            {
                AngleChannel.IsActive = true;
            }
        }
        
        /// <summary>
        /// Also async void, so everything is wrapped in one try block. The Tx unsubscribe runs
        /// first. If it throws, the live-data unsubscribe is skipped and only the error is logged.
        /// </summary>
        protected override async void DisableAsync()
        {
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(DisableAsync), DeviceName, "HCT BASE START ...");
            try
            {
                await UnsubscribeTxCharacteristic();
                await UnsubscribeLiveDataCharacteristics();

            }
            catch (Exception e)
            {
                MessageLogger<BleHctWrenchBaseChannel>.LogError(e, nameof(DisableAsync), DeviceName, "HCT BASE Exception Handling. ");
            }
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(DisableAsync), DeviceName, " ... HCT BASE END");
        }
        
        /// <summary>
        /// Deactivates the angle channel regardless of MeasureMode, which is not symmetric with
        /// Enable. As a result, AngleChannel must be non-null here.
        /// </summary>
        public override void Disable()
        {
            IsActive = false;
            AngleChannel.IsActive = false;
        }

        /// <summary>
        /// Sends raw bytes to the Rx characteristic and returns the GATT status. When Rx is missing
        /// or IsAlive is false, it returns Unreachable without attempting a write or throwing. A
        /// write exception is logged and rethrown.
        /// </summary>
        protected async Task<GattCommunicationStatus> WriteMessageToDeviceAsync(byte[] messageBytes)
        {
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(WriteMessageToDeviceAsync), DeviceName, $"start sending message {messageBytes.ByteArrayToHexString()} to device");

            if (RxCharacteristic == null || !IsAlive)
            {
                MessageLogger<BleHctWrenchBaseChannel>.LogWarning(nameof(WriteMessageToDeviceAsync), DeviceName, "HCT BASE RX is of type null or IsAlive is false.");
                return GattCommunicationStatus.Unreachable;
            }
                
            try
            {
                // WriteValueAsync takes an IBuffer, so the byte array is wrapped first. AsTask
                // lets the WinRT operation be awaited as a Task.
                var buffer = CryptographicBuffer.CreateFromByteArray(messageBytes);
                var result = await RxCharacteristic.WriteValueAsync(buffer).AsTask();
                MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(WriteMessageToDeviceAsync), DeviceName, "message successful send");

                return result;
            }
            catch (Exception e)
            {
                MessageLogger<BleHctWrenchBaseChannel>.LogError(e, nameof(WriteMessageToDeviceAsync), DeviceName, "HCT BASE Exception Handling. ");
                throw;
            }
        }

        /// <summary>
        /// Creates the companion angle channel on first use and reuses it afterwards. It gets this
        /// channel's name with a localized suffix and the next virtual channel number, so channel 3
        /// gets angle channel 4. It is then added to the given device's channel list.
        /// </summary>
        public void AddTighteningChannelToDevice(BleWinDevice bleWinDevice)
        {
            if (AngleChannel == null)
            {
                AngleChannel = new BleHctWrenchAngleChannel();
            }
            MessageLogger<BleHctWrenchBaseChannel>.LogVerbose(nameof(AddTighteningChannelToDevice), DeviceName, "HCT BASE add tightening channel");
            AngleChannel.DeviceName = DeviceName + " " + Resources.AngleOfRotation;
            AngleChannel.VirtualChannelNumber = VirtualChannelNumber + 1;
            bleWinDevice.Channels.Add(AngleChannel);
        }
    }
}
