/*
 * Runs a Bluetooth LE channel for a torque wrench that speaks the Garant protocol, built on the
 * HCT wrench base channel. ConnectAsync sets up the main service with its RX and TX
 * characteristics. It then asks the tool for its measurement configuration and state, and looks up
 * a separate live-data service with four characteristics. TX notifications go to the Garant parser
 * on a worker thread, and the parser's single main event is routed by argument type to handlers
 * for device status, measurement blocks, set-point blocks and configuration state. Handlers update
 * bound properties on the dispatcher thread, and a flag shared under LockObject decides when a
 * finished measurement is sent.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Garant;
using FennoLin.VMux.Protocols.Garant.Events;
using FennoLin.VMux.Protocols.Hct.Enums;
using GarantProtocolParser = FennoLin.VMux.Protocols.Garant.GarantProtocolParser;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public class BleGarantWrenchChannel : BleHctWrenchBaseChannel
    {
        #region ::::::::::::::::::::::::::::::::::::::::::::::::::::::: Private VARIABLES / PROPERTIES :::::::::::::::::::::::::::::::::::::::::::::::::::::::

        /// <summary>
        /// Parser owned by this channel: its GarantMainEvent is subscribed in the constructor and
        /// removed in Dispose. Each handler compares the event sender against this instance and
        /// drops events raised by any other source.
        /// </summary>
        private readonly GarantProtocolParser GarantProtocolParser;

        /// <summary>
        /// True while a measurement has arrived but has not been sent yet. The measurement-block
        /// handler sets it and the live peak-torque handler also sets it. The set-point and
        /// automatic-send paths read and clear it in one locked step, so a pending value is fired
        /// once.
        /// </summary>
        private bool _isLiveDataAvailable;
        private int _manualRequestState;

        #endregion 

        #region ================================================ CONSTRUCTOR ==============================================

        /// <summary>
        /// The Garant parser is built here, while the base Parser comes from the factory for the
        /// HctBle parser type. AngleChannel is created here, so the virtual-channel and
        /// measure-mode methods can address it.
        /// </summary>
        public BleGarantWrenchChannel(
            IDeviceStringParseFactory deviceStringParseFactory) : base()
        {
            GarantProtocolParser = new GarantProtocolParser();
            GarantProtocolParser.GarantMainEvent
                += GarantProtocolParserOnGarantMainEvent;

            Parser = deviceStringParseFactory.GetParserByParserType(ParserTypes.HctBle);

            ValueFormatHelper = new FennoLin.VMux.Protocols.Hct.ValueFormatHelper();
            AngleChannel = new BleHctWrenchAngleChannel();

            ToolType = ToolType.GarantTw;

            // The command toggles on IsActive: an active channel is disabled and an inactive one
            // is enabled. Its CanExecute always returns true, so the command is never blocked.
            EnableDisableCommand = new ActionCommand(EnableDisableCommandExecuted, EnableDisableCommandExecutedCanExecute);
        }

        private void EnableDisableCommandExecuted(object obj)
        {
            if (IsActive)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }

        private bool EnableDisableCommandExecutedCanExecute(object obj)
        {
            return true;
        }

        #endregion

        #region ////////////////// Protocol ///////////////

        protected override void SetVirtualChannelAsTelegramString()
        {
            // The angle channel takes the next virtual channel number after this torque channel;
            // for example, torque on channel 4 puts angle on channel 5.
            AngleChannel.VirtualChannelNumber = VirtualChannelNumber + 1;
        }

        private void GarantProtocolParserOnGarantMainEvent(
            object sender,
            GarantMainEventArgs garantMainEventArgs)
        {
            // TypeSwitch picks the case matching the runtime type of the event arguments and casts
            // them for that handler. The handlers are async void, so this call returns once a
            // handler reaches its first await and does not wait for it to finish.
            TypeSwitch.Do(
                garantMainEventArgs,
                TypeSwitch.Case<DeviceStatusEventArgs>(() => OnDeviceStatusEventAsync(sender, garantMainEventArgs as DeviceStatusEventArgs)),
                TypeSwitch.Case<MeasurementDataBlockEventArgs>(() => OnMeasurementDataBlockEventAsync(sender, garantMainEventArgs as MeasurementDataBlockEventArgs)),
                TypeSwitch.Case<SetPointDataBlockEventArgs>(() => OnSetPointDataBlockEventAsync(sender, garantMainEventArgs as SetPointDataBlockEventArgs)),
                TypeSwitch.Case<AdConfigActiveOnDeviceEventArgs>(() => OnAdConfigActiveOnDeviceEventAsync(sender, garantMainEventArgs as AdConfigActiveOnDeviceEventArgs)));

        }

        

        private async void OnAdConfigActiveOnDeviceEventAsync(
            object sender,
            AdConfigActiveOnDeviceEventArgs e)
        {
            if (sender != GarantProtocolParser)
            {
                return;
            }

            MessageLogger<BleGarantWrenchChannel>.LogVerbose(nameof(OnAdConfigActiveOnDeviceEventAsync),
                DeviceName, $"Config active on device: {e}");

            // While configuration is open on the tool, the channel does nothing. After the
            // configuration closes it re-reads the measurement configuration and device state
            // through GetDeviceState, and the replies arrive later as parser events.
            if (e.IsConfigOnToolOpen)
            {
                return;
            }

            await GetDeviceState();
        }

        private async void OnSetPointDataBlockEventAsync(
            object sender,
            SetPointDataBlockEventArgs e)
        {
            if (sender != GarantProtocolParser)
            {
                return;
            }

            MessageLogger<BleGarantWrenchChannel>.LogVerbose(nameof(OnSetPointDataBlockEventAsync),
                DeviceName, $"Set-Point-Data-Block: {e}");

            bool resetMeasurement;
            // The pending flag is read and cleared in one locked step. A measurement still waiting
            // (for example in manual send mode) is then sent before the new set-point values below
            // overwrite its context.
            lock (LockObject)
            {
                resetMeasurement = _isLiveDataAvailable;
                {
                    if (resetMeasurement)
                    {
                        _isLiveDataAvailable = false;
                    }
                }
            }

            if (resetMeasurement)
                await FireSendMeasurementAsync();
            
            // All set-point fields are copied in one dispatcher call, so bound properties change
            // together on the UI thread. The parser raised this event on a worker thread.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                DirectionOfRotation = e.IsRightDirection;
                Unit = e.Unit;
                SetPoint = e.SetPoint;
                UpperLimit = e.UpperTolerance;
                LowerLimit = e.LowerTolerance;
                SnugTorque = e.SnugTorqueValue;
                MeasureMode = e.MeasureMode;
                SuperVisionLowerValue = e.SuperVisionLowerValue;
                SuperVisionUpperValue = e.SuperVisionUpperValue;
            });

            // initialize values 
            await InitializeValuesAsync();
        }

        private async void OnMeasurementDataBlockEventAsync(
            object sender,
            MeasurementDataBlockEventArgs e)
        {
            if (sender != GarantProtocolParser)
            {
                return;
            }

            MessageLogger<BleGarantWrenchChannel>.LogVerbose(nameof(OnMeasurementDataBlockEventAsync),
                DeviceName, $"Measurement-Data-Block: {e}");

            // The flag is set before the UI update is awaited. A set-point block arriving
            // meanwhile therefore sees a pending measurement and sends it first.
            lock (LockObject)
            {
                _isLiveDataAvailable = true;
            }

            // Peak torque feeds both ActualTorque and the Measurement string. The string uses the
            // invariant culture, so 12.5 always becomes "12.5" whatever the system locale.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                ActualTorque = e.PeakTorque;
                Measurement = e.PeakTorque.ToString(CultureInfo.InvariantCulture);
                TighteningAngle = e.TighteningAngle;
                PeakAngle = e.PeakAngle;
            });

            // set back flag  if it is not manual
            if (!IsManualSendData)
            {
                // In manual mode this branch is skipped and the flag stays set. The next set-point
                // block then sends that measurement, unless a later step sends it first.
                bool sendMeasurement;
                lock (LockObject)
                {
                    sendMeasurement = _isLiveDataAvailable;
                    _isLiveDataAvailable = false;
                }
                if (sendMeasurement)
                    await FireSendMeasurementAsync();
            }

            
            // initialize values 
            await InitializeValuesAsync();
        }

        private async void OnDeviceStatusEventAsync(
            object sender, 
            DeviceStatusEventArgs e)
        {
            if (sender != GarantProtocolParser)
            {
                return;
            }

            MessageLogger<BleGarantWrenchChannel>.LogVerbose(nameof(OnDeviceStatusEventAsync),
                DeviceName, $"Device-Status: {e}");

            // A status event only carries the battery level into the bound property on the UI
            // thread.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                BatteryLevel = e.BatteryLevel;
            });
        }

        #endregion
        #region Live Data

        public override async Task ConnectAsync()
        {
            // The main channel setup runs first: GetDeviceState writes to the device, and
            // InitializeLiveService returns early when MainService is null.
            await InitializeChannelAsync(GarantGlobals.GarantMainServiceUuid, GarantGlobals.GarantRxCharacteristicUuid, GarantGlobals.GarantTxCharacteristicUuid);
            await GetDeviceState();
            await InitializeLiveService();
            await InitializeLiveCharacteristicsAsync();
        }

        /// <summary>
        /// Sends two independent requests, the measurement configuration first and then the device
        /// state. Failure of the first is logged and does not stop the second. Answers come back
        /// later through TX notifications and the parser, not through return values.
        /// </summary>
        private async Task GetDeviceState()
        {
            MessageLogger<BleGarantWrenchChannel>.LogVerbose(nameof(GetDeviceState),
                DeviceName, "START ... ");

            try
            {
                await WriteMessageToDeviceAsync(GarantGlobals.GetDeviceMeasurementConfiguration);
            }
            catch (Exception e)
            {
                MessageLogger<BleGarantWrenchChannel>.LogError(e, nameof(GetDeviceState),
                    DeviceName, "GetDeviceMeasurementConfiguration Exception Handling. ");
            }

            try
            {
                await WriteMessageToDeviceAsync(GarantGlobals.GetDeviceState);
            }
            catch (Exception e)
            {
                MessageLogger<BleGarantWrenchChannel>.LogError(e, nameof(GetDeviceState),
                    DeviceName, "Exception Handling. ");
            }
        }

        private async Task InitializeLiveService()
        {
            // Without the main service the live-data service is not looked up, and the four live
            // characteristics keep their previous values.
            if (MainService is null)
            {
                MessageLogger<BleGarantWrenchChannel>.LogWarning(nameof(InitializeLiveService),
                    DeviceName, $"Main service is not available");
                return;
            }

            try
            {
                GattDeviceServicesResult servicesResult = await GetChannelServiceAsync(GarantGlobals.GarantLiveDataServiceUuid);
                if (servicesResult.Status != GattCommunicationStatus.Success)
                {
                    MessageLogger<BleGarantWrenchChannel>.LogWarning(nameof(InitializeLiveService),
                        DeviceName, $"Live data service async method is not successful. Result : {servicesResult.Status.ToString()} ");
                    return;
                }

                // Only the first service in the result is used. An empty result leaves
                // LiveDataService null and skips the characteristic lookups below.
                LiveDataService = servicesResult.Services.FirstOrDefault();
                if (LiveDataService is null)
                {
                    MessageLogger<BleGarantWrenchChannel>.LogWarning(nameof(InitializeLiveService),
                        DeviceName, $"Live data service is not available. LiveDataService is of type NULL");
                    return;
                }

            }
            catch (Exception e)
            {
                MessageLogger<BleGarantWrenchChannel>.LogError(e, nameof(InitializeLiveService),
                    DeviceName, "Exception Handling");
                return;
            }

            try
            {
                // Each characteristic is looked up separately. A non-success status leaves that
                // one property unchanged, while an exception ends all remaining lookups and is
                // logged below.
                var livetorqueCharacteristicsResult = await GetCharacteristicByService(LiveDataService,
                    GarantGlobals.GarantLiveTorqueCharacteristicUuid);

                if (livetorqueCharacteristicsResult.Status == GattCommunicationStatus.Success)
                {
                    LiveActualTorqueCharacteristic = livetorqueCharacteristicsResult.Characteristics.FirstOrDefault();
                }

                var livePeakTorqueCharacteristicsResult =
                    await GetCharacteristicByService(LiveDataService,
                        GarantGlobals.GarantLivePeakTorqueCharacteristicUuid);
                if (livePeakTorqueCharacteristicsResult.Status == GattCommunicationStatus.Success)
                {
                    LivePeakTorqueCharacteristic = livePeakTorqueCharacteristicsResult.Characteristics.FirstOrDefault();
                }

                var liveAngleCharacteristics = await GetCharacteristicByService(LiveDataService,
                    GarantGlobals.GarantLiveAngleCharacteristicUuid);
                if (liveAngleCharacteristics.Status == GattCommunicationStatus.Success)
                {
                    LiveActualAngleCharacteristic = liveAngleCharacteristics.Characteristics.FirstOrDefault();
                }

                var livePeakAngleCharacteristics = await GetCharacteristicByService(LiveDataService,
                    GarantGlobals.GarantLivePealAngleCharacteristicUuid);

                if (livePeakAngleCharacteristics.Status == GattCommunicationStatus.Success)
                {
                    LivePeakAngleCharacteristic = livePeakAngleCharacteristics.Characteristics.FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                MessageLogger<BleGarantWrenchChannel>.LogError(e, nameof(InitializeLiveService),
                    DeviceName, "Initialize Characteristics Exception Handling");
            }
        }

        /// <summary>
        /// Empty notifications are ignored. The raw bytes are logged as hex, then parsed on a
        /// thread-pool thread; awaiting that task lets a parser exception reach the catch here. The
        /// parser's events are raised on that worker thread, which is why the handlers marshal to
        /// the dispatcher. The parser is cast to the HCT main parser type to reach its Parse
        /// method.
        /// </summary>
        protected override async void TxCharacteristicOnValueChanged(
            GattCharacteristic sender,
            GattValueChangedEventArgs args)
        {
            if (args.CharacteristicValue.Length != 0)
            {
                var data = args.CharacteristicValue.ReadBufferToBytes();
                MessageLogger<BleGarantWrenchChannel>.LogVerbose(nameof(TxCharacteristicOnValueChanged),
                    DeviceName, $"TX on value changed: Raw message => {data?.ByteArrayToHexString()}");

                try
                {
                    await Task.Run(() =>
                    {
                        ((FennoLin.VMux.Protocols.Hct.HctProtocolMainParser)GarantProtocolParser).
                             Parse(data);
                    });

                }
                catch (Exception exception)
                {
                    MessageLogger<BleGarantWrenchChannel>.LogError(exception, nameof(TxCharacteristicOnValueChanged),
                        DeviceName, "Exception Handling. ");
                }
            }
        }

        protected override void OnMeasureModeChanged(MeasureMode measureMode)
        {
            MessageLogger<BleGarantWrenchChannel>.Log(MethodBase.GetCurrentMethod().Name,
                DeviceName, $"Measure mode changed => {measureMode.ToString()}");

            // Torque-only modes switch the angle channel off. Angle modes switch it on only while
            // this channel itself is active. UnKnown leaves it as it is, and any other enum value
            // throws.
            switch (measureMode)
            {
                case MeasureMode.TorqueIndicating:
                case MeasureMode.TorqueTriggeringNoSupervision:
                {
                    AngleChannel.IsActive = false;
                    break;
                }
                case MeasureMode.AngleWithTorqueSupervision:
                case MeasureMode.TorqueTriggeringWithAngleSupervision:
                case MeasureMode.AngleNoSupervision:
                {
                    if (IsActive)
                    {
                        AngleChannel.IsActive = true;
                    }

                    break;
                }
                case MeasureMode.UnKnown:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(measureMode), measureMode, null);
            }
        }

        public override void OnMeasurementUnitChanged(MeasurementUnit unit)
        {
            MessageLogger<BleGarantWrenchChannel>.LogVerbose(MethodBase.GetCurrentMethod().Name, DeviceName, $"Measurement unit changed => {unit.ToString()}");
            // The display format is chosen from the wrench type together with the new unit, so a
            // unit change updates how values are formatted.
            ValueFormat = ValueFormatHelper.GetValueFormatByWrenchTypeAndUnit(HctTorqueWrenchType, unit);
        }

        #region GATT

        /// <summary>
        /// Live Data Characteristics
        /// </summary>
        protected override async void OnLiveActualTorqueValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // The payload is read as a float from the first four bytes in machine byte order;
            // fewer than four bytes make BitConverter.ToSingle throw. The raw bytes go into the
            // error log.
            if (args.CharacteristicValue.Length != 0)
            {
                byte[] data = args.CharacteristicValue.ReadBufferToBytes();
                try
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        float tq = BitConverter.ToSingle(data, 0);
                        double result = ActualTorque = tq;
                        return result;
                    });
                }
                catch (Exception e)
                {
                    MessageLogger<BleGarantWrenchChannel>.LogError(e, nameof(OnLiveActualTorqueValueChanged),
                        DeviceName, $"Data => {data?.ByteArrayToHexString()} .Exception Handling. ");
                }
            }
        }

        protected override async void OnLivePeakTorqueValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            if (args.CharacteristicValue.Length != 0)
            {
                byte[] data = args.CharacteristicValue.ReadBufferToBytes();
                try
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        float tq = BitConverter.ToSingle(data, 0);
                        double result = PeakTorque = tq;
                        return result;
                    });

                    // A received peak torque marks a pending measurement, so the next set-point
                    // block sends it through FireSendMeasurementAsync.
                    _isLiveDataAvailable = true;
                }
                catch (Exception e)
                {
                    MessageLogger<BleGarantWrenchChannel>.LogError(e, nameof(OnLivePeakTorqueValueChanged),
                        DeviceName, $"Data => {data?.ByteArrayToHexString()} .Exception Handling. ");
                }
            }
        }

        protected override async void OnLiveActualAngleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // Decodes the current tightening angle in the same way as the torque characteristics
            // and writes it on the UI thread.
            if (args.CharacteristicValue.Length != 0)
            {
                byte[] data = args.CharacteristicValue.ReadBufferToBytes();
                try
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        float tq = BitConverter.ToSingle(data, 0);
                        double result = TighteningAngle = tq;
                        return result;
                    });
                }
                catch (Exception e)
                {
                    MessageLogger<BleGarantWrenchChannel>.LogError(e, nameof(OnLiveActualAngleValueChanged),
                        DeviceName, $"Data => {data?.ByteArrayToHexString()} Exception Handling. ");
                }
            }
        }

        protected override async void OnLivePeakAngleValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            // Decodes the peak angle in the same way and writes it on the UI thread. Unlike peak
            // torque, this does not mark a pending measurement.
            if (args.CharacteristicValue.Length != 0)
            {
                byte[] data = args.CharacteristicValue.ReadBufferToBytes();
                try
                {
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        float tq = BitConverter.ToSingle(data, 0);
                        double result = PeakAngle = tq;
                        return result;
                    });
                }
                catch (Exception e)
                {
                    MessageLogger<BleGarantWrenchChannel>.LogError(e, nameof(OnLivePeakAngleValueChanged),
                        DeviceName, $"Data => {data?.ByteArrayToHexString()} Exception Handling. ");
                }
            }
        }

        #endregion

        /// <summary>
        /// Sends no request and completes at once. Measurement values reach this channel only
        /// through measurement blocks and live notifications.
        /// </summary>
        protected override Task GetMeasurementAsync()
        {
            MessageLogger<BleGarantWrenchChannel>.LogVerbose(MethodBase.GetCurrentMethod().Name,
                DeviceName, $"Get measurement request. Wrench does not have Get Measurement request ");
            return Task.CompletedTask;
        }

        #endregion

        #region ================================================ M E T H O D S ============================================



        #endregion

        #region ================================================ Dispose ==================================================

        public override void Dispose()
        {
            MessageLogger<BleGarantWrenchChannel>.LogVerbose(MethodBase.GetCurrentMethod().Name,
                DeviceName, $"Dispose START ");

            // The handler is detached before the base disposal runs, so the parser no longer calls
            // into this channel.
            GarantProtocolParser.GarantMainEvent -= GarantProtocolParserOnGarantMainEvent;

            base.Dispose();
        }

        #endregion

        private void SetDataNotAvailable()
        {
            // Replaces the measurement text with a fixed notice instead of a value.
            Measurement = "Device isn't available";
        }
    }
}
