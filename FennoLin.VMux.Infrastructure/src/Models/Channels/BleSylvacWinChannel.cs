/*
 * Connects a Windows BLE channel to a Sylvac instrument, sends it text commands and turns its
 * ASCII replies into measurement strings. ConnectAsync first looks up the live data service, then
 * runs the base channel setup with the main measurement UUIDs, then the optional Tx13 lookup. If
 * an Rx characteristic was found, it sends each device information telegram in turn. Each reply
 * arrives in TxCharacteristicOnValueChanged, and the shared _lastSendedDeviceInformationCommand
 * field decides whether the reply is only logged or parsed as a measurement. Separately,
 * IsLiveDataEnabled subscribes or unsubscribes the live measurement and live parameter
 * characteristics. Parameter notifications update the unit and decimal places that the measurement
 * notifications then use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Helper;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Bluetooth.Sylvac;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.Sylvac;
using FennoLin.VMux.Protocols.Sylvac.Enums;
using Microsoft.Practices.Prism.PubSubEvents;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Security.Cryptography;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
  /// <summary>
  /// Uses the base class's main service, Rx/Tx characteristics, subscription helpers and
  /// LockObject, and adds the Sylvac command set, the optional Tx13 reply channel and the live data
  /// service on top of them.
  /// </summary>
  public class BleSylvacWinChannel : BleWinChannel
  {
    #region Fields

    /// <summary>
    /// Never assigned in this class, so it stays 0 and only seeds ActualValue as "0.00" in the
    /// constructor.
    /// </summary>
    private double _actualMeasurementValue;

    /// <summary>
    /// Optional second characteristic for device replies. It is subscribed for notification, not
    /// indication, and feeds the same reply handler as TxCharacteristic.
    /// </summary>
    private GattCharacteristic _tx13Characteristic;

    /// <summary>
    /// Set by InitializeLiveServiceAsync, and disposed and cleared in DisconnectAsync.
    /// </summary>
    private GattDeviceService _liveDataService;
    private GattCharacteristic _liveDataMeasurementCharacteristic;
    private GattCharacteristic _liveDataParameterCharacteristic;

    /// <summary>
    /// Holds the latest 16-bit live parameter word. It supplies the measurement unit and the
    /// decimal places used to scale and format live values.
    /// </summary>
    private readonly SylvacLiveParameter _converterLiveParameter;

    /// <summary>
    /// Tells the reply handler which request the next reply answers. Measurement means replies are
    /// parsed as readings; any information command means they are only logged.
    /// </summary>
    private DeviceInformationCommands _lastSendedDeviceInformationCommand;
    private string _actualValue;

    private bool _isLiveDataEnabled;

    private MeasurementUnit _measurementUnit;

    /// <summary>
    /// Each entry pairs a command with the ASCII telegram that ConnectAsync writes to the Rx
    /// characteristic after a successful channel setup.
    /// </summary>
    private readonly Dictionary<DeviceInformationCommands, string> _deviceInformationTelegrams = new Dictionary
        <DeviceInformationCommands, string>
    {
      {DeviceInformationCommands.Id, "ID?\r"},
      {DeviceInformationCommands.SerialNumber, "SN?\r"},
      {DeviceInformationCommands.Version, "VER?\r"},
      {DeviceInformationCommands.Num, "NUM?\r"},
      {DeviceInformationCommands.Battery, "BAT?\r"},
      {DeviceInformationCommands.VBattery, "VBAT?\r"},
      {DeviceInformationCommands.Art, "ART?\r"},
      {DeviceInformationCommands.APar, "PAR?\r"},
      {DeviceInformationCommands.PBattery, "PBAT?\r"},
      {DeviceInformationCommands.ABlink, "BLI?\r"},
      {DeviceInformationCommands.AskEcho, "ECHO?\r"},
      {DeviceInformationCommands.AskEco, "ECO?\r"},
      {DeviceInformationCommands.AskUnit, "UNI?"}
    };

    #endregion

    /// <summary>
    /// Runtime state only, not serialized.
    /// </summary>
    [JsonIgnore]
    public bool IsLiveDataEnabled
    {
      get => _isLiveDataEnabled;
      // Each assignment, even of an unchanged value, starts a fire-and-forget subscribe or
      // unsubscribe of both live characteristics. The setter returns before that work finishes.
      set
      {
        _isLiveDataEnabled = value;
        OnPropertyChanged(nameof(IsLiveDataEnabled));
        AsyncRunHelper.Run(EnableDisableLiveDataCharacteristic(_isLiveDataEnabled));
      }
    }

    [JsonIgnore]
    public string ActualValue
    {
      get => _actualValue;
      // Raised from LiveMeasurementOnValueChanged through the dispatcher, because bindings expect
      // change notifications on the UI thread.
      set
      {
        _actualValue = value;
        OnPropertyChanged(nameof(ActualValue));
      }
    }

    [JsonIgnore]
    public MeasurementUnit MeasurementUnit
    {
      get => _measurementUnit;
      // Setting the unit also recomputes the base MeasureUnit through OnMeasurementUnitChanged.
      set
      {
        _measurementUnit = value;
        OnPropertyChanged(nameof(MeasurementUnit));
        OnMeasurementUnitChanged(_measurementUnit);
      }
    }

    /// <summary>
    /// Only MM and Inch map to a known unit. Angular, reserved, undefined and any other value all
    /// give Unit.Unknown and differ only in the log text.
    /// </summary>
    private void OnMeasurementUnitChanged(MeasurementUnit measurementUnit)
    {
      switch (measurementUnit)
      {
        case MeasurementUnit.Undefined:
          MeasureUnit = Unit.Unknown;
          MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(OnMeasurementUnitChanged), DeviceName, "undefined unit");
          break;
        case MeasurementUnit.MM:
          MeasureUnit = Unit.Millimeter;
          MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(OnMeasurementUnitChanged), DeviceName, "unit mm");
          break;
        case MeasurementUnit.Inch:
          MeasureUnit = Unit.Inch;
          MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(OnMeasurementUnitChanged), DeviceName, "unit inch");
          break;
        case MeasurementUnit.Reserved:
        case MeasurementUnit.Radians:
        case MeasurementUnit.Degrees:
        case MeasurementUnit.DegreesMinutes:
        case MeasurementUnit.Reserved2:
          MeasureUnit = Unit.Unknown;
          MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(OnMeasurementUnitChanged), DeviceName, $"unit unknown {measurementUnit.ToString()}");
          break;
        default:
          MeasureUnit = Unit.Unknown;
          MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(OnMeasurementUnitChanged), DeviceName, $"default {measurementUnit.ToString()}");
          break;
      }
    }

    /// <summary>
    /// The parser is fetched once for the Sylvac type and reused by the reply handler and by the
    /// timeout path of GetMeasurementAsync.
    /// </summary>
    public BleSylvacWinChannel(IDeviceStringParseFactory deviceStringParseFactory)
    {
      Parser = deviceStringParseFactory.GetParserByParserType(ParserTypes.Sylvac);
      // The live parameter starts from a protocol default, so measurement notifications can be
      // scaled even before the first parameter notification arrives.
      _converterLiveParameter = new SylvacLiveParameter(SylvacBleGlobals.LiveDefaultParameter);

      ActualValue = _actualMeasurementValue.ToString("F2");

      // A single toggle command: it calls Disable while the channel is active and Enable
      // otherwise, and it is always executable.
      EnableDisableCommand = new ActionCommand(param =>
      {
        if (IsActive)
        {
          Disable();
        }
        else
        {
          Enable();
        }
      }, param => true);
    }

    #region BleWinChannel
    /// <summary>
    /// Runs the base setup first, then adds the optional Tx13 characteristic on the main service.
    /// </summary>
    protected override async Task InitializeChannelAsync(Guid serviceUuid, Guid rxUuid, Guid txUuid)
    {
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(InitializeChannelAsync), DeviceName, "START ...");

      await base.InitializeChannelAsync(serviceUuid, rxUuid, txUuid);

      try
      {
        // Without a main service the method returns early and skips the END log line.
        if(MainService == null)
          return;

        // The Tx13 characteristic is optional. A failed lookup returns early, leaving
        // _tx13Characteristic null, and the notification setup below is skipped while it is
        // null, so InitializeChannelAsync still succeeds on a device without it.
        var _tx13CharacteristicResult = await GetCharacteristicByService(MainService, SylvacBleGlobals.Tx13CharacteristicUuid);

        if(_tx13CharacteristicResult.Status != GattCommunicationStatus.Success)
          return;

        _tx13Characteristic = (_tx13CharacteristicResult.Characteristics).FirstOrDefault();
        if(_tx13Characteristic != null)
        {
          MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(InitializeChannelAsync), DeviceName, $"Tx13Characteristic successful");
        }
      }
      catch(Exception _getTx13CharacteristicException)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(_getTx13CharacteristicException, nameof(InitializeChannelAsync), DeviceName, $"InitializeChannelAsync Exception Handling.");
      }

      // This runs outside the try block above, so it is only called when the optional Tx13
      // characteristic was found.
      if (_tx13Characteristic != null)
        await InitializeTxNotificationCharacteristic();

      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(InitializeChannelAsync), DeviceName, $" ... END");
    }

    /// <summary>
    /// The main Tx characteristic must support indication; if it is missing or cannot indicate, an
    /// exception is thrown, which EnableAsync catches and turns into a disconnected state.
    /// </summary>
    protected override async Task InitializeTxCharacteristicAsync()
    {
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, "START ...");

      if (TxCharacteristic == null)
        throw new NullReferenceException("Initialize TX characteristic failed => TxCharacteristic is null");

      var gattCharacteristicProperties = TxCharacteristic.CharacteristicProperties;
      if (!gattCharacteristicProperties.HasFlag(GattCharacteristicProperties.Indicate))
      {
        throw new FennoLinException($"TX characteristic does not support indication! Property : {gattCharacteristicProperties.ToString()}");
      }

      try
      {
        // A failed subscription is not rethrown. It is logged, the channel is disconnected and the
        // method returns, so ChannelState is set to Connected only after a successful
        // subscription.
        await SubscribeCharacteristicForIndication(TxCharacteristic, TxCharacteristicOnValueChanged);
        lock (LockObject)
        {
          ChannelState = BleDeviceState.Connected;
        }
      }
      catch (Exception e)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(e, nameof(InitializeTxCharacteristicAsync), DeviceName, "InitializeTxCharacteristicAsync Exception Handling.");
        Disconnect();
        return;
      }

      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(InitializeTxCharacteristicAsync), DeviceName, " ... END");
    }

    /// <summary>
    /// Uses notification rather than indication for Tx13. If the subscription fails, ChannelState
    /// is left as it was and only a warning is logged.
    /// </summary>
    protected async Task InitializeTxNotificationCharacteristic()
    {
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(InitializeTxNotificationCharacteristic), DeviceName, "START ...");

      if (_tx13Characteristic == null)
        throw new NullReferenceException("_tx13Characteristic is null");

      try
      {
        var subscribeSuccess = await SubscribeCharacteristicForNotification(_tx13Characteristic, TxCharacteristicOnValueChanged);
        if(subscribeSuccess)
        {
          lock(LockObject)
          {
            ChannelState = BleDeviceState.Connected;
          }
        }
        else
        {
          MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(InitializeTxNotificationCharacteristic), DeviceName, $"Can not subscribe Tx13 characteristic for notification!");
        }
      }
      catch (Exception e)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(e, nameof(InitializeTxNotificationCharacteristic), DeviceName, "InitializeTxNotificationCharacteristic Exception Handling.");
        return;
      }

      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(InitializeTxNotificationCharacteristic), DeviceName, " ... END");
    }

    /// <summary>
    /// The order matters: the live service lookup and the main channel setup must run before any
    /// telegram is written. RxCharacteristic being non-null is the only success test used here.
    /// </summary>
    public override async Task ConnectAsync()
    {
      try
      {
        MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(ConnectAsync), DeviceName, "START ...");
        await InitializeLiveServiceAsync();

        await InitializeChannelAsync(SylvacBleGlobals.MainMeasurementServiceUuid, SylvacBleGlobals.RxCharacteristicUuid, SylvacBleGlobals.TxCharacteristicUuid);
        var _initChannelSuccess = RxCharacteristic != null;

        if(_initChannelSuccess)
        {
          // Each telegram is awaited and followed by a 250 ms pause, so a reply can arrive while
          // its command is still recorded. With the thirteen entries the loop takes at least about
          // 3.25 seconds.
          foreach(var gattCommand in _deviceInformationTelegrams)
          {
            await GetDeviceInformation(gattCommand.Key, gattCommand.Value);
            await Task.Delay(250);
          }
          // From here on, replies are treated as measurements again. Until this line runs,
          // measurement replies are only logged.
          _lastSendedDeviceInformationCommand = DeviceInformationCommands.Measurement;
        }

        MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(ConnectAsync), DeviceName, " ... END");
      }
      catch (Exception ex)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(ex, nameof(ConnectAsync), DeviceName, ex.Message);
      }
    }
    

    /// <summary>
    /// Dispatches on the new flag value passed by the IsLiveDataEnabled setter.
    /// </summary>
    private async Task EnableDisableLiveDataCharacteristic(bool isLiveEnabled)
    {
      if (isLiveEnabled)
        await EnableLiveDataCharacteristicAsync();
      else
        await DisableLiveDataCharacteristicAsync();
    }

    /// <summary>
    /// Does nothing if there is no BLE device. ObjectDisposedException is ignored, because the
    /// characteristic may already have been torn down together with the device.
    /// </summary>
    private async Task DisableLiveDataCharacteristicAsync()
    {
      if(BleDevice != null)
      {
        if((_liveDataMeasurementCharacteristic != null))
        {
          try
          {
            await UnSubscribeCharacteristic(_liveDataMeasurementCharacteristic, LiveMeasurementOnValueChanged);
          }
          catch(ObjectDisposedException)
          {
          }
          catch (Exception _error)
          {
            MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(DisableLiveDataCharacteristicAsync), DeviceName, $"unsubscribe live data characteristic Exception Handling. ");
          }
        }
        else
        {
          MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(DisableLiveDataCharacteristicAsync), DeviceName, "Can not disable Live Data because characteristic of LiveDataService is not initialized. Type of null");
        }

        // The parameter characteristic is handled on its own, so a failure on the measurement
        // characteristic does not stop this unsubscribe.
        if((_liveDataParameterCharacteristic != null))
        {
          try
          {
            await UnSubscribeCharacteristic(_liveDataParameterCharacteristic, LiveParameterOnValueChanged);
          }
          catch(ObjectDisposedException)
          {
          }
          catch (Exception _error)
          {
            MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(DisableLiveDataCharacteristicAsync), DeviceName, $"Unsubscribe live data parameter characteristic Exception Handling Line 484.");
          }
        }
      }
    }

    /// <summary>
    /// Subscription results are only logged. A failure does not reset IsLiveDataEnabled, so the
    /// property can read true while no notifications arrive.
    /// </summary>
    private async Task EnableLiveDataCharacteristicAsync()
    {
      if (BleDevice != null)
      {
        if ((_liveDataMeasurementCharacteristic != null))
        {
          try
          {
            var meaResult = await SubscribeCharacteristicForNotification(_liveDataMeasurementCharacteristic, LiveMeasurementOnValueChanged);
            MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(EnableLiveDataCharacteristicAsync), DeviceName,  $"Subscribing live measurement characteristic. Successful ? {meaResult}");
          }
          catch(Exception _error)
          {
            MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(EnableLiveDataCharacteristicAsync), DeviceName,  $"EnableLiveDataCharacteristicAsync Exception Handling. ");
          }
        }
        else
        {
          MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(EnableLiveDataCharacteristicAsync), DeviceName, "Can not enable Live Data because characteristic of LiveDataService is not initialized. Live measurement characteristics is of type NULL");
        }

        // Subscribed independently of the measurement characteristic. Without it, live values keep
        // using the default or last received parameter.
        if ((_liveDataParameterCharacteristic != null))
        {
          try
          {
            var paraResult = await SubscribeCharacteristicForNotification(_liveDataParameterCharacteristic, LiveParameterOnValueChanged);
            MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(EnableLiveDataCharacteristicAsync), DeviceName, $"Subscribing live parameter characteristic. Successful ? {paraResult}");
          }
          catch(Exception _error)
          {
            MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(EnableLiveDataCharacteristicAsync), DeviceName, $"EnableLiveDataCharacteristicAsync Exception Handling. ");
          }
        }
        else
        {
          MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(EnableLiveDataCharacteristicAsync), DeviceName, "Can not enable Live Parameter because characteristic of LiveDataService is not initialized. Live parameter characteristic is of type NULL.");
        }
      }
    }

    /// <summary>
    /// async void event handler, so every failure must be caught inside; an escaping exception
    /// would not reach any caller.
    /// </summary>
    private async void LiveParameterOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
    {
      if(args.CharacteristicValue.Length == 0)
        return;

      byte[] _value = args.CharacteristicValue.ReadBufferToBytes();

      try
      {
        // Reads the first two bytes as an unsigned 16-bit word in machine byte order. A one-byte
        // payload makes BitConverter throw, and that exception is logged below.
        _converterLiveParameter.Parameter = BitConverter.ToUInt16(_value ?? throw new NullReferenceException(), 0);

        // The unit is assigned on the UI dispatcher because its setter raises change notifications
        // and updates MeasureUnit.
        await Application.Current.Dispatcher.InvokeAsync(() => MeasurementUnit = _converterLiveParameter.MeasurementUnit);
      }
      catch(Exception ex)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(ex, nameof(LiveParameterOnValueChanged), DeviceName, $"LiveParameterOnValueChanged Exception Handling. ");
      }
    }

    /// <summary>
    /// Converts each live notification into ActualValue using the last parameter word received.
    /// </summary>
    private async void LiveMeasurementOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
    {
      if(args.CharacteristicValue.Length == 0)
        return;

      // This is null when the characteristic reports no presentation format, and it is passed on
      // to SylvacHelper.CalcMeasurement as it is.
      GattPresentationFormat presFormat = sender.PresentationFormats.FirstOrDefault();
      byte[] _value = args.CharacteristicValue.ReadBufferToBytes();

      try
      {
        // The first four bytes are read as a signed 32-bit raw value. Payloads shorter than four
        // bytes throw and are only logged.
        var measurementValue = BitConverter.ToInt32(_value ?? throw new NullReferenceException(), 0);

        var calcValue = SylvacHelper.CalcMeasurement(measurementValue, _converterLiveParameter, presFormat);

        // The number of decimal places comes from the parameter. For example, with 3 places the
        // format is "F3", so 12.3456 is shown as "12.346".
        await Application.Current.Dispatcher.InvokeAsync(() => ActualValue = calcValue.ToString($"F{_converterLiveParameter.GetDecimalPlaces()}"));
      }
      catch(Exception ex)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(ex, nameof(LiveMeasurementOnValueChanged), DeviceName, $"LiveMeasurementOnValueChanged Exception Handling. ");
      }
    }

    /// <summary>
    /// Failures here are only logged. The live fields stay null, and
    /// EnableLiveDataCharacteristicAsync later reports that as a warning instead of failing.
    /// </summary>
    private async Task InitializeLiveServiceAsync()
    {
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(InitializeLiveServiceAsync), DeviceName, "Start initialize LiveDataService");

      if(MainService != null)
      {
        try
        {
          var _getService = await GetChannelServiceAsync(SylvacBleGlobals.LiveDataService);

          if(_getService.Status != GattCommunicationStatus.Success)
          {
            MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(InitializeLiveServiceAsync), DeviceName, $"Gatt Device Service Result. Result : {_getService.Status.ToString()}");
            return;
          }

          // A successful status can still return no services, so the first entry is checked
          // separately.
          _liveDataService = _getService.Services.FirstOrDefault();
          if(_liveDataService == null)
          {
            MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(InitializeLiveServiceAsync), DeviceName, "LiveDataService is not available. _liveDataService is of type null");
            return;
          }
        }
        catch(Exception _error)
        {
          MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(InitializeLiveServiceAsync), DeviceName, $"InitializeLiveServiceAsync Exception Handling. ");
          return;
        }

        try
        {
          // The two characteristics are looked up one after the other, and a non-success status
          // for one does not prevent the lookup of the other. An exception, however, skips any
          // lookup not yet done.
          var characteristicResult = await GetCharacteristicByService(_liveDataService, SylvacBleGlobals.LiveDataMeasurementCharacteristic);
          if(characteristicResult.Status == GattCommunicationStatus.Success)
          {
            _liveDataMeasurementCharacteristic = characteristicResult.Characteristics.FirstOrDefault();
          }

          var paraCharacteristicResult = await GetCharacteristicByService(_liveDataService, SylvacBleGlobals.LiveDataParameterCharacteristic);

          if(paraCharacteristicResult.Status == GattCommunicationStatus.Success)
          {
            _liveDataParameterCharacteristic = paraCharacteristicResult.Characteristics.FirstOrDefault();
          }
        }
        catch(Exception _error)
        {
          MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(InitializeLiveServiceAsync), DeviceName, $"InitializeLiveServiceAsync Getting Characteristic Exception Handling. ");
        }
      }
      else
      {
       MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(InitializeLiveServiceAsync), DeviceName, "Main service is not available. We won't need LiveDataService");
      }
    }

    /// <summary>
    /// Handles replies from both TxCharacteristic and Tx13. Empty payloads are ignored, and the
    /// rest are decoded as ASCII text.
    /// </summary>
    protected override async void TxCharacteristicOnValueChanged(GattCharacteristic sender, GattValueChangedEventArgs args)
    {
      if(args.CharacteristicValue.Length > 0)
      {
        byte[] _value = args.CharacteristicValue.ReadBufferToBytes();

        var result = System.Text.Encoding.ASCII.GetString(_value);

        MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(TxCharacteristicOnValueChanged), DeviceName, $"received message: {result}");

        // Replies carry no tag saying which request they answer, so the last command sent decides
        // how the text is handled. While the connect loop runs, the field holds the last
        // information command; the loop sets it back to Measurement when it ends.
        switch (_lastSendedDeviceInformationCommand)
        {
          case DeviceInformationCommands.Measurement:

            // Removes trailing line ends, '=', spaces and angle brackets before parsing. For
            // example, "12.345\r\n" becomes "12.345".
            result = result.TrimEnd('\n', '\r', '=', ' ', '<', '>');

            string newResult = Parser.ParseChannel(this, result);

            // An empty parser result is dropped without raising any event.
            if(!String.IsNullOrEmpty(newResult))
            {
              // Measurement is set on the UI dispatcher and awaited, so listeners of
              // OnDataReceived see the property already updated.
              await Application.Current.Dispatcher.InvokeAsync(() => Measurement = newResult);
              OnDataReceived(this, newResult);
            }

            break;

          case DeviceInformationCommands.Id:
          case DeviceInformationCommands.SerialNumber:
          case DeviceInformationCommands.Version:
          case DeviceInformationCommands.Num:
          case DeviceInformationCommands.Battery:
          case DeviceInformationCommands.VBattery:
          case DeviceInformationCommands.Art:
          case DeviceInformationCommands.APar:
          case DeviceInformationCommands.PBattery:
          case DeviceInformationCommands.ABlink:
          case DeviceInformationCommands.AskEcho:
          case DeviceInformationCommands.AskEco:
          case DeviceInformationCommands.AskUnit:

            MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(TxCharacteristicOnValueChanged), DeviceName, $"Command : {_lastSendedDeviceInformationCommand} = {result}");
            break;

          // Reached only for enum values not listed above. The reply is logged as a warning and
          // otherwise ignored.
          default:
            MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(TxCharacteristicOnValueChanged), DeviceName, $"DeviceInformationCommand default unknown state : {_lastSendedDeviceInformationCommand.ToString()}");
            break;
        }
      }
    }

    /// <summary>
    /// async void override, so failures are handled here. Tx setup runs only when the channel is
    /// active.
    /// </summary>
    protected override async void EnableAsync()
    {
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(EnableAsync), DeviceName, "START ...");
      try
      {
        if(IsActive)
        {
          await InitializeTxCharacteristicAsync();
        }
      }
      catch (BleWinSubscribeNotificationException subNotificationException)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(subNotificationException, nameof(EnableAsync), DeviceName, "BleWinSubscribeNotificationException Exception Handling. ");
        
        lock (LockObject)
        {
          ChannelState = BleDeviceState.Disconnected;
          IsAlive = false;
        }
      }
      catch (Exception ex)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(ex, nameof(EnableAsync), DeviceName, "Exception Handling. ");

        lock (LockObject)
        {
          ChannelState = BleDeviceState.Disconnected;
          IsAlive = false;
        }
      }
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(EnableAsync), DeviceName, " ... END");
    }

    /// <summary>
    /// Each unsubscribe runs in its own try block, so a failure on the main Tx characteristic does
    /// not skip Tx13.
    /// </summary>
    protected override async void DisableAsync()
    {
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(DisableAsync), DeviceName, "START ...");

      try
      {
        await UnsubscribeTxCharacteristic();
      }
      catch(ObjectDisposedException)
      {
      }
      catch(Exception _error)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(DisableAsync), DeviceName, $"Unsubscribe Tx characteristic failed. ");
      }

      try
      {
        await UnSubscribeCharacteristic(_tx13Characteristic, TxCharacteristicOnValueChanged);
      }
      catch(ObjectDisposedException)
      {
      }
      catch(Exception _error)
      {
        MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(DisableAsync), DeviceName, $"Unsubscribe Tx13 characteristic failed. ");
      }

      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(DisableAsync), DeviceName, " ... END");
    }

    /// <summary>
    /// Clears the live flag first; through its setter this starts a fire-and-forget unsubscribe
    /// that runs alongside the explicit unsubscribes below.
    /// </summary>
    protected override async Task DisconnectAsync()
    {
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(DisconnectAsync), DeviceName, "START ...");

      IsLiveDataEnabled = false;

      if(BleDevice != null)
      {
        try
        {
          await UnSubscribeCharacteristic(_tx13Characteristic, TxCharacteristicOnValueChanged);
        }
        catch(ObjectDisposedException)
        {
        }
        catch(Exception _error)
        {
          MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(DisconnectAsync), DeviceName, $"Unsubscribe Tx13 characteristic failed. ");
        }

        // The characteristic and service fields are cleared, so the next ConnectAsync looks them
        // up again instead of reusing stale handles.
        _tx13Characteristic = null;

        try
        {
          await UnSubscribeCharacteristic(_liveDataMeasurementCharacteristic, LiveMeasurementOnValueChanged);
        }
        catch(ObjectDisposedException)
        {
        }
        catch(Exception _error)
        {
          MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(DisconnectAsync), DeviceName, $"Unsubscribe live data characteristic failed. ");
        }

        try
        {
          await UnSubscribeCharacteristic(_liveDataParameterCharacteristic, LiveParameterOnValueChanged);
        }
        catch(ObjectDisposedException)
        {
        }
        catch(Exception _error)
        {
          MessageLogger<BleSylvacWinChannel>.LogError(_error, nameof(DisconnectAsync), DeviceName, $"Unsubscribe live parameter characteristic failed. ");
        }

        _liveDataMeasurementCharacteristic = null;
        _liveDataParameterCharacteristic = null;

        _liveDataService?.Dispose();
        _liveDataService = null;
      }

      // The base disconnect runs even when there is no BLE device.
      await base.DisconnectAsync();
      MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(DisconnectAsync), DeviceName, " ... END");
    }

    /// <summary>
    /// Writes one information telegram as UTF-8. The reply is not returned; it arrives later
    /// through TxCharacteristicOnValueChanged.
    /// </summary>
    private async Task GetDeviceInformation(DeviceInformationCommands informationCommands, string command)
    {
      if(RxCharacteristic != null && IsAlive)
      {
        var writeValue = CryptographicBuffer.ConvertStringToBinary(command, BinaryStringEncoding.Utf8);

        try
        {
          // The command is recorded before the write, so a reply that arrives before the write
          // completes is already classed correctly.
          _lastSendedDeviceInformationCommand = informationCommands;
          var result = await RxCharacteristic.WriteValueAsync(writeValue).AsTask();

          // On a failed write the mode falls back to Measurement, so later replies are parsed
          // again. The exception is thrown only to reach the local catch and be logged.
          if(result != GattCommunicationStatus.Success)
          {
            _lastSendedDeviceInformationCommand = DeviceInformationCommands.Measurement;
            throw new Exception($"{DeviceName}: Can not request device information! State {result.ToString()}");
          }

          _lastSendedDeviceInformationCommand = informationCommands;
        }
        catch(Exception ex)
        {
          MessageLogger<BleSylvacWinChannel>.LogError(ex, $"Device : {DeviceName} GetDeviceInformation Exception Handling");
        }
      }
      else
      {
        MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(GetDeviceInformation), DeviceName, $"RxCharacteristic is NULL {RxCharacteristic != null} or IsAlive is {IsAlive}");
      }
    }

    /// <summary>
    /// Requests one reading by writing "?\r"; the answer is handled asynchronously by the reply
    /// handler in Measurement mode.
    /// </summary>
    protected override async Task GetMeasurementAsync()
    {
      if(RxCharacteristic != null && IsAlive)
      {
        var writeValue = CryptographicBuffer.ConvertStringToBinary("?\r", BinaryStringEncoding.Utf8);
        try
        {
          var result = await RxCharacteristic.WriteValueAsync(writeValue).AsTask();

          if(result != GattCommunicationStatus.Success)
          {
            throw new Exception($"{DeviceName}: Can not request measurement! State {result.ToString()}");
          }
        }
        catch (Exception ex)
        {
          MessageLogger<BleSylvacWinChannel>.LogError(ex, nameof(GetMeasurementAsync), DeviceName, "Get measurement async failed");
        }
      }
      else
      {
        MessageLogger<BleSylvacWinChannel>.LogWarning(nameof(GetMeasurementAsync), DeviceName, $"RX characteristics is NULL {RxCharacteristic != null} or IsAlive is false: {IsAlive}");
        // When the instrument is not reachable, builds a timeout message from the two-digit
        // channel number, for example channel 3 becomes "03" followed by the global timeout
        // string, and passes it through the parser.
        string calcOutString = Parser.ParseChannel(this, $"{VirtualChannelNumber:D2}" + GlobalStrings.ChannelTimeOutString);

        // The Sylvac Bluetooth protocol does not support channel numbers greater than 9.
        // In that case no timeout string is returned by the parser and nothing is sent.
        if(String.IsNullOrEmpty(calcOutString))
        {
          MessageLogger<BleSylvacWinChannel>.LogVerbose(nameof(GetMeasurementAsync), DeviceName, $"Virtual channel no. {VirtualChannelNumber} Instrument is down and the global timeout channel string will not be send because the protocol does not support channel numbers > 9");
        }
        else
        {
          OnDataReceived(this, calcOutString);
        }
      }
    }
    #endregion

  }

}
