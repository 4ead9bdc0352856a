/*
 * Drives a Bluetooth LE torque wrench over the HCT protocol as one measuring channel with a linked
 * angle channel. ConnectAsync opens the main service and asks the wrench for its measurement case
 * configuration. It then looks up the live data service and its four live characteristics. Frames
 * notified on the TX characteristic are parsed on a worker thread by an HctProtocolParser, whose
 * HctMainEvent is routed by argument type to four handlers that copy values on the application
 * dispatcher. mFirstSeqInitialized is shared by the control-event and mode-change handlers to
 * decide when a finished manual measurement is sent.
 */
#region Using Directives

using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Hct;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Events;
using FennoLin.VMux.Protocols.Hct.Globals;
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

#endregion Using Directives

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
	public class BleHctWrenchChannel : BleHctWrenchBaseChannel
	{
		#region Private Member Variables

		private readonly IDeviceStringParseFactory mDeviceStringParseFactory;
		/// <summary>
		/// True after construction and after each measure mode change; the control-event handler
		/// sends the pending manual measurement only while it is false, then clears it.
		/// </summary>
		private bool mFirstSeqInitialized;
        /// <summary>
        /// Owned by this channel; it is created and subscribed in the constructor and unsubscribed
        /// in Dispose.
        /// </summary>
        private HctProtocolParser mHctProtocolParser;

        private FactoryCalibrationState mCalibrationState;

		#endregion Private Member Variables

		#region Public Properties

		/// <summary>
		/// Left out of System.Text.Json serialization; the setter raises a change notification on
		/// every assignment, even when the value is unchanged.
		/// </summary>
		[JsonIgnore]
		public FactoryCalibrationState CalibrationState
		{
			get => this.mCalibrationState;
			set
			{
				this.mCalibrationState = value;
				this.OnPropertyChanged();
			}
		}

		#endregion Public Properties

		#region Constructors and Destructor

		/// <summary>
		/// Wires the protocol parser's single event, takes the HctBle string parser from the
		/// factory and creates the companion angle channel. The sequence flag starts as true, so
		/// the first control event after construction does not send anything.
		/// </summary>
		public BleHctWrenchChannel(IDeviceStringParseFactory deviceStringParseFactory)
		{
			mDeviceStringParseFactory = deviceStringParseFactory;

            this.mHctProtocolParser = new HctProtocolParser();
            this.mHctProtocolParser.HctMainEvent += OnHctMainEvent;

            this.Parser = this.mDeviceStringParseFactory.GetParserByParserType(ParserTypes.HctBle);
            this.ValueFormatHelper = new ValueFormatHelper();
            this.ToolType = ToolType.PriralorTw;

            this.AngleChannel = new BleHctWrenchAngleChannel();

            this.mFirstSeqInitialized = true;

            this.EnableDisableCommand = new ActionCommand(ExecuteEnableDisableCommand, EnableDisableCanExecuted);
        }

        #region Event Handler

        /// <summary>
        /// Routes each parsed protocol event to the handler matching its concrete argument type.
        /// Argument types without a case here are not handled. Each handler is async void, so this
        /// returns before the handler finishes.
        /// </summary>
        private void OnHctMainEvent(object sender, HctMainEventArgs e)
        {
            {
                TypeSwitch.Do(e,
                    TypeSwitch.Case<DeviceStateBatteryLevelEventArgs>(() => OnDeviceStateBatteryLevelEventAsync(sender, e as DeviceStateBatteryLevelEventArgs)),
                    TypeSwitch.Case<MeasurementResultDataStateEventArgs>(() => OnMeasurementResultDataStateEventAsync(sender, e as MeasurementResultDataStateEventArgs)),
                    TypeSwitch.Case<MeasurementCaseConfigurationEventArgs>(() => OnMeasurementCaseConfigurationEventAsync(sender, e as MeasurementCaseConfigurationEventArgs)),
                    TypeSwitch.Case<DeviceMeasurementControlEventArgs>(() => OnDeviceMeasurementControlEventAsync(sender, e as DeviceMeasurementControlEventArgs)));
            };
        }

        #region Async-Event Handler

        /// <summary>
        /// Marks the start of a tightening sequence. In manual mode, each control event after the
        /// first sends the previous sequence's measurement and resets the values. Example: after
        /// construction the flag is true, so event one sends nothing and clears it; event two finds
        /// it false, sends, waits 100 ms and resets. The sequence count is then stored on the
        /// dispatcher.
        /// </summary>
        private async void OnDeviceMeasurementControlEventAsync(object sender, DeviceMeasurementControlEventArgs e)
        {
            await Task.Delay(100);

            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(OnDeviceMeasurementControlEventAsync), this.DeviceName, $"Device measurement control event: {e}");

            // only in manual mode, because in automatic mode this begin event only replaces the real measurement start
            if (this.IsManualSendData && this.mFirstSeqInitialized == false)
            {
                await this.FireSendMeasurementAsync();

                await Task.Delay(100);

                // Runs after the send, so the measurement that went out still holds the values of
                // the finished sequence.
                await this.InitializeValuesAsync();
            }

            // Cleared on every control event, so only the first one after construction or a mode
            // change is skipped.
            this.mFirstSeqInitialized = false;

            await Application.Current.Dispatcher.InvokeAsync(() => this.SequenceCount = e.SequenceCount);

            return;
        }

        /// <summary>
        /// Applies the configuration reported by the wrench, which GetDeviceState requests while
        /// connecting. The values are reset first, so the limits and modes assigned afterwards are
        /// not overwritten by the reset.
        /// </summary>
        private async void OnMeasurementCaseConfigurationEventAsync(object sender, MeasurementCaseConfigurationEventArgs e)
        {
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(OnMeasurementCaseConfigurationEventAsync), this.DeviceName, $"Measurement case configuration event: {e}");

            await this.InitializeValuesAsync();

            // Properties are set on the application's dispatcher thread, because parser events
            // arrive on a worker thread.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
				this.DirectionOfRotation = e.IsRightDirection;
				this.Unit = e.Unit;
				this.SetPoint = e.SetPoint;
				this.UpperLimit = e.UpperTolerance;
				this.LowerLimit = e.LowerTolerance;
				this.SnugTorque = e.SnugTorqueValue;
				// Setting MeasureMode is expected to reach OnMeasureModeChanged, which switches
				// the angle channel and sets mFirstSeqInitialized.
				this.MeasureMode = e.MeasMode;
				this.SuperVisionLowerValue = e.SuperVisionLowerValue;
				this.SuperVisionUpperValue = e.SuperVisionUpperValue;
			});
        }

        /// <summary>
        /// Copies a finished result onto the channel. In automatic mode it then sends the
        /// measurement at once and resets the values; in manual mode sending waits for the next
        /// control event.
        /// </summary>
        private async void OnMeasurementResultDataStateEventAsync(object sender, MeasurementResultDataStateEventArgs e)
        {
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(OnMeasurementResultDataStateEventAsync), this.DeviceName, $"Measurement result data state event: {e}");

            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                this.ActualTorque = e.PeakTorque;
                // Invariant culture keeps a point as decimal separator regardless of the system
                // locale. For example, 12.5 becomes "12.5", not "12,5".
                this.Measurement = e.PeakTorque.ToString(CultureInfo.InvariantCulture);
                this.CalibrationState = e.CalibrationState;
                this.TighteningAngle = e.TighteningAngle;
                this.PeakAngle = e.PeakAngle;
            });

            // The send comes after the dispatcher call has completed, so the sent measurement
            // already carries the new peak torque and angles.
            if (!this.IsManualSendData)
            {
                await this.FireSendMeasurementAsync();

                await Task.Delay(100);

                await this.InitializeValuesAsync();
            }
        }

        /// <summary>
        /// Copies the reported battery level onto the channel through the dispatcher.
        /// </summary>
        private async void OnDeviceStateBatteryLevelEventAsync(object sender, DeviceStateBatteryLevelEventArgs e)
        {
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(OnDeviceStateBatteryLevelEventAsync), this.DeviceName, $"Device battery level state event: {e}");

            await Application.Current.Dispatcher.InvokeAsync(() => this.BatteryLevel = e.BatteryLevel);
        }

        #endregion Async-Event Handler

        #endregion Event Handler
        #endregion Constructors and Destructor

        #region Methods

        #region Public Methods

        /// <summary>
        /// Connects in stages and stops after the first one if the main service could not be
        /// connected. The live service lookup needs MainService to be set, which
        /// InitializeChannelAsync is expected to provide. The live characteristics are initialized
        /// only after they have been looked up.
        /// </summary>
        public override async Task ConnectAsync()
        {
            await InitializeChannelAsync(HctBleGlobals.HctMainServiceUuid, HctBleGlobals.HctRxCharacteristicUuid, HctBleGlobals.HctTxCharacteristicUuid);

            if (!this.IsConnected)
            {
                return;
            }
            // Device State is checked before InitializeLiveService method,
            // due to check if the service of the measuring channel is available
            await this.GetDeviceState();

            await this.InitializeLiveService();
            await this.InitializeLiveCharacteristicsAsync();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// The angle channel always gets the number right after this channel. For example, channel
        /// 3 gives angle channel 4.
        /// </summary>
        protected override void SetVirtualChannelAsTelegramString()
        {
            this.AngleChannel.VirtualChannelNumber = this.VirtualChannelNumber + 1;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Toggles the channel: an active channel is disabled, an inactive one is enabled.
        /// </summary>
        private void ExecuteEnableDisableCommand(object parameter)
        {
            if (this.IsActive)
            {
                this.Disable();

                return;
            }

            this.Enable();
        }

        /// <summary>
        /// The command can always be executed.
        /// </summary>
        private bool EnableDisableCanExecuted(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Only writes the request; the wrench answers on the TX characteristic, and that answer
        /// reaches OnMeasurementCaseConfigurationEventAsync asynchronously. A failed write is
        /// logged and not rethrown, so ConnectAsync carries on.
        /// </summary>
        private async Task GetDeviceState()
        {
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(GetDeviceState), this.DeviceName, $"START ..."); try
            {
                await this.WriteMessageToDeviceAsync(HctBleGlobals.GetDeviceMeasurementCaseConfiguration);
            }
            catch (Exception ex)
            {
                MessageLogger<BleHctWrenchChannel>.LogError(ex, nameof(GetDeviceState), this.DeviceName, "Exception Handling. " );
            }
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(GetDeviceState), this.DeviceName, $" ... END");
        }

        /// <summary>
        /// Looks up the live data service and then each of its four live characteristics
        /// separately. A failed or empty service lookup ends the method with LiveDataService
        /// possibly unset. A characteristic whose lookup does not succeed is simply not assigned,
        /// while the others are still fetched.
        /// </summary>
        private async Task InitializeLiveService()
        {
            if (this.MainService == null)
            {
                MessageLogger<BleHctWrenchChannel>.LogWarning(nameof(InitializeLiveService), this.DeviceName, "Main service is not available. We won't live data service.");

                return;
            }

            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(InitializeLiveService), this.DeviceName, $"START ...");
            try
            {
                var resultLiveData = await this.GetChannelServiceAsync(HctBleGlobals.HctLiveDataServiceUuid);
                if (resultLiveData.Status != GattCommunicationStatus.Success)
                {
                    MessageLogger<BleHctWrenchChannel>.LogWarning(nameof(InitializeLiveService), this.DeviceName, $"Live data service async method is not successful. Result : {resultLiveData.Status.ToString()}.");

                    return;
                }

                // The first matching service is used if several are returned.
                this.LiveDataService = resultLiveData.Services.FirstOrDefault();
                if (this.LiveDataService == null)
                {
                    MessageLogger<BleHctWrenchChannel>.LogWarning(nameof(InitializeLiveService), this.DeviceName, $"Live data service is not available (null).");

                    return;
                }
            }
            catch (Exception ex)
            {
                MessageLogger<BleHctWrenchChannel>.LogError(ex, nameof(InitializeLiveService), this.DeviceName, "Exception Handling. ");

                return;
            }

            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(InitializeLiveService), this.DeviceName, $"Start getting all live data characteristics");
            try
            {
                var resultActualTorque = await this.GetCharacteristicByService(this.LiveDataService, HctBleGlobals.HctLiveTorqueCharacteristicUuid);
                if (resultActualTorque.Status == GattCommunicationStatus.Success)
                {
                    this.LiveActualTorqueCharacteristic = resultActualTorque.Characteristics.FirstOrDefault();
                }

                var resultPeakTorque = await this.GetCharacteristicByService(this.LiveDataService, HctBleGlobals.HctLiveTorquePeakCharacteristicUuid);
                if (resultPeakTorque.Status == GattCommunicationStatus.Success)
                {
                    this.LivePeakTorqueCharacteristic = resultPeakTorque.Characteristics.FirstOrDefault();
                }

                var resultActualAngle = await this.GetCharacteristicByService(this.LiveDataService, HctBleGlobals.HctLiveAngleCharacteristicUuid);
                if (resultActualAngle.Status == GattCommunicationStatus.Success)
                {
                    this.LiveActualAngleCharacteristic = resultActualAngle.Characteristics.FirstOrDefault();
                }

                var resultPeakAngle = await this.GetCharacteristicByService(this.LiveDataService, HctBleGlobals.HctLiveAnglePeakCharacteristicUuid);
                if (resultPeakAngle.Status == GattCommunicationStatus.Success)
                {
                    this.LivePeakAngleCharacteristic = resultPeakAngle.Characteristics.FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                MessageLogger<BleHctWrenchChannel>.LogError(ex, nameof(InitializeLiveService), this.DeviceName, "Getting Characteristics Exception Handling. ");
            }
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(InitializeLiveService), this.DeviceName, $" ... END");
        }

		/// <summary>
		/// Torque-only modes switch the angle channel off, and angle-based modes switch it on.
		/// AngleWithTorqueSupervision and UnKnown leave it as it is, and UnKnown is also logged.
		/// Any other value throws before the sequence flag is set.
		/// </summary>
		protected override void OnMeasureModeChanged(MeasureMode measureMode)
        {
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(OnMeasureModeChanged), this.DeviceName, $"START. Measure mode => {measureMode.ToString()}");

            switch (measureMode)
            {
                case MeasureMode.TorqueIndicating:
                case MeasureMode.TorqueTriggeringNoSupervision:
                    this.AngleChannel.IsActive = false;

                    break;

                case MeasureMode.TorqueTriggeringWithAngleSupervision:
                case MeasureMode.AngleNoSupervision:
                    this.AngleChannel.IsActive = true;

                    break;

                case MeasureMode.UnKnown:
                    MessageLogger<BleHctWrenchChannel>.LogWarning(nameof(OnMeasureModeChanged), this.DeviceName, $"MeasureMode is unknown");

                    break;

                case MeasureMode.AngleWithTorqueSupervision:
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(measureMode), measureMode, null);
            }

            // A mode change starts a new sequence, so the next control event does not forward
            // a measurement of values that were just reset.
            this.mFirstSeqInitialized = true;

            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(OnMeasureModeChanged), this.DeviceName, $"... END");
        }

        /// <summary>
        /// Chooses the display format from both the wrench type and the new unit.
        /// </summary>
        public override void OnMeasurementUnitChanged(MeasurementUnit unit)
        {
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(OnMeasurementUnitChanged), this.DeviceName, $"START => UNIT {unit.ToString()}");

            this.ValueFormat = this.ValueFormatHelper.GetValueFormatByWrenchTypeAndUnit(this.HctTorqueWrenchType, unit);
        }

        /// <summary>
        /// Empty notifications are ignored. The first four bytes are read as a single-precision
        /// float in the machine's byte order. A payload of one to three bytes makes BitConverter
        /// throw, and the catch logs the raw bytes as hex.
        /// </summary>
        protected override async void OnLiveActualTorqueValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (args.CharacteristicValue.Length == 0)
            {
                return;
            }

            var data = args.CharacteristicValue.ReadBufferToBytes();
            try
            {
                await Application.Current.Dispatcher.InvokeAsync(() => this.ActualTorque = BitConverter.ToSingle(data, 0));
            }
            catch (Exception e)
            {
                MessageLogger<BleHctWrenchChannel>.LogError(e, nameof(OnLiveActualTorqueValueChanged), this.DeviceName, $"Raw data {data?.ByteArrayToHexString()} .Exception Handling. ");
            }
        }

        /// <summary>
        /// Decodes the peak torque the same way as the live actual torque: one float from the first
        /// four bytes, set on the dispatcher.
        /// </summary>
        protected override async void OnLivePeakTorqueValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (args.CharacteristicValue.Length == 0)
            {
                return;
            }

            var data = args.CharacteristicValue.ReadBufferToBytes();
            try
            {
                await Application.Current.Dispatcher.InvokeAsync(() => this.PeakTorque = BitConverter.ToSingle(data, 0));
            }
            catch (Exception e)
            {
                MessageLogger<BleHctWrenchChannel>.LogError(e, nameof(OnLivePeakTorqueValueChanged), this.DeviceName, $"Raw data {data?.ByteArrayToHexString()} .Exception Handling. ");
            }
        }

        /// <summary>
        /// The live angle notification updates TighteningAngle, the same property that a result
        /// event also sets.
        /// </summary>
        protected override async void OnLiveActualAngleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (args.CharacteristicValue.Length == 0)
            {
                return;
            }

            var data = args.CharacteristicValue.ReadBufferToBytes();
            try
            {
                await Application.Current.Dispatcher.InvokeAsync(() => this.TighteningAngle = BitConverter.ToSingle(data, 0));
            }
            catch (Exception e)
            {
                MessageLogger<BleHctWrenchChannel>.LogError(e, nameof(OnLiveActualAngleValueChanged), this.DeviceName, $"Raw data {data?.ByteArrayToHexString()} .Exception Handling. ");
            }
        }

        /// <summary>
        /// The live peak angle notification updates PeakAngle, the same property that a result
        /// event also sets.
        /// </summary>
        protected override async void OnLivePeakAngleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (args.CharacteristicValue.Length == 0)
            {
                return;
            }

            var data = args.CharacteristicValue.ReadBufferToBytes();
            try
            {
                await Application.Current.Dispatcher.InvokeAsync(() => this.PeakAngle = BitConverter.ToSingle(data, 0));
            }
            catch (Exception e)
            {
                MessageLogger<BleHctWrenchChannel>.LogError(e, nameof(OnLivePeakAngleValueChanged), this.DeviceName, $"Raw data {data?.ByteArrayToHexString()} .Exception Handling. ");
            }
        }

        /// <summary>
        /// Parses each non-empty TX notification on a thread-pool thread. The parser's events, and
        /// through them the handlers above, are therefore raised there. An exception from Parse
        /// comes back through the await and is logged.
        /// </summary>
        protected override async void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (args.CharacteristicValue.Length == 0)
            {
                return;
            }

            var data = args.CharacteristicValue.ReadBufferToBytes();
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(TxCharacteristicOnValueChanged), this.DeviceName, $"TX characteristics value changed. Raw data {data?.ByteArrayToHexString()}");
            try
            {
                await Task.Run(() => this.mHctProtocolParser.Parse(data));
            }
            catch (Exception ex)
            {
                MessageLogger<BleHctWrenchChannel>.LogError(ex, nameof(TxCharacteristicOnValueChanged), this.DeviceName, "Exception Handling. ");
            }
        }

        #endregion Private Methods

        #endregion Methods

        /// <summary>
        /// The wrench cannot be polled; measurements arrive only through notifications, so this
        /// only logs a warning.
        /// </summary>
        protected override async Task GetMeasurementAsync()
        {
            MessageLogger<BleHctWrenchChannel>.LogWarning(nameof(GetMeasurementAsync), this.DeviceName, $"Wrench doesn't have a function Get-Measurement");
        }

        /// <summary>
        /// Unsubscribes from the parser before base disposal, so later parsed frames no longer call
        /// into this channel.
        /// </summary>
        public override void Dispose()
        {
            MessageLogger<BleHctWrenchChannel>.LogVerbose(nameof(Dispose), this.DeviceName, $"START");
            this.mHctProtocolParser.HctMainEvent -= OnHctMainEvent;	// remember to unregister the event handler

            base.Dispose();
        }
    }
}
