/*
 * Abstract Bluetooth LE channel for HCT devices. It finds the main service with its Rx and Tx
 * characteristics and a separate live-data service and characteristic, writes request frames to
 * Rx, and switches live-data notifications on and off. AssignCharacteristicsAsync picks out the
 * main service, and InitializeLiveService then needs that service to look up the live-data pair.
 * Setting IsLiveDataEnabled subscribes or unsubscribes the subclass's OnLiveDataValueChanged
 * handler, and ParseInOrder chains byte arrays onto one task so they are parsed one at a time.
 * DisconnectAsync unsubscribes live data, disposes the live service and clears both references
 * before the base disconnect runs.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Extensions;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Extensions;
using FennoLin.VMux.Protocols.Globals;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using System.Text.Json.Serialization;
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Helper;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Protocols.Hct.Enums;
using FennoLin.VMux.Protocols.Hct.Globals;
using FennoLin.VMux.Protocols.HctDcDg;
using FennoLin.VMux.Protocols.HctDcDg.Globals;
using Windows.Security.Cryptography;

namespace FennoLin.VMux.Infrastructure.Models.Channels;

public abstract class BleHctPriralorBaseChannel : BleWinChannel
{
    #region ... declaration

    #region ... block generic channel properties

    #region ... device information

    /// <summary>
    /// Set by InitializeLiveService, then disposed and set to null in DisconnectAsync.
    /// </summary>
    [JsonIgnore]
    protected GattDeviceService LiveDataService;

    /// <summary>
    /// Stays null until InitializeLiveService finds it. While it is null, enabling and disabling
    /// live data only write a log entry.
    /// </summary>
    protected GattCharacteristic LiveDataCharacteristic;

    #endregion

    #region ... device information

    [JsonIgnore]
    private string hardwareVersion;

    [JsonIgnore]
    private string softwareVersion;

    [JsonIgnore]
    private string bleVersion;

    private DeviceClassType deviceClassId;

    private DeviceSubType deviceSubType;

    private int protocolType;

    private string protocolVersion;
        
    /// <summary>
    /// Created in the constructor and used only through ParseInOrder. It is separate from the
    /// Parser taken from the factory.
    /// </summary>
    protected readonly HctProtocolDcDgParser ProtocolDcDgParser;

    // Notifications are parsed one after another, in the order they arrived.
    private readonly object parseLock = new object();

    /// <summary>
    /// Tail of the parse chain, read and replaced only under parseLock. It starts completed, so the
    /// first queued parse can run at once.
    /// </summary>
    private Task parseTask = Task.CompletedTask;

    #endregion

    #endregion

    #region ... block priralor channel properties

    #region ... some internal data fields for channel logic

    /// <summary>
    /// Its enum name is used as the numeric format string in InitializeValueAsync.
    /// </summary>
    private ValueFormat valueFormat;

    #endregion

    #endregion

    #region ... PACKAGE STUFF

    #region ... General package data

    /// <summary>
    /// Backing field for IsLiveDataEnabled. Its setter compares against it, so assigning the same
    /// value does not subscribe a second time.
    /// </summary>
    private bool isLiveDataEnabled;
    private string actualValue;
    /// <summary>
    /// Start value shown by InitializeValueAsync, formatted with ValueFormat.
    /// </summary>
    protected const double Init = 0.0;

    #endregion

    #endregion

    #endregion

    #region ... eventhandler

    /// <summary>
    /// Queues a notification for the parser behind the ones before it, so the notification
    /// callback returns at once and the frames are still parsed in the order they arrived.
    /// </summary>
    protected void ParseInOrder(byte[] data)
    {
        // Without the lock, two callbacks on different threads could both continue from the same
        // parseTask, fork the chain and run two parses at once.
        lock (parseLock)
        {
            // A plain ContinueWith runs however the previous task ended, so a frame whose parse
            // threw does not stop the frames queued after it. TaskScheduler.Default keeps the
            // parse on the thread pool rather than on the caller's context.
            parseTask = parseTask.ContinueWith(_ => ProtocolDcDgParser.Parse(data), TaskScheduler.Default);
        }
    }

    /// <summary>
    /// The same handler is passed both to subscribe and to unsubscribe the live-data
    /// characteristic.
    /// </summary>
    protected abstract void OnLiveDataValueChanged(GattCharacteristic sender,
        GattValueChangedEventArgs args);

    #endregion

    #region ... properties

    #region ... Generic channel properties

    #region ... device information
    /// <summary>
    /// This setter and the other version and type setters raise PropertyChanged on every
    /// assignment, even when the value is unchanged.
    /// </summary>
    public string HardwareVersion
    {
        get => hardwareVersion;
        set
        {
            hardwareVersion = value;
            OnPropertyChanged(nameof(HardwareVersion));
        }
    }
    
    public string SoftwareVersion
    {
        get => softwareVersion;
        set
        {
            softwareVersion = value;
            OnPropertyChanged(nameof(SoftwareVersion));
        }
    }
    
    public string BleVersion
    {
        get => bleVersion;
        set
        {
            bleVersion = value;
            OnPropertyChanged(nameof(BleVersion));
        }
    }
    /// <summary>
    /// Held as the typed enum value.
    /// </summary>
    public DeviceClassType DeviceClassId
    {
        get => deviceClassId; 
        set
        {
            deviceClassId = value;
            OnPropertyChanged(nameof(DeviceClassId));
        }
    }
    
    public DeviceSubType DeviceSubTypeId
    {
        get => deviceSubType; 
        set
        {
            deviceSubType = value;
            OnPropertyChanged(nameof(DeviceSubTypeId));
        }
    }
    
    /// <summary>
    /// Plain number, with no enum mapping here.
    /// </summary>
    public int ProtocolType
    {
        get => protocolType; 
        set
        {
            protocolType = value;
            OnPropertyChanged(nameof(ProtocolType));
        }
    }
    
    public string ProtocolVersion
    {
        get => protocolVersion; 
        set
        {
            protocolVersion = value;
            OnPropertyChanged(nameof(ProtocolVersion));
        }
    }
    #endregion    
    

    #endregion

    #region ... block priralor channel properties

    #region ... properties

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
    /// Changing the value starts the subscription and does not wait for it. The flag keeps its new
    /// value even if the subscription is skipped or fails, because failures are only logged.
    /// </summary>
    [JsonIgnore]
    public bool IsLiveDataEnabled
    {
        get => isLiveDataEnabled;
        set
        {
            if (isLiveDataEnabled == value)
            {
                return;
            }

            isLiveDataEnabled = value;
            OnPropertyChanged(nameof(IsLiveDataEnabled));
            // Passes the field after the assignment, so the call gets the new value.
            AsyncRunHelper.Run(EnableDisableLiveDataCharacteristic(isLiveDataEnabled));
        }
    }

    /// <summary>
    /// Excluded from JSON. Setting it always raises PropertyChanged.
    /// </summary>
    [JsonIgnore]
    public string ActualValue
    {
        get => actualValue;
        set
        {
            actualValue = value;
            OnPropertyChanged(nameof(ActualValue));
        }
    }

    #endregion

    #endregion

    #endregion

    #region ... PACKAGE API

    /// <summary>
    /// Unsubscribes live data first, because unsubscribing needs the characteristic from the live
    /// service that is disposed next. The base disconnect runs last.
    /// </summary>
    protected override async Task DisconnectAsync()
    {
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(DisconnectAsync), DeviceName, "Disconnect async START ...");

        // If there is no device, unsubscribing and disposing are skipped, but the references below
        // are still cleared.
        if (BleDevice != null)
        {
            // unsubscribe all characteristics
            MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
                nameof(DisconnectAsync), DeviceName, "Start unsubscribe live data characteristics");
            await DisableLiveDataCharacteristicsAsync();

            try
            {
                if (LiveDataService != null)
                {
                    LiveDataService.Dispose();

                }
            }
            catch (Exception exc)
            {
                // A failed dispose is only logged, so the rest of the disconnect still runs.
                MessageLogger<BleHctPriralorBaseChannel>.LogError(
                    exc, nameof(DisconnectAsync), DeviceName,
                    "Live data service dispose Exception Handling. ");
            }

            MessageLogger<BleHctPriralorBaseChannel>.Log(
                nameof(DisconnectAsync), DeviceName, "Live data service disposed");
        }

        // Clearing both references means a later enable or disable finds nothing to act on until
        // InitializeLiveService runs again.
        LiveDataService = null;
        LiveDataCharacteristic = null;

        // send base diconnect
        await base.DisconnectAsync();

        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(DisconnectAsync), DeviceName, "... Disconnect async END");
    }

    /// <summary>
    /// When the channel is not alive it returns without work. IsLiveDataEnabled then no longer
    /// matches the real subscription: for example, setting it to true while not alive leaves the
    /// flag true with no subscription.
    /// </summary>
    protected async Task EnableDisableLiveDataCharacteristic(
        bool isLiveDataEnabled)
    {
        if (!IsAlive)
        {
            return;
        }

        if (isLiveDataEnabled)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
                nameof(EnableDisableLiveDataCharacteristic), DeviceName,
                "Try to enable Live Data ...");
            await EnableLiveDataCharacteristicsAsync();
        }
        else
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
                nameof(EnableDisableLiveDataCharacteristic), DeviceName,
                "Try to disable Live Data ...");
            await DisableLiveDataCharacteristicsAsync();
        }
    }

    // Enables notifications for the live data characteristic
    protected async Task EnableLiveDataCharacteristicsAsync()
    {
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(EnableLiveDataCharacteristicsAsync), DeviceName,
            "HCT BASE Getting LiveDataCharacteristic");

        // A missing characteristic is a silent no-op apart from the verbose log above.
        if (LiveDataCharacteristic != null)
        {
            try
            {
                // Enable notifications for live data characteristics
                await SubscribeCharacteristicForNotification(
                    LiveDataCharacteristic,
                    OnLiveDataValueChanged);

                MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
                    nameof(EnableLiveDataCharacteristicsAsync), DeviceName,
                    "Live Data subscribed");
            }
            catch (Exception exc)
            {
                // The exception is swallowed, so callers such as the IsLiveDataEnabled setter
                // cannot tell that subscribing failed.
                MessageLogger<BleHctPriralorBaseChannel>.LogError(
                    exc, nameof(EnableLiveDataCharacteristicsAsync), DeviceName,
                    "Subscribing LIVE DATA characteristic Exception Handling. ");
            }
        }

    }

    // Disables notifications for the live data characteristic
    protected async Task DisableLiveDataCharacteristicsAsync()
    {
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(DisableLiveDataCharacteristicsAsync), DeviceName,
            "Unsubscribe LiveDataCharacteristic");

        // Same null guard as for enabling, so disconnecting a channel that never found its live
        // characteristic does not throw.
        if (LiveDataCharacteristic != null)
        {
            try
            {
                await UnSubscribeCharacteristic(
                    LiveDataCharacteristic,
                    OnLiveDataValueChanged);

                MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
                    nameof(DisableLiveDataCharacteristicsAsync), DeviceName,
                    "LIVE DATA unsubscribed");
            }
            catch (Exception exc)
            {
                // Logged and swallowed, so DisconnectAsync still goes on to dispose the live
                // service.
                MessageLogger<BleHctPriralorBaseChannel>.LogError(
                    exc, nameof(DisableLiveDataCharacteristicsAsync), DeviceName,
                    "Unsubscribing LIVE DATA characteristic Exception Handling. ");
            }
        }
    }

    /// <summary>
    /// Because this is async void, exceptions cannot reach the caller. Each failure is therefore
    /// caught here and turned into the Disconnected state with IsAlive set to false.
    /// </summary>
    protected override async void EnableAsync()
    {
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(EnableAsync), DeviceName, "START ...");

        try
        {
            // When the channel is not active, nothing is initialized and the method only writes
            // its log entries.
            if (IsActive)
            {
                // enable live data stuff
                await InitializeTxCharacteristicAsync();
            }
        }
        catch (BleWinSubscribeNotificationException exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(
                exc, nameof(EnableAsync), DeviceName,
                "BleWinSubscribeNotificationException Exception Handling. ");
            // State and IsAlive change together under LockObject so that other threads never see
            // Disconnected while IsAlive is still true.
            lock (LockObject)
            {
                ChannelState = BleDeviceState.Disconnected;
                IsAlive = false;
            }
        }
        catch (Exception exc)
        {
            // Any other failure gets the same state change as the subscription failure above.
            MessageLogger<BleHctPriralorBaseChannel>.LogError(
                exc, nameof(EnableAsync), DeviceName,
                "Exception Handling. ");
            lock (LockObject)
            {
                ChannelState = BleDeviceState.Disconnected;
                IsAlive = false;
            }
        }

        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(EnableAsync), DeviceName, " ... END");
    }

    /// <summary>
    /// Async void like EnableAsync, so each failure has to be handled inside.
    /// ObjectDisposedException is dropped without logging, and other exceptions are logged.
    /// </summary>
    protected override async void DisableAsync()
    {
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(DisableAsync), DeviceName, "START ...");

        try
        {

            await UnsubscribeTxCharacteristic();

        }
        catch (ObjectDisposedException)
        {
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(
                exc, nameof(DisableAsync), DeviceName,
                "Unsubscribe Tx characteristic failed. ");
        }

        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(DisableAsync), DeviceName, " ... END");
    }

    /// <summary>
    /// Only derived classes can set it, and nothing here reads it.
    /// </summary>
    public ToolType ToolType { get; protected set; }

    #endregion

    #region ... internal helpers

    /// <summary>
    /// The HCT parser is taken from the factory, so the factory must have one registered for
    /// ParserTypes.HctBle.
    /// </summary>
    protected BleHctPriralorBaseChannel(IDeviceStringParseFactory deviceStringParseFactory) : base()
    {
        // Throws here if the factory is null. A missing parser would only show later, when
        // GetMeasurementAsync uses Parser.
        Parser = deviceStringParseFactory.GetParserByParserType(ParserTypes.HctBle);
        // Each channel gets its own parser instance, so parse chains of different channels do not
        // share parser state.
        ProtocolDcDgParser = new HctProtocolDcDgParser();
        // The command toggles by IsActive: it calls Disable when active and Enable otherwise. Its
        // can-execute check always returns true.
        EnableDisableCommand = new ActionCommand(x =>
        {
            if (IsActive)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        },
            x => true);
    }

    /// <summary>
    /// Returns Unreachable without writing when Rx is missing or the channel is not alive.
    /// Otherwise it returns the status of the write. Exceptions are logged and rethrown, so each
    /// caller in this class wraps the call in its own try.
    /// </summary>
    protected async Task<GattCommunicationStatus> WriteMessageToDeviceAsync(byte[] messageBytes)
    {
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(WriteMessageToDeviceAsync), DeviceName,
            $"start sending message {messageBytes.ByteArrayToHexString()} to device");

        if (RxCharacteristic == null || !IsAlive)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogWarning(
                nameof(WriteMessageToDeviceAsync), DeviceName,
                "HCT BASE RX is of type null or IsAlive is false.");
            return GattCommunicationStatus.Unreachable;
        }

        GattCommunicationStatus gattCommunicationStatus;
        try
        {
            // WriteValueAsync takes an IBuffer, so the byte array is wrapped first.
            var messageBuffer = CryptographicBuffer.CreateFromByteArray(messageBytes);
            gattCommunicationStatus = await RxCharacteristic.WriteValueAsync(messageBuffer).AsTask();
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(
                exc, nameof(WriteMessageToDeviceAsync), DeviceName,
                "HCT BASE Exception Handling. ");
            // Rethrown with its original stack after logging.
            throw;
        }

        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(WriteMessageToDeviceAsync), DeviceName, "message successful send");
        return gattCommunicationStatus;
    }

    /// <summary>
    /// The assignment runs through Application.Current's dispatcher, so Measurement is set on that
    /// dispatcher's thread whichever thread calls this.
    /// </summary>
    protected async Task InitializeValueAsync()
    {
        await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
        {
            // Formats 0.0 with the enum name as a format string. For example, a member named F2
            // would give "0.00".
            Measurement = Init.ToString(ValueFormat.ToString());
        });
    }

    /// <summary>
    /// When the device cannot be reached, it reports a timeout response for this channel instead of
    /// sending a request.
    /// </summary>
    protected override async Task GetMeasurementAsync()
    {
        if (RxCharacteristic == null || !IsAlive)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogWarning(
                nameof(GetMeasurementAsync), DeviceName,
                $"RX characteristics is NULL {RxCharacteristic != null} or IsAlive is false: {IsAlive}");

            // Pads the channel number to two digits, so 3 becomes "03" and 12 stays "12".
            var virtualChannelNumber = string.Format("{0:D2}", VirtualChannelNumber);
            string channelResponseTimeOut = Parser.ParseChannel(this, virtualChannelNumber + GlobalStrings.ChannelTimeOutString);
            // An empty result means the parser produced no timeout string for this channel number,
            // so nothing is reported.
            if (string.IsNullOrEmpty(channelResponseTimeOut))
            {
                MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
                    nameof(GetMeasurementAsync), DeviceName,
                    $"Virtual channel no. {VirtualChannelNumber} Instrument is down and the global timeout channel string will not be send because the protocol does not support channel numbers > 9");
                return;
            }

            // The timeout string goes through the normal received-data path, as if it were a
            // device reply.
            OnDataReceived(this, channelResponseTimeOut);
            return;
        }

        try
        {
            // The returned status is ignored. Only exceptions are logged, so an Unreachable result
            // passes silently.
            await WriteMessageToDeviceAsync(HctBlePriralorDcDgGlobals.GetMeasurementRequest);
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(
                exc, nameof(GetMeasurementAsync), DeviceName,
                "Write message to device async error: ");
        }
    }

    /// <summary>
    /// Only sends the measurement-case configuration request. The write status is discarded and
    /// exceptions are logged.
    /// </summary>
    protected async Task GetDeviceState()
    {
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(nameof(GetDeviceState), DeviceName, "START ...");

        try
        {
            await WriteMessageToDeviceAsync(HctBlePriralorDcDgGlobals.GetDeviceMeasurementCaseConfiguration);
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(
                exc, nameof(GetDeviceState), DeviceName,
                "Exception Handling. ");
        }

        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(GetDeviceState), DeviceName, " ... END");
    }

    /// <summary>
    /// Needs MainService, which AssignCharacteristicsAsync sets, and returns early without it. On a
    /// failed service lookup LiveDataService is left as it was, and on a failed characteristic
    /// lookup LiveDataCharacteristic keeps its earlier value, which is null after DisconnectAsync.
    /// </summary>
    protected async Task InitializeLiveService()
    {
        if (MainService == null)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogWarning(
                nameof(InitializeLiveService), DeviceName,
                "Main service is not available. We won't live data service.");
            return;
        }
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(InitializeLiveService), DeviceName, "START ...");
        try
        {
            var result = await GetChannelServiceAsync(HctBlePriralorDcDgGlobals.HctLiveDataServiceUuid);

            if (result.Status != GattCommunicationStatus.Success)
            {
                MessageLogger<BleHctPriralorBaseChannel>.LogWarning(
                    nameof(InitializeLiveService), DeviceName,
                    $"Live data service async method is not successful. Result : {result.Status}.");
                return;
            }
            // If several services match, the first is taken.
            LiveDataService = result.Services.FirstOrDefault();

            if (LiveDataService == null)
            {
                MessageLogger<BleHctPriralorBaseChannel>.LogWarning(
                    nameof(InitializeLiveService), DeviceName,
                    "Live data service is not available (null).");
                return;
            }
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(
                exc, nameof(InitializeLiveService), DeviceName,
                "Exception Handling. ");
            return;
        }

        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(InitializeLiveService), DeviceName, "Start getting all live data characteristics");

        // LiveDataCharacteristic
        try
        {
            // LiveDataService is not null here, because every failed lookup above has already
            // returned.
            var characteristic =
                await GetCharacteristicByService(
                    LiveDataService,
                    HctBlePriralorDcDgGlobals.HctLiveDataCharacteristicUuid);

            if (characteristic.Status == GattCommunicationStatus.Success)
            {
                LiveDataCharacteristic = characteristic.Characteristics.FirstOrDefault();
            }
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(
                exc, nameof(InitializeLiveService), DeviceName,
                "Getting Characteristics Exception Handling. ");
        }

        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(
            nameof(InitializeLiveService), DeviceName, " ... END");
    }
    /// <summary>
    /// Takes the device, the main service and its Rx and Tx characteristics from a service of the
    /// device; other services are passed over.
    /// </summary>
    protected async Task AssignCharacteristicsAsync(GattDeviceService service)
    {
        // Services with any other UUID are ignored, so this can be called for each service of a
        // device and only the main service takes effect.
        if (service.Uuid != HctBleGlobals.HctMainServiceUuid)
            return;

        // The device is taken from the main service, so BleDevice stays unset until that service
        // has been passed in.
        BleDevice = service.Device;
        MainService = service;
        // Rx and Tx are each the first match, or null if none is found. There is no try here, so
        // lookup exceptions reach the caller.
        RxCharacteristic = (await GetCharacteristicByService(service, HctBleGlobals.HctRxCharacteristicUuid)).Characteristics.FirstOrDefault();
        TxCharacteristic = (await GetCharacteristicByService(service, HctBleGlobals.HctTxCharacteristicUuid)).Characteristics.FirstOrDefault();
    }

    /// <summary>
    /// Sends three requests in order: information, version, then status. Each write has its own
    /// try, so one failure does not stop the rest. Write statuses are discarded.
    /// </summary>
    protected async Task GetDeviceInformation()
    {
        MessageLogger<BleHctPriralorBaseChannel>.LogVerbose(nameof(GetDeviceInformation), DeviceName, "START ...");

        try
        {            
            await WriteMessageToDeviceAsync(HctBlePriralorDcDgGlobals.GetDeviceInformation);
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(exc, nameof(GetDeviceInformation), DeviceName, "Exception handling while trying to get device type. ");
        }

        try
        {
            await WriteMessageToDeviceAsync(HctBlePriralorDcDgGlobals.GetDeviceVersion);
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(exc, nameof(GetDeviceInformation), DeviceName, "Exception handling while trying to get device version. ");
        }

        try
        {
            await WriteMessageToDeviceAsync(HctBlePriralorDcDgGlobals.GetDeviceStatus);
        }
        catch (Exception exc)
        {
            MessageLogger<BleHctPriralorBaseChannel>.LogError(exc, nameof(GetDeviceInformation), DeviceName, "Exception handling while trying to get device status. ");
        }
        // We don't read the DeviceName, cause for this field, we can use the base value
    }

    #endregion
}
