/*
 * Abstract base for a channel that talks to a Bluetooth Low Energy device through the Windows GATT
 * API. The BleDevice setter subscribes to the device's connection status events, and the handler
 * keeps IsAlive and ChannelState in step, disconnecting when the link drops.
 * InitializeChannelAsync looks the device up, then finds the main service and its RX and TX
 * characteristics, showing progress through Measurement on the UI dispatcher, and finally hands
 * over to the derived InitializeTxCharacteristicAsync. The subscribe helpers write the client
 * configuration descriptor with retries, and the battery helpers average several reads before
 * switching to notifications. The synchronous interface methods start the async ones through
 * AsyncRunHelper.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Helper;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Globals;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Foundation;
using System.Text.Json.Serialization;

namespace FennoLin.VMux.Infrastructure.Models.Channels;

/// <summary>
/// Derived classes supply connection, TX handling and measurement. GetChannelServiceAsync
/// dereferences BleDevice, so BleDevice must be set, usually through ConnectDeviceAsync, before any
/// service lookup.
/// </summary>
public abstract class BleWinChannel : ChannelBase
{
    /// <summary>
    /// Called as the last step of InitializeChannelAsync, even when the TX or RX lookup found
    /// nothing, so an override must cope with a null TxCharacteristic.
    /// </summary>
    protected abstract Task InitializeTxCharacteristicAsync();

    public abstract Task ConnectAsync();

    /// <summary>
    /// Passed to the subscribe helpers and detached again by UnsubscribeTxCharacteristic. A
    /// delegate made from this same method compares equal, so removal finds the attached handler.
    /// </summary>
    protected abstract void TxCharacteristicOnValueChanged(GattCharacteristic sender,
                                      GattValueChangedEventArgs args);

    protected abstract void EnableAsync();

    protected abstract void DisableAsync();

    protected abstract Task GetMeasurementAsync();

    [JsonIgnore]
    protected SemaphoreSlim Semaphore { get; } = new(1);

    private DateTimeOffset _lastAdvertisementTimestamp;
    /// <summary>
    /// A plain pass-through value that raises no change notification, unlike the other public
    /// properties.
    /// </summary>
    [JsonIgnore]
    public DateTimeOffset AdvertisementTime
    {
        get => _lastAdvertisementTimestamp;
        set => _lastAdvertisementTimestamp = value;
    }

    [JsonIgnore]
    protected object LockObject { get; } = new();

    private BluetoothLEDevice _bleDevice;

    [JsonIgnore]
    public BluetoothLEDevice BleDevice
    {
        get => _bleDevice;
        // The status handler is moved from the old device to the new one, so events only arrive
        // from the current device. IsAlive is seeded from the current status because no event
        // fires for a state that is already reached. Assigning null drops the subscription and
        // leaves IsAlive as it was.
        protected set
        {
            if (_bleDevice != null)
                _bleDevice.ConnectionStatusChanged -= OnConnectionStatusChanged;
            _bleDevice = value;
            if (_bleDevice != null)
            {
                _bleDevice.ConnectionStatusChanged += OnConnectionStatusChanged;
                IsAlive = _bleDevice.ConnectionStatus == BluetoothConnectionStatus.Connected;
            }
            OnPropertyChanged(nameof(BleDevice));
        }
    }

    [JsonIgnore]
    public bool IsConnected => BleDevice?.ConnectionStatus == BluetoothConnectionStatus.Connected;

    private bool _hasBatteryService;

    [JsonIgnore]
    public virtual bool HasBatteryService
    {
        get => _hasBatteryService;
        // Raises PropertyChanged on every assignment, even when the value is the same.
        set
        {
            _hasBatteryService = value;
            OnPropertyChanged(nameof(HasBatteryService));
        }
    }


    private int _batteryLevel;

    [JsonIgnore]
    public int BatteryLevel
    {
        get => _batteryLevel;
        set
        {
            // The comparison uses the raw value, before clamping: with 100 stored, setting 150
            // passes this check, stores 100 again and still raises PropertyChanged.
            if (_batteryLevel == value)
                return;

            // Clamps to the range 0 to 100, for example 120 becomes 100 and -5 becomes 0.
            switch (value)
            {
                case > 100:
                    _batteryLevel = 100;
                    break;
                case < 0:
                    _batteryLevel = 0;
                    break;
                default:
                    _batteryLevel = value;
                    break;
            }
            OnPropertyChanged(nameof(BatteryLevel));
        }
    }

    private short _signalStrengthInDb;

    [JsonIgnore]
    public short SignalStrengthInDb
    {
        get => _signalStrengthInDb;
        set
        {
            _signalStrengthInDb = value;
            OnPropertyChanged(nameof(SignalStrengthInDb));
        }
    }

    [JsonIgnore]
    protected BleDeviceState ChannelState;

    [JsonIgnore]
    protected GattDeviceService BatterService;

    [JsonIgnore]
    protected GattCharacteristic BatteryCharacteristic;

    [JsonIgnore]
    protected GattDeviceService MainService;

    [JsonIgnore]
    protected GattCharacteristic RxCharacteristic;

    [JsonIgnore]
    protected GattCharacteristic TxCharacteristic;

    [JsonIgnore]
    protected int ConnectingCounter;

    private bool _canPair;

    [JsonIgnore]
    public bool CanPair
    {
        get => _canPair;
        set => _canPair = value;
    }

    private bool _isAlreadyKnown;

    [JsonIgnore]
    public bool IsAlreadyKnown
    {
        get => _isAlreadyKnown;
        set
        {
            _isAlreadyKnown = value;
            OnPropertyChanged(nameof(IsAlreadyKnown));
        }
    }

    /// <summary>
    /// Intentionally empty for BLE channels.
    /// </summary>
    protected override void SetVirtualChannelAsTelegramString()
    {
    }

    public override void Dispose()
    {
        // Only the semaphore is released here; device and GATT objects are left untouched.
        Semaphore?.Dispose();
    }

    public override void InitializeChannel()
    {
        MessageLogger<BleWinChannel>.LogVerbose(nameof(InitializeChannel), DeviceName, "Channel is initialized");
    }

    /// <summary>
    ///  Initialize a new BLE channel. Main task is to get an access to Tx characteristic.
    /// </summary>
    protected virtual async Task InitializeChannelAsync(Guid serviceUuid,
        Guid rxUuid,
        Guid txUuid)
    {
        MessageLogger<BleWinChannel>.LogVerbose(nameof(InitializeChannelAsync), DeviceName, $"START BASE ...");
        // Reuses an existing BleDevice. If no device is found, BleDevice stays null and the
        // service lookup below throws.
        await ConnectDeviceAsync();
        lock (LockObject)
        {
            ChannelState = BleDeviceState.Connecting;
        }

        var mainServiceResult = await GetChannelServiceAsync(serviceUuid);

        // Unreachable and AccessDenied show a status text and throw. ProtocolError throws only
        // when an error byte is present; otherwise execution falls through and uses Services.
        if (mainServiceResult.Status == GattCommunicationStatus.Unreachable)
        {
            await Application.Current.Dispatcher.InvokeAsync(() => { Measurement = Properties.Resources.MainServiceUnreachable; });
            throw new Exception(
                $"{DeviceName}: can not access main service. Result : {mainServiceResult.Status.ToString()}");
        }
        else if (mainServiceResult.Status == GattCommunicationStatus.ProtocolError)
        {
            await Application.Current.Dispatcher.InvokeAsync(() => { Measurement = Properties.Resources.ProtocolError; });
            if (mainServiceResult.ProtocolError.HasValue)
                throw new Exception(
                    $"can not access main service. Result : {mainServiceResult.ProtocolError.Value}");
        }
        else if (mainServiceResult.Status == GattCommunicationStatus.AccessDenied)
        {
            await Application.Current.Dispatcher.InvokeAsync(() => { Measurement = Properties.Resources.AccessDenied; });
            throw new Exception(
                $"can not access main service. Result : {mainServiceResult.Status.ToString()}");
        }

        // Only the first matching service is used; an empty list leaves MainService null, which is
        // handled below.
        MainService = mainServiceResult.Services.FirstOrDefault();
        await Application.Current.Dispatcher.InvokeAsync(() => { Measurement = Properties.Resources.SearchMainService; });

        try
        {
            await Task.Delay(100);
            if (MainService == null)
            {
                await Application.Current.Dispatcher.InvokeAsync(() => { Measurement = Properties.Resources.MainServiceNotAvailable; });
                // Returns without an exception, and InitializeTxCharacteristicAsync is then not
                // called.
                return;
            }
            else
            {
                MessageLogger<BleWinChannel>.LogVerbose(nameof(InitializeChannelAsync), DeviceName,
                    $"MainService successful initialized. Start getting RX characteristic");
                var rxResult = await GetCharacteristicByService(MainService, rxUuid);

                // A missing RX characteristic only sets a status text; initialization carries on.
                RxCharacteristic = rxResult.Characteristics.FirstOrDefault();

                if (RxCharacteristic == null)
                    await Application.Current.Dispatcher.InvokeAsync(() => { Measurement = Properties.Resources.RxNotAvailable; });

                MessageLogger<BleWinChannel>.LogVerbose(nameof(InitializeChannelAsync), DeviceName,
                    $"RX characteristic successful. Start getting TX characteristic");
                // Short pause between the RX and TX lookups.
                await Task.Delay(200);
                var txResult = await GetCharacteristicByService(MainService, txUuid);

                // A failed TX lookup is only logged; the null check below decides what is shown.
                if (txResult.Status != GattCommunicationStatus.Success)
                {
                    MessageLogger<BleWinChannel>.LogVerbose(nameof(InitializeChannelAsync), DeviceName,
                        $"Can not access Tx characteristic. Result: {txResult.Status.ToString()}");
                }

                TxCharacteristic = txResult.Characteristics.FirstOrDefault();

                if (TxCharacteristic == null)
                    await Application.Current.Dispatcher.InvokeAsync(() => { Measurement = Properties.Resources.TXNotAvailable; });

                // With both characteristics present, the status text is cleared so no error
                // message remains.
                if (TxCharacteristic != null && RxCharacteristic != null)
                    await Application.Current.Dispatcher.InvokeAsync(() => { Measurement = ""; });
            }
        }
        catch (Exception exception)
        {
            // Logged and rethrown, so the caller sees the failure and
            // InitializeTxCharacteristicAsync is skipped.
            MessageLogger<BleWinChannel>.LogError(exception, nameof(InitializeChannelAsync), DeviceName, "BASE InitializeChannelAsync Exception Handling. ");
            throw;
        }

        await InitializeTxCharacteristicAsync();

        MessageLogger<BleWinChannel>.LogVerbose(nameof(InitializeChannelAsync), DeviceName, " ... END BASE");
    }

    /// <summary>
    /// Connect to the corresponding main service, get an access to RX and TX characteristic.
    /// </summary>
    public override async void Connect()
    {
        await ConnectAsync();
    }

    /// <summary>
    /// This method is called by the microsoft framework as an event if the bluetooth connection status is changed.
    /// </summary>
    protected void OnConnectionStatusChanged(BluetoothLEDevice sender, object args)
    {
        MessageLogger<BleWinChannel>.LogVerbose(nameof(OnConnectionStatusChanged), DeviceName,
                        $"Connection state changed new state : {sender?.ConnectionStatus.ToString()}");

        lock (LockObject)
        {
            // Ignores events from any device other than the current BleDevice, for example one
            // that was replaced.
            if (sender?.BluetoothAddress != BleDevice?.BluetoothAddress)
                return;

            IsAlive = sender?.ConnectionStatus == BluetoothConnectionStatus.Connected;

            ChannelState = IsAlive ? BleDeviceState.Connected : BleDeviceState.Disconnected;

            // Disconnect runs inside the lock, so the synchronous part of a derived
            // DisconnectAsync executes while this thread holds LockObject.
            if (ChannelState == BleDeviceState.Disconnected)
            {
                Disconnect();
            }
        }
    }

    /// <summary>
    /// Disconnects from the BLE device if it was already loaded and clears the internal data.
    /// No exception forwarding to the dll is taking place. 
    /// </summary>
    public override void Disconnect()
    {
        // BLE device disconnect is an Async method (Task), but the disconnect is part of interface of  VirtualChannel which demands a normal method
        AsyncRunHelper.Run(DisconnectAsync());
    }

    /// <summary>
    /// Default does nothing; derived classes override it to release their GATT resources.
    /// </summary>
    protected virtual Task DisconnectAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// No-op when no TX characteristic was found. ObjectDisposedException is swallowed silently,
    /// other errors are logged, and nothing is rethrown.
    /// </summary>
    protected async Task UnsubscribeTxCharacteristic()
    {
        if (TxCharacteristic == null)
            return;

        try
        {
            await UnSubscribeCharacteristic(TxCharacteristic, TxCharacteristicOnValueChanged);
        }
        catch (ObjectDisposedException) { }
        catch (Exception exception)
        {
            MessageLogger<BleWinChannel>.LogError(exception, nameof(UnsubscribeTxCharacteristic), DeviceName, "UnsubscribeTxCharacteristic Exception Handling. ");
        }
    }

    public override void Enable()
    {
        // Only IsActive changes here; no device communication happens.
        lock (LockObject)
        {
            IsActive = true;
        }
    }

    public override void Disable()
    {
        lock (LockObject)
        {
            IsActive = false;
        }
    }

    public override void GetMeasurement(string baseId = null)
    {
        // baseId is ignored; the derived GetMeasurementAsync does the actual work.
        AsyncRunHelper.Run(GetMeasurementAsync());
    }

    /// <summary>
    /// Looks the device up by its address unless it is already known.
    /// </summary>
    protected async Task<bool> ConnectDeviceAsync()
    {
        // The lookup only runs while BleDevice is null. A found device goes through the setter,
        // which subscribes to status events. FromBluetoothAddressAsync yields null when nothing is
        // found, so the method returns false.
        BleDevice ??= await BluetoothLEDevice.FromBluetoothAddressAsync(Address).AsTask();
        return BleDevice != null;
    }

    /// <summary>
    /// Looks the device up and pairs it when it is not paired yet and can pair.
    /// </summary>
    protected async Task<bool> ConnectPairIdAsync()
    {
        if (!await ConnectDeviceAsync())
            return false;

        var pairing = BleDevice.DeviceInformation.Pairing;
        // True is also returned when pairing is impossible, so a true result does not always mean
        // the device is paired.
        if (pairing.IsPaired || !pairing.CanPair)
            return true;

        var result = await pairing.PairAsync().AsTask();
        // Only Paired counts as success; already-paired devices never reach this line because of
        // the IsPaired check.
        return result.Status == DevicePairingResultStatus.Paired;
    }

    protected IReadOnlyList<GattDeviceService> GetServices(Guid serviceUuid)
    {
        // Blocks the calling thread until the lookup finishes, and returns null, not an empty
        // list, for any status other than Success.
        var result = GetChannelServiceAsync(serviceUuid).GetAwaiter().GetResult();
        return result.Status == GattCommunicationStatus.Success ? result.Services : null;
    }

    protected async Task<GattDeviceServicesResult> GetChannelServiceAsync(Guid serviceUuid)
    {
        // Returns the raw result; each caller inspects Status and Services itself.
        var result = await BleDevice.GetGattServicesForUuidAsync(serviceUuid)
            .AsTask();

        return result;
    }

    /// <summary>
    /// Returns the raw result; callers check Status and take the first characteristic.
    /// </summary>
    protected async Task<GattCharacteristicsResult> GetCharacteristicByService(GattDeviceService service, Guid characteristicGuid)
    {
        var result = await service.GetCharacteristicsForUuidAsync(characteristicGuid).AsTask();

        return result;
    }

    protected async Task<bool> SubscribeCharacteristicForNotification(GattCharacteristic characteristic,
        TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> characteristicOnValueChanged)
    {
        MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForNotification), DeviceName,
            $"START ... UUID: {characteristic.Uuid}");

        // The descriptor write is retried while the status is Unreachable and less than 500 ms
        // have passed since this point. Each Unreachable result waits 200 ms, so with fast writes
        // attempts run near 0, 200 and 400 ms, and the next check at about 600 ms ends the loop.
        var startTimestamp = DateTime.Now;
        var current = GattCommunicationStatus.Unreachable;
        var attempt = 0;

        while (current == GattCommunicationStatus.Unreachable &&
            DateTime.Now < startTimestamp.AddMilliseconds(500))
        {
            attempt++;
            try
            {
                MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForNotification), DeviceName,
                    $"CCD-UUID: {characteristic?.Uuid}");

                // Set the client characteristic configuration descriptor to enable notification
                // from the remote device
                try
                {
                    // Detached before every attempt, so a failed or repeated attempt never leaves
                    // a handler attached.
                    characteristic.ValueChanged -= characteristicOnValueChanged;
                }
                catch (Exception exception)
                {
                    // ignore this exception
                }

                // Any status other than Unreachable, such as AccessDenied or ProtocolError, ends
                // the loop without a retry. An exception keeps the status Unreachable, so the
                // write is retried.
                current = await characteristic
                    .WriteClientCharacteristicConfigurationDescriptorAsync(
                        GattClientCharacteristicConfigurationDescriptorValue.Notify);

                MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForNotification), DeviceName,
                    $"CCD Set {current}");
            }
            catch (Exception e)
            {
                // ignore, just another wait time
            }

            if (current == GattCommunicationStatus.Unreachable)
                await Task.Delay(200);
        }

        MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForNotification), DeviceName,
            $"Attempts: {attempt}");


        // The handler is attached only on success. Removing it before adding keeps exactly one
        // copy even if it was already attached.
        if (current == GattCommunicationStatus.Success)
        {
            characteristic.ValueChanged -= characteristicOnValueChanged;
            characteristic.ValueChanged += characteristicOnValueChanged;
        }


        MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForNotification), DeviceName,
            $"... END result: {current}");

        return current == GattCommunicationStatus.Success;
    }

    /// <summary>
    /// Writes None to the descriptor, logs the status and detaches the handler whatever the status
    /// was. An exception from the write propagates before the handler is removed; the Unsubscribe
    /// wrappers catch it.
    /// </summary>
    protected async Task UnSubscribeCharacteristic(GattCharacteristic characteristic,
        TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> characteristicOnValueChanged)
    {
        var result = await characteristic.WriteClientCharacteristicConfigurationDescriptorAsync(
            GattClientCharacteristicConfigurationDescriptorValue.None);

        MessageLogger<BleWinChannel>.LogVerbose(nameof(UnSubscribeCharacteristic), DeviceName,
            $"CCD Set {result}");

        characteristic.ValueChanged -= characteristicOnValueChanged;
    }

    /// <summary>
    /// Same retry scheme as SubscribeCharacteristicForNotification, but requests indications, which
    /// the GATT standard requires the client to acknowledge.
    /// </summary>
    protected async Task<bool> SubscribeCharacteristicForIndication(GattCharacteristic characteristic,
        TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> characteristicOnValueChanged)
    {
        MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForIndication), DeviceName,
            $"START ... UUID: {characteristic.Uuid}");

        var startTimestamp = DateTime.Now;
        var current = GattCommunicationStatus.Unreachable;
        var attempt = 0;

        while (current == GattCommunicationStatus.Unreachable &&
            DateTime.Now < startTimestamp.AddMilliseconds(500))
        {
            attempt++;
            try
            {
                MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForIndication), DeviceName,
                    $"CCD-UUID: {characteristic?.Uuid}");

                // Set the client characteristic configuration descriptor to enable indication
                // from the remote device
                try
                {
                    characteristic.ValueChanged -= characteristicOnValueChanged;
                }
                catch (Exception exception) { }

                current = await characteristic
                    .WriteClientCharacteristicConfigurationDescriptorAsync(
                        GattClientCharacteristicConfigurationDescriptorValue.Indicate);

                MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForIndication), DeviceName,
                    $"CCD Set {current}");
            }
            catch (Exception e)
            {
                // ignore, just another wait time
            }

            if (current == GattCommunicationStatus.Unreachable)
                await Task.Delay(200);
        }

        MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForIndication), DeviceName,
            $"Attempts: {attempt}");


        if (current == GattCommunicationStatus.Success)
        {
            characteristic.ValueChanged -= characteristicOnValueChanged;
            characteristic.ValueChanged += characteristicOnValueChanged;
        }


        MessageLogger<BleWinChannel>.LogVerbose(nameof(SubscribeCharacteristicForIndication), DeviceName,
            $"... END result: {current}");

        return current == GattCommunicationStatus.Success;
    }

    protected async Task InitializeBatteryService()
    {
        // Set to true before any check. It stays true when MainService is null or a lookup status
        // fails, and only becomes false when the service or characteristic is missing.
        HasBatteryService = await Application.Current.Dispatcher.InvokeAsync(() => true);

        // Only used as a sign that initialization succeeded. The battery service itself is looked
        // up on the device, not inside the main service.
        if (MainService == null)
        {
            MessageLogger<BleWinChannel>.LogWarning(nameof(InitializeBatteryService), DeviceName,
                "Main service is null. We won't battery service. ");
            return;
        }

        var batteryServiceResult = await GetChannelServiceAsync(GattServiceUuids.Battery);

        if (batteryServiceResult.Status != GattCommunicationStatus.Success)
            return;

        // An empty service list leaves null here, handled below.
        BatterService = batteryServiceResult.Services.FirstOrDefault();

        if (BatterService == null)
        {
            MessageLogger<BleWinChannel>.LogWarning(nameof(InitializeBatteryService), DeviceName, "Device doesn't have a battery service");
            HasBatteryService = await Application.Current.Dispatcher.InvokeAsync(() => false);
            return;
        }

        try
        {
            var batteryLevelCharacteristicResult = await GetCharacteristicByService(BatterService, GattCharacteristicUuids.BatteryLevel);

            if(batteryLevelCharacteristicResult.Status != GattCommunicationStatus.Success)
                return;

            BatteryCharacteristic = batteryLevelCharacteristicResult.Characteristics.FirstOrDefault();

            if (BatteryCharacteristic == null)
            {
                MessageLogger<BleWinChannel>.LogWarning(nameof(InitializeBatteryService), DeviceName, "Device doesn't have a battery characteristic");
                // Unlike the earlier false assignment, this one runs on the current thread rather
                // than through the dispatcher.
                HasBatteryService = false;
                return;
            }

            // The callback posts the update to the dispatcher without awaiting it, so BatteryLevel
            // may change slightly after this await completes.
            await GetBatteryStateAsync(BatteryCharacteristic, batteryValueChanged: (batteryValue) =>
            {
                Application.Current.Dispatcher.InvokeAsync(() => BatteryLevel = batteryValue);
            });

            // erst nach erstem GetBatteryStateAsync (Actual Value), rest per Notification
            var result = await SubscribeCharacteristicForNotification(BatteryCharacteristic, BatteryCharacteristicOnValueChanged);

            MessageLogger<BleWinChannel>.Log(nameof(InitializeBatteryService), DeviceName,
                            result ? "Battery service successful" : "Subscribing battery service failed.");

        }
        catch (Exception e)
        {
            // Logged only, so a battery failure never stops the caller's initialization.
            MessageLogger<BleWinChannel>.LogError(e, nameof(InitializeBatteryService), DeviceName,
                "Get BatteryCharacteristic Exception handling.");
        }
    }

    /// <summary>
    /// Takes the battery level characteristic found, reads it and subscribes it like
    /// InitializeBatteryService.
    /// </summary>
    protected async Task RegisterForGattCharacteristicNotifyForBattery(GattCharacteristicsResult characteristicsResult)
    {
        // Unlike InitializeBatteryService, the result Status is not checked and the subscription
        // outcome is ignored; exceptions propagate to the caller.
        BatteryCharacteristic = characteristicsResult.Characteristics.FirstOrDefault();
        if (BatteryCharacteristic == null)
            return;

        await GetBatteryStateAsync(BatteryCharacteristic, batteryValueChanged: (batteryValue) =>
        {
            Application.Current.Dispatcher.InvokeAsync(() => BatteryLevel = batteryValue);
        });
        await SubscribeCharacteristicForNotification(BatteryCharacteristic, BatteryCharacteristicOnValueChanged);
    }

    /// <summary>
    /// Reads the level up to five times, 100 ms apart, and reports the integer average of
    /// successful reads. For example, reads of 80, 81 and 81 with two failures give sum 242, count
    /// 3, average 80. If every read fails, count is 0 and the still-zero lastBattery is reported.
    /// Exceptions from ReadValueAsync propagate.
    /// </summary>
    private async Task GetBatteryStateAsync(GattCharacteristic batteryCharacteristic, Action<int> batteryValueChanged)
    {
        var sum = 0;
        var count = 0;
        var lastBattery = 0;

        for (int i = 0; i < 5; i++)
        {
            var res = await batteryCharacteristic.ReadValueAsync().AsTask();

            if (res.Status == GattCommunicationStatus.Success)
            {
                var b = res!.Value.ReadBufferToBytes();
                // Only the first byte is used, which is the single-byte level defined for the
                // standard Battery Level characteristic.
                lastBattery = b[0];
                sum += b[0];
                count++;

                MessageLogger<BleWinChannel>.LogVerbose(nameof(GetBatteryStateAsync), DeviceName,
                    $"Battery state: {sum} Last value: {lastBattery} Counter: {count}");
            }

            // The delay also follows the last read, so the method takes at least about 500 ms.
            await Task.Delay(100);
        }

        var avgBattery = (count > 0) ? sum / count : lastBattery;
        MessageLogger<BleWinChannel>.LogVerbose(nameof(GetBatteryStateAsync), DeviceName, $"Battery SoC: {avgBattery}");

        // Invoked once with the average; the BatteryLevel setter then clamps it to 0 to 100.
        batteryValueChanged?.Invoke(avgBattery);
    }


    private void BatteryCharacteristicOnValueChanged(GattCharacteristic sender,
                                                     GattValueChangedEventArgs args)
    {
        var data = args.CharacteristicValue.ReadBufferToBytes();
        // Posted to the UI dispatcher like every other BatteryLevel write here. An empty payload
        // makes data[0] throw when the dispatcher runs the lambda.
        Application.Current.Dispatcher.InvokeAsync(() => BatteryLevel = data[0]);
    }

    /// <summary>
    /// Mirrors UnsubscribeTxCharacteristic: no-op without a characteristic, disposal exceptions
    /// swallowed, other errors logged, none rethrown.
    /// </summary>
    protected async Task UnSubscribeBatteryCharacteristic()
    {
        if (BatteryCharacteristic == null)
            return;

        try
        {
            await UnSubscribeCharacteristic(BatteryCharacteristic, BatteryCharacteristicOnValueChanged);
        }
        catch (ObjectDisposedException) { }
        catch (Exception exception)
        {
            MessageLogger<BleWinChannel>.LogError(exception, nameof(UnSubscribeBatteryCharacteristic), DeviceName, "UnSubscribeBatteryCharacteristic failed. ");
        }
    }
}
