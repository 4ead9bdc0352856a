/*
 * Routes traffic between several measuring devices and one output port by virtual channel number.
 * Added devices have their channels mapped into ChannelDictionary and a VirtualChannels list
 * sorted by number, rebuilt whenever devices or their channels change. Device data goes to the
 * output Port, filtered by whether its channel is active. Port data goes to the current output
 * protocol strategy, and each command event it raises is sent on to the devices' own ports.
 * Connect must pass channel and path checks before it opens the port and then the devices; state
 * is written to JSON files under the serialization path on Connect and Dispose, and the output
 * port is read back at construction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Helper;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Core.Serializations;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports.Output;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.VMux.Enums;
using FennoLin.VMux.Protocols.VMux.Events;
using Microsoft.Practices.Prism.PubSubEvents;


namespace FennoLin.VMux.Infrastructure.Logic
{
    /// <summary>
    /// Class for VirtualMux executor
    /// </summary>
    public class VirtualMuxExecutor : IVirtualMuxExecutor
    {
        /// <summary>
        /// Carries every user-facing error text: duplicate virtual channels, an invalid
        /// serialization path, port connect failures, collected device exceptions and port error
        /// states.
        /// </summary>
        public event EventHandler<string> ErrorMessageChanged;


        private ObservableCollection<IDevice> devices;
        private readonly IAppSettings appSettings;
        private readonly IDeviceFactory mainDeviceFactory;
        private readonly IDirectoryHelper directoryHelper;
        private readonly IOutputProtocolStrategyFactory outputProtocolStrategyFactory;
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Used only to empty the serialization directory before the state is written again.
        /// </summary>
        private readonly DeviceRepositoryHelper deviceRepositoryHelper;

        private readonly IPortFactory portFactory;
        /// <summary>
        /// Starts true; DisableLoad clears it and EnableLoad sets it again. While false, ring
        /// indicator pin changes (the foot switch) trigger nothing.
        /// </summary>
        private bool footSwitchEnabled = true;
        /// <summary>
        /// Holds the ComPort output port cast to VirtualOutputComPort by the most recent
        /// EnableDisableVirtualLoadButton call that got past its checks.
        /// </summary>
        private VirtualOutputComPort outputVirtualLoad;
        /// <summary>
        /// True from the parameterless constructor until the end of the DI constructor. While true,
        /// ChangeOutputProtocolStrategy skips its same-type early return, so the configured
        /// strategy is created even when the configured type equals the property's default value.
        /// </summary>
        private readonly bool isInitializing;


        /// <summary>
        /// Gets or sets flag, which determines, if the new request can be accepted, regarding the fact, 
        /// that there is a communication in progress
        /// </summary>
        private bool isPortOpen;


        /// <summary>
        /// Gets or sets flag, which determines, if double assigned channels are allowed
        /// Be careful with the usage of this feature
        /// It will change the behavior of measurements dramatically
        /// This only be true, if one key is used, which has the same key for left and right
        /// </summary>
        private bool isDoubleChannelAllowed;

        /// <summary>
        /// Gets am observable collection of devices added to the virtual mux
        /// </summary>
        public ObservableCollection<IDevice> Devices
        {
            get => devices;
            // Only the constructor assigns the collection; afterwards it is changed in place,
            // never replaced.
            private set => devices = value;
        }


        /// <summary>
        /// Raised from the Port setter on every assignment, including null or the same instance.
        /// </summary>
        public event Action<ICommunication> OutPutPortChanged;

        /// <summary>
        /// Copied from the app settings in the DI constructor. When true, UpdateChannelDictionary
        /// leaves ChannelDictionary empty and allows repeated numbers, and DeviceOnDataReceived
        /// checks the sending device's own channels instead of the dictionary.
        /// </summary>
        public bool IsDoubleChannelAllowed
        {
            get => isDoubleChannelAllowed;

            set => isDoubleChannelAllowed = value;
        }


        /// <summary>
        /// Rebuilt by UpdateChannelDictionary and always left sorted by virtual channel number, so
        /// index 0 holds the lowest number.
        /// </summary>
        private ObservableCollection<VirtualChannel> virtualChannels;

        public ObservableCollection<VirtualChannel> VirtualChannels
        {
            get => virtualChannels;

            private set => virtualChannels = value;
        }

        /// <summary>
        /// When true, SerializeVirtualMuxState writes nothing.
        /// </summary>
        public bool IsSessionEnding { get; set; }


        /// <summary>
        /// Updates device channels
        /// </summary>
        public void UpdateChannels()
        {
            // The validity result is discarded here; a duplicate is still reported through
            // ErrorMessageChanged.
            UpdateChannelDictionary();
        }

        /// <summary>
        /// Gets the next possible virtual channel number
        /// </summary>
        /// <param name="channel">The actual channel for which the next number to be created</param>
        public int GetAvailableVirtualChannelNumber(IChannel channel, int counter)
        {
            // Lowest number in use, or 1 when no channel exists. If 1 is taken, the search starts
            // after the count; otherwise it starts at counter. Example: numbers 1,2,3 and counter
            // 1 give 3+1 = 4. Numbers 2,3 give min 2, so the candidate is counter itself, 1.
            var min = VirtualChannels.Count > 0 ? VirtualChannels.Min(ch => ch.DeviceChannel.VirtualChannelNumber) : 1;
            var availableVirtualNumber = min == 1 ? VirtualChannels.Count + counter : counter;

            // -1 means no number up to 99 is left. This also ends the recursion, because each
            // retry raises the candidate by one.
            if (availableVirtualNumber > 99)
                return -1;

            // A taken candidate retries with the next counter. Example: numbers 1,2,4 and counter
            // 1 give 4, which is taken, so counter 2 gives 5.
            if (VirtualChannels.Any(v => v.DeviceChannel.VirtualChannelNumber == availableVirtualNumber))
                return GetAvailableVirtualChannelNumber(channel, counter + 1);

            // The channel argument only matters for this type test. Ordinary channels need a
            // single free number.
            if (!(channel is BleHctWrenchBaseChannel))
                return availableVirtualNumber;

            // A BleHctWrenchBaseChannel also needs candidate+1 free. Example: numbers 1,2,4,6 and
            // counter 2 give 5, but 6 is taken, so counter 3 gives 6 (taken), then counter 4 gives
            // 7 with 8 free, and 7 is returned.
            return VirtualChannels.Any(v => v.DeviceChannel.VirtualChannelNumber == availableVirtualNumber + 1)
                ? GetAvailableVirtualChannelNumber(channel, counter + 1)
                : availableVirtualNumber;
        }

        /// <summary>
        /// Method for adding a new device to the virtual mux
        /// </summary>
        /// <param name="device">Device which should be added to virtual mux</param>
        public void AddDevices(IDevice device)
        {
            // While the port is open the device set is frozen; the call returns silently.
            if (IsPortOpen)
                return;

            // Identity is the Guid. A second device with a known Guid is logged and ignored rather
            // than replacing the first.
            if (Devices.Any(d => d.Guid == device.Guid))
            {
                MessageLogger<VirtualMuxExecutor>.Log(nameof(AddDevices), device.DeviceName, $"Device GUID {device.Guid} already exits!");
                return;
            }

            Devices.Add(device);
            // Removing before adding leaves exactly one subscription of each handler, even if this
            // device object was attached before.
            device.DeviceChannelsChanged -= Device_DeviceChannelsChanged;
            device.DeviceChannelsChanged += Device_DeviceChannelsChanged;
            device.DataReceived -= DeviceOnDataReceived;
            device.DataReceived += DeviceOnDataReceived;

            // The new device's channels enter the map here. A duplicate number is reported through
            // ErrorMessageChanged, but the device stays added.
            UpdateChannelDictionary();
        }

        /// <summary>
        /// Any channel change on any attached device rebuilds the whole mapping.
        /// </summary>
        private void Device_DeviceChannelsChanged(object device, EventArgs e)
        {
            UpdateChannelDictionary();
        }

        /// <summary>
        /// The first two characters are read as the virtual channel number, e.g. "05..." gives 5.
        /// Input that is null or shorter than two characters throws in Substring and ends in the
        /// catch block.
        /// </summary>
        private void DeviceOnDataReceived(object sender, string s)
        {
            try
            {
                // A prefix that is not numeric skips all filtering and is forwarded unchanged.
                if (int.TryParse(s.Substring(0, 2), out var channelNumber))
                {
                    // In double-channel mode only the sending device is checked. The loop sends
                    // once at most because of the break, even if several of its active channels
                    // share the number. A sender that is not an IDevice forwards nothing.
                    if (IsDoubleChannelAllowed)
                    {
                        if (sender is IDevice device)
                        {
                            foreach (var channel in device.Channels.Cast<IChannel>().Where(c => c.VirtualChannelNumber == channelNumber && c.IsActive))
                            {
                                Port.SendMessage(s);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Known numbers are forwarded only while their channel is active. Numbers
                        // with no mapping, including every number when the dictionary is empty,
                        // are forwarded as is.
                        ChannelDictionary.TryGetValue(channelNumber, out var item);

                        if (item != null)
                        {
                            if (item.Item2.IsActive)
                                Port.SendMessage(s);
                        }
                        else
                        {
                            Port.SendMessage(s);
                        }
                    }
                }
                else
                {
                    Port.SendMessage(s);
                }
            }
            catch (Exception ex)
            {
                // After any failure the port receives the invalid-message string instead of the
                // original text.
                MessageLogger<VirtualMuxExecutor>.LogError(ex, nameof(DeviceOnDataReceived), "Main exception handling");
                Port.SendMessage(GlobalStrings.InvalidMessageString);
            }
        }

        /// <summary>
        /// Method for removing a previously added device to the virtual mux
        /// </summary>
        /// <param name="device">Device which should be removed from the virtual mux</param>
        public void RemoveDevice(IDevice device)
        {
            // As with adding, removal is ignored while the port is open, and also for devices that
            // were never added.
            if (IsPortOpen)
                return;

            if (!Devices.Contains(device))
                return;

            try
            {
                // Handlers are detached before disposal. If Dispose throws, the device stays in
                // Devices without handlers, and only a log entry records it.
                device.DeviceChannelsChanged -= Device_DeviceChannelsChanged;
                device.DataReceived -= DeviceOnDataReceived;

                device.Dispose();
                Devices.Remove(device);
            }
            catch (Exception ex)
            {
                MessageLogger<VirtualMuxExecutor>.LogError(ex, nameof(RemoveDevice), "Main exception handling");
            }

            // Runs even after a failed removal, so the map reflects whatever Devices now holds.
            UpdateChannelDictionary();
        }

        /// <summary>
        /// Method for updating the channel dictionary
        /// </summary>
        /// <returns>Returns true, or false after an error message is raised if problems occur 
        ///         e.g.
        ///         If the same virtual channel is assigned to more than one device
        ///             </returns>
        private bool UpdateChannelDictionary()
        {
            // Both collections are emptied first. If an exception occurs, whatever was added
            // before it stays, and VirtualChannels ends up partial but sorted.
            ChannelDictionary.Clear();
            VirtualChannels.Clear();
            var isValid = true;

            try
            {
                foreach (var device in Devices)
                {
                    foreach (var channel in device.Channels.Cast<IChannel>())
                    {
                        if (!IsDoubleChannelAllowed)
                        {

                            // The first channel with a number is added; a second one makes
                            // AddOrUpdate call the update delegate, which throws. Example: device
                            // A and then device B both use 3. The message names B and its channel,
                            // B's channel 3 never reaches VirtualChannels, and the loops stop
                            // there.
                            ChannelDictionary.AddOrUpdate(channel.VirtualChannelNumber, new Tuple<IDevice, IChannel>(device, channel),
                                (i, tuple) =>
                                {
                                    throw new VirtualChannelException($"{Resources.VirtualChannelNumber} {channel.VirtualChannelNumber} {Resources.IsAssignedMultipleTimes}! {Resources.MakeCorrection}.\n\n{Resources.Device}\t: {device.DeviceName}\n{Resources.Channel}\t\t: {channel.DeviceName}");
                                });

                        }

                        // Added in both modes, so in double-channel mode the list can hold several
                        // entries with the same number.
                        VirtualChannels.Add(new VirtualChannel
                        {
                            DeviceChannel = channel,
                            DeviceName = device.DeviceName
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger<VirtualMuxExecutor>.LogError(ex, nameof(UpdateChannelDictionary), "Main exception handling");
                // The error is reported through ErrorMessageChanged, and false is returned, so
                // Connect stops after a duplicate.
                OnErrorMessageChanged(ex.Message);
                isValid = false;
            }

            // Sorting copies into a temporary list and refills the same instance, so holders of
            // the VirtualChannels reference see the new order. OrderBy is stable, so equal numbers
            // keep device order.
            var tempSortedCollection = new ObservableCollection<VirtualChannel>(VirtualChannels.OrderBy(x => x.DeviceChannel.VirtualChannelNumber));
            VirtualChannels.Clear();

            foreach (var c in tempSortedCollection)
            {
                VirtualChannels.Add(c);
            }

            return isValid;
        }

        private void OnErrorMessageChanged(string s)
        {
            ErrorMessageChanged?.Invoke(this, s);
        }

        public IPortConfig PortConfig { get; set; }

        public IParser Parser { get; set; }

        public ParserTypes DeviceType { get; set; }

        public string DeviceName { get; set; }

        public ICommunication CommunicationPort { get; set; }

        /// <summary>
        /// Gets or sets the comport
        /// </summary>
        public ICommunication Port
        {
            // The setter raises OutPutPortChanged on every assignment, with no equality check.
            get => port;
            set
            {
                port = value;
                NotifyOutputPortChanged();
            }
        }

        /// <summary>
        /// Gets the channel dictionary where the virtual mux channel is assigned to a device and one of its channels
        /// </summary>
        public ConcurrentDictionary<int, Tuple<IDevice, IChannel>> ChannelDictionary { get; set; }

        /// <summary>
        /// Indicates if port is open
        /// </summary>
        public bool IsPortOpen
        {
            // The setter only raises notifications when the value actually changes.
            get => isPortOpen;
            private set
            {
                if (isPortOpen == value)
                    return;

                isPortOpen = value;
                OnPortOpenChanged();
            }
        }

        /// <summary>
        /// Set only by the DI constructor; it is null when the parameterless constructor is used
        /// alone.
        /// </summary>
        public ICommunicationOutputFactory CommunicationOutputFactory { get; }

        /// <summary>
        /// Given an empty handler in the constructor, so Port_PortOpenChanged can invoke it without
        /// a null check.
        /// </summary>
        public event EventHandler<bool> PortOpenChanged;
        private ICommunication port;


        /// <summary>
        /// Raises the local event and publishes the same state on the event aggregator. The
        /// aggregator exists only when the DI constructor was used.
        /// </summary>
        protected virtual void OnPortOpenChanged()
        {
            PortOpenChanged?.Invoke(this, IsPortOpen);
            eventAggregator?.GetEvent<VirtualMuxPortStateChangedEvent>().Publish(IsPortOpen);
        }

        /// <summary>
        /// Main constructor for VirtualMux
        /// </summary>
        public VirtualMuxExecutor()
        {
            // Stays true if this constructor is used alone, because only the DI constructor resets
            // it.
            isInitializing = true;

            //needed only for xaml
            PortOpenChanged = (sender, b) => { };

            // The collections exist before any other step, because the DI constructor chains here
            // before it recovers devices or builds the mapping.
            Devices = new ObservableCollection<IDevice>();
            ChannelDictionary = new ConcurrentDictionary<int, Tuple<IDevice, IChannel>>();

            //needed for virtual channels view
            VirtualChannels = new ObservableCollection<VirtualChannel>();
        }


        /// <summary>
        /// Hands device restoration to the device factory; this class does not add the restored
        /// devices itself.
        /// </summary>
        private void RecoverDevices()
        {
            mainDeviceFactory.RecoverDevices();
        }






        /// <summary>
        /// Construct for DI
        /// </summary>
        public VirtualMuxExecutor(IAppSettings appSettings, IDeviceFactory mainDeviceFactory, IDirectoryHelper directoryHelper, ICommunicationOutputFactory communicationOutputFactory,
            IOutputProtocolStrategyFactory outputProtocolStrategyFactory, IEventAggregator eventAggregator, DeviceRepositoryHelper deviceRepositoryHelper, IPortFactory portFactory) : this()
        {
            // The order matters. CommunicationOutputFactory is assigned before
            // LoadSerializedOutputPort uses it, and the port is restored before
            // ChangeOutputProtocolStrategy copies the strategy's newline character onto it.
            this.appSettings = appSettings;
            this.mainDeviceFactory = mainDeviceFactory;
            this.directoryHelper = directoryHelper;
            this.outputProtocolStrategyFactory = outputProtocolStrategyFactory;
            this.eventAggregator = eventAggregator;
            this.deviceRepositoryHelper = deviceRepositoryHelper;
            this.portFactory = portFactory;
            // Lets a removed COM port name trigger Disconnect through OnComportPortNamesChanged.
            this.portFactory.ComportPortNamesChanged += OnComportPortNamesChanged;

            // Read once here; later settings changes do not reach this executor unless the
            // property is set.
            IsDoubleChannelAllowed = this.appSettings.IsDoubleChannelAllowed;

            CommunicationOutputFactory = communicationOutputFactory;

            // Devices are recovered after this constructor has returned; each restored device is
            // mapped when it is added.
            RecoverDevices();

            /*
            * load serialized output port
            */
            LoadSerializedOutputPort();
            // Maps the devices present at this point; the result is not checked.
            UpdateChannelDictionary();
            // Runs while isInitializing is still true, so the strategy is created even if the type
            // equals the property's default.
            ChangeOutputProtocolStrategy(this.appSettings.OutputProtocolType);

            // From here on, ChangeOutputProtocolStrategy ignores calls that repeat the current
            // type.
            isInitializing = false;
        }

        /// <summary>
        /// The check uses the factory's ComPort output port, not necessarily the current Port.
        /// Without one, or when it has no name, nothing happens.
        /// </summary>
        private void OnComportPortNamesChanged(ComportCollectionChangedArgs obj)
        {
            var communicationOutputPort = CommunicationOutputFactory.GetOutputPortByOutputPortType(OutputPortType.ComPort);
            if (communicationOutputPort == null || string.IsNullOrEmpty(communicationOutputPort.PortName))
                return;
            switch (obj.ComportMonitorEventType)
            {
                // Inserted ports need no action.
                case ComportMonitorEventType.Insertion:
                    break;
                case ComportMonitorEventType.Removal:

                    // Only a removed name equal to the configured name triggers the disconnect.
                    if (obj.DifferentComPortList.Any(port => string.Equals(port, communicationOutputPort.PortName, StringComparison.OrdinalIgnoreCase)))
                    {
                        try
                        {
                            // Exceptions are logged only, so a failed disconnect is not shown to
                            // the user.
                            Disconnect();
                        }
                        catch (Exception ex)
                        {
                            MessageLogger<VirtualMuxExecutor>.LogError(ex, nameof(OnComportPortNamesChanged), "Exception Handling Removal Comport. Try to disconnect devices. ");
                        }
                    }

                    break;
                default:
                    // Any monitor event type other than insertion or removal throws here, inside
                    // the port factory's event call.
                    throw new ArgumentOutOfRangeException();
            }
        }


        public void Connect()
        {
            /*
                   * try to update dictionary before connecting devices
                   * if false return without connect because problems occurs
                   */
            if (VirtualChannels.Count < 1)
                return;

            // The duplicate has already been reported through ErrorMessageChanged, so nothing is
            // opened.
            if (!UpdateChannelDictionary())
                return;

            /*
                   * for security reasons verify serialization path
                   * if problems occur, it is not necessary to connect devices
                   */
            NewDirectoryPath newDirectoryPath = directoryHelper.VerifyNewDirectoryPathWithPermission(appSettings.SerializationPath);

            // An invalid path stops Connect before the port or any device is touched. The error
            // text is the path, a line break and the helper's message.
            if (!newDirectoryPath.IsValid)
            {
                OnErrorMessageChanged(appSettings.SerializationPath + "\n" + newDirectoryPath.ErrorMessage);
                MessageLogger<VirtualMuxExecutor>.LogWarning(nameof(Connect), "permissions restricted for " +
                                                                                      "serialization path! Cannot connect devices!");
                return;
            }


            MessageLogger<VirtualMuxExecutor>.Log(nameof(Connect), "start connect devices ...");

            try
            {
                // Detaching before attaching keeps one subscription even when Connect is called
                // again after a Disconnect.
                Port.PortOpenChangedHandler -= Port_PortOpenChanged;
                Port.PortOpenChangedHandler += Port_PortOpenChanged;

                Port.ErrorStateChangedHandler -= PortOnErrorStateChangedHandler;
                Port.ErrorStateChangedHandler += PortOnErrorStateChangedHandler;

                // The port is initialized and connected before any device. IsPortOpen is copied
                // afterwards, and its setter notifies listeners if the value changed.
                Port.InitializePort();
                Port.Connect();
                IsPortOpen = Port.IsPortOpen;
            }
            catch (Exception ex)
            {
                // A port failure ends Connect with no device connected.
                MessageLogger<VirtualMuxExecutor>.LogError(ex, nameof(Connect), "Main exception handling");
                OnErrorMessageChanged(ex.Message);

                return; //End on error because wrong communication port
            }



            // Devices connect in parallel, and a concurrent queue collects exceptions from the
            // worker threads. One failing device does not stop the others, and all failures appear
            // together in a single message.
            var exceptions = new ConcurrentQueue<Exception>();
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    device.Connect();
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            // Port data reaches the output protocol strategy, and the ring pin reaches the
            // foot-switch handler, only after the devices have been connected.
            Port.ComportDataReceived -= Port_DataReceived;
            Port.ComportDataReceived += Port_DataReceived;
            Port.RingIndicatorPinChangedHandler -= OnRingIndicatorPinKeyChangedHandler;
            Port.RingIndicatorPinChangedHandler += OnRingIndicatorPinKeyChangedHandler;

            // Device failures are reported, but Connect goes on to serialize the state.
            DisplayExceptions(exceptions);

            /*
                * serialize state
                * if OS session ending is occurred this method will not be executed
                */
            SerializeVirtualMuxState();

            MessageLogger<VirtualMuxExecutor>.Log(nameof(Connect), "... connect all devices done!");
        }

        /// <summary>
        /// Errors from senders that are not ICommunication are dropped; the rest are prefixed with
        /// "VMux Port: ".
        /// </summary>
        private void PortOnErrorStateChangedHandler(object obj, string s)
        {
            if(!(obj is ICommunication comPort)) return;
            OnErrorMessageChanged($"VMux Port: {s}");
        }

        private void DisplayExceptions(ConcurrentQueue<Exception> exceptions)
        {
            // An empty queue raises no event; otherwise each exception message becomes one line of
            // a single error text.
            if (exceptions.Count <= 0) return;

            var stringBuilder = new StringBuilder();
            foreach (var exception in exceptions)
            {
                stringBuilder.AppendLine(exception.Message);
            }

            OnErrorMessageChanged(stringBuilder.ToString());
        }

        /// <summary>
        /// Method for serialization of VMux state e.g : channel\virtual channel 
        /// combination, for the next startup and recover the previous state.
        /// This will only performed when OS session ending is not occurred.
        /// </summary>
        public void SerializeVMux()
        {
            // Public entry point; the session-ending check applies here too.
            SerializeVirtualMuxState();
        }

        private void SerializeVirtualMuxState()
        {
            if (IsSessionEnding)
            {
                MessageLogger<VirtualMuxExecutor>.LogVerbose(nameof(SerializeVirtualMuxState), "Do not serialize state because OS session ending is occurred");
                return;
            }

            MessageLogger<VirtualMuxExecutor>.LogVerbose("SerializationVirtualMuxState", "start serialize vmux state ...");

            /*
                   * delete old directory to create a new one
                   * during debugging it becomes to much dummy directories
                   */
            try
            {
                // A failed cleanup is only logged, and the files are still written into the
                // existing directory.
                deviceRepositoryHelper.CleanUpDirectory(appSettings.SerializationPath);
            }
            catch (Exception ex)
            {
                MessageLogger<VirtualMuxExecutor>.LogError(ex, $"{nameof(SerializeVirtualMuxState)} exception occurred while clean up directory");
            }

            foreach (var device in Devices)
            {
                // The path is joined by plain concatenation: with path P, main type T and name N
                // the file is "PT_N". The serialization path therefore needs its own trailing
                // separator.
                JsonSerializerCoreHelper.SerializeObject<object>(device, $"{appSettings.SerializationPath}{device.MainDeviceType}_{device.DeviceName}");
            }

            /*
                * serialize the output port e.g : rs232 or rs422
                */
            if (Port != null)
            {
                // Only the port type and name are kept, in a file named "OutputPort" that
                // LoadSerializedOutputPort reads back.
                JsonSerializerCoreHelper.SerializeObject(new PortType
                {
                    OutputPortType = Port.OutputPortType,
                    PortName = Port.PortName
                }, appSettings.SerializationPath + "OutputPort");
            }

            MessageLogger<VirtualMuxExecutor>.Log("SerializationVirtualMuxState", "... vmux state serialized");
        }

        private void LoadSerializedOutputPort()
        {
            PortType outputPort;

            try
            {
                // A missing file and every other read error are logged, and the constructor goes
                // on with no Port.
                outputPort = JsonSerializerCoreHelper.DeserializeDevice<PortType>(appSettings.SerializationPath + "OutputPort");
            }
            catch (System.IO.FileNotFoundException fex)
            {
                MessageLogger<VirtualMuxExecutor>.LogError(fex, "LoadSerializedOutputPort. File not found exception Details: " + fex.Message);

                return;
            }
            catch (Exception ex)
            {
                MessageLogger<VirtualMuxExecutor>.LogError(ex, "LoadSerializedOutputPort. Main exception Details: " + ex.Message);

                return;
            }

            if (outputPort == null)
                return;

            // The restored port is created by type, which raises OutPutPortChanged, then named and
            // initialized. It is not connected; Connect does that.
            Port = CommunicationOutputFactory.GetOutputPortByOutputPortType(outputPort.OutputPortType);
            Port.PortName = outputPort.PortName;
            Port.InitializePort();
        }

        /// <summary>
        /// A ring indicator pin change acts as a foot switch and sends the same
        /// get-all-measurements request as the protocol command. It is ignored while the load is
        /// disabled.
        /// </summary>
        private void OnRingIndicatorPinKeyChangedHandler(object sender, string s)
        {
            if (!footSwitchEnabled)
                return;

            MessageLogger<VirtualMuxExecutor>.LogVerbose("Get all measurements request by foot switch");
            GetAllMeasurementsEventHandler(this, new VmuxGetAllMeasurementsEventArgs(MessageType.GetAllMeasurements));
        }


        /// <summary>
        /// Method for disconnecting all devices
        /// </summary>
        public void Disconnect()
        {
            // Works without a Port. The port's data and ring handlers are detached before it
            // disconnects, so no commands are dispatched during shutdown.
            MessageLogger<VirtualMuxExecutor>.Log(nameof(Disconnect), " ", "start disconnect devices ...");

            if( Port != null)
            {
                Port.RingIndicatorPinChangedHandler -= OnRingIndicatorPinKeyChangedHandler;
                Port.ComportDataReceived -= Port_DataReceived;
                Port.Disconnect();
                // Goes through the setter, so a change raises PortOpenChanged and the aggregator
                // event.
                IsPortOpen = Port.IsPortOpen;
            }

            var exceptions = new ConcurrentQueue<Exception>();
            // Devices disconnect in parallel, and failures are collected and reported together at
            // the end.
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    device?.Disconnect();
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            if (Port != null)
            {
                // Detached only after Port.Disconnect, so an open-state change that the port
                // reports while disconnecting still updates IsPortOpen.
                Port.PortOpenChangedHandler -= Port_PortOpenChanged;
            }

            // Every channel is re-enabled, the same as a reset command, so the next session starts
            // with all channels enabled.
            foreach (var c in VirtualChannels)
            {
                c.DeviceChannel.Enable();
            }

            DisplayExceptions(exceptions);

            MessageLogger<VirtualMuxExecutor>.Log(nameof(Disconnect), " ", "... disconnect all devices done!");
        }


        private void Port_PortOpenChanged(object obj, bool isOpen)
        {
            // The setter raises PortOpenChanged and publishes the aggregator event only on a real
            // change. The direct invoke below raises PortOpenChanged again for every notification.
            IsPortOpen = isOpen;
            PortOpenChanged(this, IsPortOpen);
            MessageLogger<VirtualMuxExecutor>.LogVerbose($"Event port open changed invoked. Port open state: {isOpen}");
        }

        private void Port_DataReceived(object sender, object s)
        {
            // Data from the output side is passed on as a string; any other payload type arrives
            // as null.
            OutputProtocolStrategy.OnVMuxDataReceived(s as string);
        }

        /// <summary>
        /// Clean up virtual mux values and serialize last state
        /// </summary>
        public void Dispose()
        {
            MessageLogger<VirtualMuxExecutor>.Log(nameof(Dispose), " ", "start disposing object ...");

            // State is written before devices are disposed, while they still hold their channel
            // assignments.
            SerializeVirtualMuxState();

            /*
               * dispose devices
               */
            if (Devices != null && Devices.Count > 0)
            {
                foreach (var d in Devices)
                {
                    d.Dispose();
                }
            }


            // Without a Port, Dispose ends here after disposing the devices, so Disconnect and the
            // final log line are skipped.
            if (Port == null)
                return;
            Disconnect();
            Port.Dispose();

            MessageLogger<VirtualMuxExecutor>.Log(nameof(Dispose), " ", $"... object disposed");
        }

        /// <summary>
        /// String representation of this class
        /// </summary>
        public override string ToString()
        {
            // Lists only dictionary entries, so in double-channel mode only the header is printed.
            // ConcurrentDictionary enumeration order is not guaranteed to follow the channel
            // numbers.
            var sb = new StringBuilder();
            sb.AppendLine("Virtual Mux :");
            foreach (var pair in ChannelDictionary)
            {
                sb.AppendLine($"Channel ID : {pair.Key}, Device : {pair.Value.Item1.DeviceName}, Channel : {pair.Value.Item2.VirtualChannelNumber}");
            }

            return sb.ToString();
        }

        public OutputProtocolType OutputProtocolType { get; private set; }

        public IOutputProtocolStrategy OutputProtocolStrategy { get; private set; }

        public void ChangeOutputProtocolStrategy(OutputProtocolType outputProtocolType)
        {
            // The same-type shortcut applies only after construction; during initialization the
            // strategy is always rebuilt.
            if (!isInitializing)
            {
                if (OutputProtocolType == outputProtocolType)
                {
                    return;
                }
            }

            // The type is stored before the factory call. If the factory returns null, the
            // exception below leaves the new type stored and the old strategy unsubscribed.
            OutputProtocolType = outputProtocolType;

            // The previous strategy is unsubscribed so it can no longer drive device commands.
            if (OutputProtocolStrategy != null)
                OutputProtocolStrategy.VmuxMainEvent -= OutputProtocolStrategyOnVmuxMainEvent;

            OutputProtocolStrategy = outputProtocolStrategyFactory.GetOutputProtocolByType(OutputProtocolType);

            if (OutputProtocolStrategy == null)
            {
                throw new NullReferenceException(Resources.OutputProtocolStrategyNull);
            }

            if (Port != null)
            {
                // The port's outgoing line ending follows the active strategy. Without a Port this
                // step is skipped and nothing reapplies it later.
                Port.NewLineCharOut = OutputProtocolStrategy.NewLineCharacterOut;
            }

            OutputProtocolType = outputProtocolType;
            OutputProtocolStrategy.VmuxMainEvent += OutputProtocolStrategyOnVmuxMainEvent;

            // Announces the active protocol type on the event aggregator, so other parts of the
            // program learn of each change.
            PublishOutputProtocolType();
        }

        private void PublishOutputProtocolType()
        {
            eventAggregator.GetEvent<OutputProtocolMessageEvent>().Publish(OutputProtocolType);
        }

        public void EnableDisableVirtualLoadButton(bool enabled)
        {
            try
            {
                // Acts only when the current Port is a ComPort and open; a null Port also returns
                // here.
                if (Port?.OutputPortType != OutputPortType.ComPort)
                    return;

                if (!IsPortOpen)
                    return;

                // Fetches the factory's ComPort output port and casts it. A null result throws at
                // the following call and is caught by the NullReferenceException branch; an object
                // of another type throws InvalidCastException and goes to the general catch. Both
                // report the message.
                outputVirtualLoad = (VirtualOutputComPort) CommunicationOutputFactory?.GetOutputPortByOutputPortType(OutputPortType.ComPort);

                if (enabled)
                {
                    outputVirtualLoad.EnableLoadButtonForVirtualKey();
                    // The ring handler is detached first so enabling twice still gives one
                    // subscription.
                    outputVirtualLoad.RingIndicatorPinChangedHandler -= OnRingIndicatorPinKeyChangedHandler;
                    outputVirtualLoad.RingIndicatorPinChangedHandler += OnRingIndicatorPinKeyChangedHandler;
                    MessageLogger<VirtualMuxExecutor>.Log(nameof(EnableDisableVirtualLoadButton), " ", "Enable load button for virtual key");
                    return;
                }


                // Disabling also detaches the ring handler from this object, so its pin changes no
                // longer request measurements.
                outputVirtualLoad.DisableLoadButtonForVirtualKey();
                outputVirtualLoad.RingIndicatorPinChangedHandler -= OnRingIndicatorPinKeyChangedHandler;
                MessageLogger<VirtualMuxExecutor>.Log(nameof(EnableDisableVirtualLoadButton), " ", "Disable load button for virtual key");
            }
            catch (NullReferenceException nullEx)
            {
                MessageLogger<VirtualMuxExecutor>.LogError(nullEx, nameof(EnableDisableVirtualLoadButton), $"NUll reference exception occurred. Should enable : {enabled}");
                OnErrorMessageChanged(nullEx.Message);
            }
            catch (Exception ex)
            {
                MessageLogger<VirtualMuxExecutor>.LogError(ex, nameof(EnableDisableVirtualLoadButton), $"Common exception occurred. Should enable : {enabled}");
                OnErrorMessageChanged(ex.Message);
            }
        }

        public void ChangePort(OutputPortType outputPortType)
        {
            // Requesting the current type does nothing. Any other type disconnects everything
            // first, even when Port is null.
            if (Port != null && Port.OutputPortType == outputPortType)
            {
                return;
            }


            Disconnect();
            // The new port comes from the factory, and the setter raises OutPutPortChanged. It is
            // neither initialized nor connected here, so it does nothing until Connect.
            Port = CommunicationOutputFactory.GetOutputPortByOutputPortType(outputPortType);
        }


        private void NotifyOutputPortChanged()
        {
            OutPutPortChanged?.Invoke(Port);
        }

        /// <summary>
        /// Dispatches the events raised by the output protocol strategy
        /// </summary>
        private void OutputProtocolStrategyOnVmuxMainEvent(object sender, EventArgs e)
        {
            // Each event-args type raised by the strategy is paired with its handler; a type with
            // no case goes to unknownMessageReceived.
            TypeSwitch.Do(e, new TypeSwitch.CaseInfo[]
            {
                TypeSwitch.Case<VmuxMajorInformationEventArgs>(() => SendInformation(sender, e as VmuxMajorInformationEventArgs)),
                TypeSwitch.Case<VmuxMinorInformationEventArgs>(() => SendInformation(sender, e as VmuxMinorInformationEventArgs)),
                TypeSwitch.Case<VmuxDisableAllChannelEventArgs>(() => disableAllChannel(sender, e as VmuxDisableAllChannelEventArgs)),
                TypeSwitch.Case<VmuxDisableChannelEventArgs>(() => disableChannel(sender, e as VmuxDisableChannelEventArgs)),
                TypeSwitch.Case<VmuxEnableAllChannelEventArgs>(() => enableAllChannel(sender, e as VmuxEnableAllChannelEventArgs)),
                TypeSwitch.Case<VmuxEnableChannelEventArgs>(() => enableChannel(sender, e as VmuxEnableChannelEventArgs)),
                TypeSwitch.Case<VmuxGetAllMeasurementsEventArgs>(() => GetAllMeasurementsEventHandler(sender, e as VmuxGetAllMeasurementsEventArgs)),
                TypeSwitch.Case<VmuxGetMeasurementEventArgs>(() => GetMeasurementHandler(sender, e as VmuxGetMeasurementEventArgs)),
                TypeSwitch.Case<VmuxGetMeasurementOfFirstTwoChannelsEventArgs>(() => GetMeasurementOfFirstTwoChannels(sender, e as VmuxGetMeasurementOfFirstTwoChannelsEventArgs)),
                TypeSwitch.Case<VmuxDisableLoadEventArgs>(() => DisableLoad(sender, e as VmuxDisableLoadEventArgs)),
                TypeSwitch.Case<VmuxEnableLoadEventArgs>(() => EnableLoad(sender, e as VmuxEnableLoadEventArgs)),
                TypeSwitch.Case<VmuxResetEventArgs>(() => Reset(sender, e as VmuxResetEventArgs)),
                TypeSwitch.Case<VmuxFootSwitchCheckEventArgs>(() => footSwitchCheck(sender, e as VmuxFootSwitchCheckEventArgs)),
                TypeSwitch.Case<VmuxUnknownMessageEventArgs>(() => LogUnknownMessage(e as VmuxUnknownMessageEventArgs)),
                TypeSwitch.Default(() => unknownMessageReceived(sender, e))
            });
        }

        /// <summary>
        /// The logged text is the message type joined directly to the message, with no separator.
        /// </summary>
        private void LogUnknownMessage(VmuxUnknownMessageEventArgs vmuxMainEventArgs)
        {
            ConsoleLogInformation(vmuxMainEventArgs.MessageType+vmuxMainEventArgs.Message);
        }
        
        /// <summary>
        /// Implementation of action of measurement request for first two channels 
        /// </summary>
        private void GetMeasurementOfFirstTwoChannels(object sender,
            VmuxGetMeasurementOfFirstTwoChannelsEventArgs eventArgs)
        {
            // Fewer than two mapped channels means nothing is requested.
            if (VirtualChannels?.Count < 2)
                return;

            // Because VirtualChannels is sorted, these are the two lowest virtual channel numbers.
            var firstChannelNumber = VirtualChannels[0].DeviceChannel.VirtualChannelNumber;
            var secondChannelNumber = VirtualChannels[1].DeviceChannel.VirtualChannelNumber;

            // Every device channel with either number gets a request on its own device's port. In
            // double-channel mode several devices can match and each receives it.
            foreach (var device in Devices)
            {
                foreach (var channel in device.Channels.Cast<IChannel>())
                {
                    if (channel.VirtualChannelNumber == firstChannelNumber)
                    {
                        // "D2" pads to two digits, e.g. 7 becomes "07";
                        // GetAvailableVirtualChannelNumber keeps numbers at 99 or below.
                        device.CommunicationPort.SendMessage(channel.VirtualChannelNumber.ToString("D2"));
                    }

                    if (channel.VirtualChannelNumber == secondChannelNumber)
                    {
                        device.CommunicationPort.SendMessage(channel.VirtualChannelNumber.ToString("D2"));
                    }
                }
            }

            ConsoleLogInformation(eventArgs.MessageType.ToString());
        }

        /// <summary>
        /// Implementation of action for the foot switch check
        /// </summary>
        private void footSwitchCheck(object sender, VmuxFootSwitchCheckEventArgs eventArgs)
        {
            ConsoleLogInformation(eventArgs.MessageType.ToString());
        }

        /// <summary>
        /// Implementation action to indicate an unknown sent event
        /// </summary>
        private void unknownMessageReceived(object sender, EventArgs eventArgs)
        {
            ConsoleLogInformation("ERROR => Unknown event received ...");
        }

        /// <summary>
        /// Implementation of action for reset command
        /// </summary>
        private void Reset(object sender, VmuxResetEventArgs eventArgs)
        {

            // Reset only re-enables channels locally; no message goes to the devices.
            foreach (var c in VirtualChannels)
            {
                c.DeviceChannel.Enable();
            }

            ConsoleLogInformation(eventArgs.MessageType.ToString());
        }

        /// <summary>
        /// Implementation for enable load command
        /// </summary>
        private void EnableLoad(object sender, VmuxEnableLoadEventArgs eventArgs)
        {
            // Turns foot-switch handling back on, then broadcasts EnableLoad to every device port
            // in parallel. A failing device does not stop the others.
            footSwitchEnabled = true;


            var exceptions = new ConcurrentQueue<Exception>();
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    device?.CommunicationPort.SendMessage(EuroMuxGlobals.EnableLoad);
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            ConsoleLogInformation(eventArgs.MessageType.ToString());
        }


        /// <summary>
        /// Implementation for disable load command
        /// </summary>
        private void DisableLoad(object sender, VmuxDisableLoadEventArgs eventArgs)
        {
            // Turns foot-switch handling off before broadcasting, so ring pin changes stop
            // requesting measurements.
            footSwitchEnabled = false;

            var exceptions = new ConcurrentQueue<Exception>();
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    device?.CommunicationPort?.SendMessage(EuroMuxGlobals.DisableLoad);
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            ConsoleLogInformation(eventArgs.MessageType.ToString());
        }


        /// <summary>
        /// Implementation for getting measurement command
        /// </summary>
        private void GetMeasurementHandler(object sender, VmuxGetMeasurementEventArgs eventArgs)
        {
            var exceptions = new ConcurrentQueue<Exception>();
            // The two-digit number goes to every device, not only its owner. Replies then pass
            // through DeviceOnDataReceived, where the channel's active state decides whether they
            // reach Port.
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    device.CommunicationPort.SendMessage(eventArgs.ChannelNumber.ToString("D2"));
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            ConsoleLogInformation(eventArgs.MessageType + " Channel: " + eventArgs.ChannelNumber);
        }

        /// <summary>
        /// Implementation for getting all measurements command
        /// </summary>
        private void GetAllMeasurementsEventHandler(object sender, VmuxGetAllMeasurementsEventArgs eventArgs)
        {
            var exceptions = new ConcurrentQueue<Exception>();
            // Every device is asked for all measurements in parallel; the replies come back
            // through DeviceOnDataReceived.
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    device.CommunicationPort.SendMessage(EuroMuxGlobals.GetAllMeasurements);
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            ConsoleLogInformation(eventArgs.MessageType.ToString());
        }

        /// <summary>
        /// Implementation for enabling a channel command
        /// </summary>
        private void enableChannel(object sender, VmuxEnableChannelEventArgs eventArgs)
        {
            var exceptions = new ConcurrentQueue<Exception>();
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    // The command is the EnableChannel prefix followed by the two-digit number,
                    // e.g. channel 4 gives the prefix and "04". It is sent to every device.
                    device.CommunicationPort.SendMessage(EuroMuxGlobals.EnableChannel + eventArgs.ChannelNumber.ToString("D2"));
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            ConsoleLogInformation(eventArgs.MessageType + " Channel: " + eventArgs.ChannelNumber);
        }

        /// <summary>
        /// Implementation for enabling all channels command
        /// </summary>
        private void enableAllChannel(object sender, VmuxEnableAllChannelEventArgs eventArgs)
        {
            var exceptions = new ConcurrentQueue<Exception>();
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    // A single command to every device, with no channel number attached.
                    device.CommunicationPort.SendMessage(EuroMuxGlobals.EnableAllChannels);
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            ConsoleLogInformation(eventArgs.MessageType + "");
        }

        /// <summary>
        /// Implementation for disabling a channel command
        /// </summary>
        private void disableChannel(object sender, VmuxDisableChannelEventArgs eventArgs)
        {

            var exceptions = new ConcurrentQueue<Exception>();
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    // Built like enableChannel, with the DisableChannel prefix followed by the
                    // two-digit number, and sent to every device.
                    device.CommunicationPort.SendMessage(EuroMuxGlobals.DisableChannel + eventArgs.ChannelNumber.ToString("D2"));
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });
            ConsoleLogInformation(eventArgs.MessageType + " Channel: " + eventArgs.ChannelNumber);
        }

        /// <summary>
        /// Implementation for disabling all channels command
        /// </summary>
        private void disableAllChannel(object sender, VmuxDisableAllChannelEventArgs eventArgs)
        {

            var exceptions = new ConcurrentQueue<Exception>();
            Parallel.ForEach(Devices, device =>
            {
                try
                {
                    // A single command to every device, with no channel number attached.
                    device.CommunicationPort.SendMessage(EuroMuxGlobals.DisableAllChannels);
                }
                catch (Exception ex)
                {
                    exceptions.Enqueue(ex);
                }
            });

            ConsoleLogInformation(eventArgs.MessageType + " ");
        }

        /// <summary>
        /// Implementation for minor information messages
        /// </summary>
        private void SendInformation(object sender, VmuxMinorInformationEventArgs eventArgs)
        {
            // Information messages go to the output Port through SendMessageToPort, not to the
            // devices.
            Port.SendMessageToPort(eventArgs.Message);
        }

        /// <summary>
        /// Implementation for major information messages
        /// </summary>
        private void SendInformation(object sender, VmuxMajorInformationEventArgs eventArgs)
        {
            // Same path as the minor overload; only the event-args type differs.
            Port.SendMessageToPort(eventArgs.Message);
        }

        private void ConsoleLogInformation(string message)
        {
        }
    }
}
