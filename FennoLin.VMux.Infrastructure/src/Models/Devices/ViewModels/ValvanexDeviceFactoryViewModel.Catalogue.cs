/*
 * Drives a dialog that offers a catalogue of devices for the user to add to the virtual
 * multiplexer executor. Initialize fills ValvanexDevices from a JSON file next to the executing
 * assembly, or builds one default five-channel device when the file is absent. Apply disposes the
 * unselected entries, gives each selected device's channels free virtual channel numbers and hands
 * the device to the executor. Cancel disposes every entry. Both end by unsubscribing aggregator
 * events and raising CancelAction; a device selection message, or a port state of true, triggers
 * Cancel.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Helper;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Protocols.Globals;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using FennoLin.Common.HelperClasses;
using FennoLin.VMux.Infrastructure.Common;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    public partial class ValvanexDeviceFactoryViewModel : CommonConfigViewModel
    {
        private readonly IVirtualMuxExecutor _virtualMuxExecutor;
        private readonly IDeviceStringParseFactory _parseFactory;

        /// <summary>
        /// Raised after both Apply and Cancel, so it signals that the dialog is finished, not that
        /// it was cancelled.
        /// </summary>
        public event Action CancelAction;

        #region [  Commands  ]

        public ICommand CancelCommand { get; }
        public ICommand ApplyCommand { get; }
        public ICommand InfoCommand { get; }

        #endregion

        #region [  Properties  ]

        private ObservableCollection<ValvanexFactoryDevice> _deviceCollection;

        public ObservableCollection<ValvanexFactoryDevice> ValvanexDevices
        {
            get => _deviceCollection;
            // The setter raises no change notification, so a view only follows edits to the
            // collection created in the constructor.
            set => _deviceCollection = value;
        }

        #endregion

        #region [  Constructor  ]

        public ValvanexDeviceFactoryViewModel(IVirtualMuxExecutor virtualMuxExecutor, IDeviceStringParseFactory parseFactory,
            IPortFactory portFactory, IAppSettings appSettings, IEventAggregator eventAggregator) : base(eventAggregator)
        {
            MessageLogger<ValvanexDeviceFactoryViewModel>.LogVerbose("Constructor invoked ... ");

            _virtualMuxExecutor = virtualMuxExecutor;
            _parseFactory = parseFactory;
            _portFactory = portFactory;
            _appSettings = appSettings;

            ValvanexDevices = new ObservableCollection<ValvanexFactoryDevice>();

            CancelCommand = new ActionCommand(OnCancelExecute, OnCancelCanExecute);
            ApplyCommand = new ActionCommand(OnApplyExecute, OnApplyCanExecute);
            InfoCommand = new ActionCommand(OnInfoExecute, OnInfoCanExecute);

            // Loading runs without being awaited, so ValvanexDevices may still be empty, or still
            // filling, when the dialog first shows.
            AsyncRunHelper.Run(Initialize());
        }

        #endregion

        #region [  Methods  ]

        private void OnInfoExecute(object obj)
        {
            // Shell execution hands the address to its registered handler. On .NET Core and later
            // UseShellExecute defaults to false, and without it a URL cannot be started.
            Process.Start(new ProcessStartInfo("https://vendor.example/") { UseShellExecute = true });
        }

        private bool OnInfoCanExecute(object obj)
        {
            return true;
        }

        private void OnApplyExecute(object obj)
        {
            // Iterates over a snapshot because entries are removed from ValvanexDevices inside the
            // loop.
            foreach (var valvanexDevice in ValvanexDevices.ToList())
            {
                if (!valvanexDevice.SelectedDevice)
                {
                    // The device and its wrapper are both disposed before the entry is dropped, so
                    // unselected devices are released, not just hidden.
                    valvanexDevice.Device.Dispose();
                    valvanexDevice.Dispose();
                    ValvanexDevices.Remove(valvanexDevice);
                    continue;
                }

                // The start is 1 for an empty executor, otherwise the current channel count.
                // Example: three existing channels numbered 1 to 3 give a start of 3, the search
                // skips the taken 3, and this device's channels get 4, 5 and so on.
                var newVirtualChannelStart = _virtualMuxExecutor.VirtualChannels.Count == 0
                    ? 1
                    : _virtualMuxExecutor.VirtualChannels.Count;
                try
                {
                    foreach (var valvanexChannel in valvanexDevice.Device.Channels.Cast<ValvanexChannel>())
                    {
                        // Each channel re-checks from the running number, so numbers already used
                        // by the executor are skipped one by one.
                        newVirtualChannelStart = SeekFreeVirtualChannelNumber(newVirtualChannelStart);

                        valvanexChannel.VirtualChannelNumber = newVirtualChannelStart;
                        valvanexChannel.ParentDevice = valvanexDevice.Device;
                        newVirtualChannelStart++;
                    }
                }
                catch (ArgumentOutOfRangeException eArgs)
                {
                    MessageLogger<ValvanexDeviceFactoryViewModel>.LogError(eArgs, nameof(OnApplyExecute),
                        $"Virtual Channel Number Out Of Range. ");
                    // Returns without adding this device, unsubscribing or raising CancelAction.
                    // Devices handled earlier in the loop stay added, and channels of this device
                    // numbered before the overflow keep their numbers.
                    return;
                }
                // PortName is the last successfully bound name, so a device whose port selection
                // failed carries the placeholder here.
                valvanexDevice.Device.PortConfig.PortName = valvanexDevice.PortName;
                _virtualMuxExecutor.AddDevices(valvanexDevice.Device);
                ValvanexDevices.Remove(valvanexDevice);
            }

            UnsubscribeAggregatorEvents();
            OnCancelAction();
        }

        /// <summary>
        /// Returns the lowest number at or above the input that no executor channel uses, recursing
        /// one step per taken number. It throws ArgumentOutOfRangeException once the search passes
        /// 99, so usable numbers end at 99.
        /// </summary>
        private int SeekFreeVirtualChannelNumber(int number)
        {
            if (number > 99)
                throw new ArgumentOutOfRangeException($"Number is greater than 99. Number: {number}");

            return _virtualMuxExecutor.VirtualChannels.Any(c => c.DeviceChannel.VirtualChannelNumber == number)
                ? SeekFreeVirtualChannelNumber(number + 1)
                : number;
        }

        private bool OnApplyCanExecute(object obj)
        {
            // Apply is enabled only while at least one entry is selected.
            return ValvanexDevices.Any(d => d.SelectedDevice);
        }

        private void OnCancelExecute(object obj)
        {
            // Entries are disposed but left in the collection.
            foreach (var valvanexDevice in ValvanexDevices)
            {
                valvanexDevice.Device.Dispose();
                valvanexDevice.Dispose();
            }

            UnsubscribeAggregatorEvents();
            OnCancelAction();
        }

        private bool OnCancelCanExecute(object obj)
        {
            return true;
        }

        private async Task Initialize()
        {
            // The catalogue path is relative to the directory of the executing assembly, not the
            // working directory.
            var filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, @"Data\FennoLin\Valvanex_Device_Collection.json");

            if (File.Exists(filePath))
            {
                try
                {
                    string jsonString;

                    using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        jsonString = await new StreamReader(fs).ReadToEndAsync();
                    }

                    var jsonDocument = JsonDocument.Parse(jsonString);

                    JsonElement root = jsonDocument.RootElement;

                    // GetProperty throws if "Devices" is missing, and the catch below rethrows it.
                    // A "Devices" value that is not an array loads no devices and raises no error.
                    JsonElement valvanexDevices = root.GetProperty("Devices");

                    if (valvanexDevices.ValueKind == JsonValueKind.Array)
                    {
                        ParseDevices(valvanexDevices.EnumerateArray());
                    }
                }
                catch (Exception e)
                {
                    // The exception is written to the console and then rethrown unchanged to
                    // whoever awaits Initialize.
                    Console.WriteLine(e);
                    throw;
                }
            }
            else
            {
                // Fallback when no catalogue file exists: one device with five active channels
                // numbered 1 to 5, whose telegram strings are the two-digit channel numbers.
                var device = new ValvanexDevice(_parseFactory, EventAggregator, _portFactory)
                {
                    DeviceName = "EuroMux 5",
                };

                // Both the fallback and parsed devices start at 9600 baud and 8 data bits,
                // whatever the settings lists offer.
                var factoryDevice = new ValvanexFactoryDevice(device, _portFactory, _appSettings)
                {
                    DataBaud = 9600,
                    DataBit = 8,
                };

                // Unlike channels parsed from JSON, these channels do not set CanEnableDisable.
                factoryDevice.Device.Channels.Add(new ValvanexChannel
                {
                    DeviceName = "Kanal01",
                    ChannelNumber = 1,
                    TelegramString = "01",
                    IsActive = true,
                    ParentDevice = factoryDevice.Device
                });

                factoryDevice.Device.Channels.Add(new ValvanexChannel
                {
                    DeviceName = "Kanal02",
                    ChannelNumber = 2,
                    TelegramString = "02",
                    IsActive = true,
                    ParentDevice = factoryDevice.Device
                });

                factoryDevice.Device.Channels.Add(new ValvanexChannel
                {
                    DeviceName = "Kanal03",
                    ChannelNumber = 3,
                    TelegramString = "03",
                    IsActive = true,
                    ParentDevice = factoryDevice.Device
                });

                factoryDevice.Device.Channels.Add(new ValvanexChannel
                {
                    DeviceName = "Kanal04",
                    ChannelNumber = 4,
                    TelegramString = "04",
                    IsActive = true,
                    ParentDevice = factoryDevice.Device
                });

                factoryDevice.Device.Channels.Add(new ValvanexChannel
                {
                    DeviceName = "Kanal05",
                    ChannelNumber = 5,
                    TelegramString = "05",
                    IsActive = true,
                    ParentDevice = factoryDevice.Device
                });

                ValvanexDevices.Add(factoryDevice);
            }
        }

        /// <summary>
        /// Any device selection message from the aggregator closes the dialog as if the user had
        /// cancelled.
        /// </summary>
        protected override void DeviceSelectionMessageChanged(IDevice device)
        {
            OnCancelExecute(null);
        }

        protected override void VirtualMuxPortStateChanged(bool state)
        {
            // Only a true state cancels; false is ignored.
            if (state)
            {
                OnCancelExecute(null);
            }
        }

        /// <summary>
        /// Builds one device per array element and adds it to ValvanexDevices as it goes. Missing
        /// properties are left at their defaults. A value of the wrong JSON type throws out of this
        /// method, and devices added before that point remain in the collection.
        /// </summary>
        private void ParseDevices(JsonElement.ArrayEnumerator valvanexDevices)
        {
            while (valvanexDevices.MoveNext())
            {
                var device = new ValvanexDevice(_parseFactory, EventAggregator, _portFactory);

                JsonElement deviceNameElement = valvanexDevices.Current;

                if (deviceNameElement.TryGetProperty("DeviceName", out var deviceName))
                {
                    // ToString gives the raw text for non-string values, so a numeric name is
                    // accepted too.
                    device.DeviceName = deviceName.ToString();
                }

                if (deviceNameElement.TryGetProperty("Channels", out var channelElements) &&
                    channelElements.ValueKind == JsonValueKind.Array)
                {
                    var channelArrayEnumerator = channelElements.EnumerateArray();

                    while (channelArrayEnumerator.MoveNext())
                    {
                        var channelElement = channelArrayEnumerator.Current;

                        // Every parsed channel can be enabled and disabled and points back to its
                        // device from the start.
                        var channel = new ValvanexChannel
                        {
                            CanEnableDisable = true,
                            ParentDevice = device
                        };

                        if (channelElement.TryGetProperty("ChannelNumber", out var channelNumberElement))
                        {
                            // GetInt16 throws when the value is not a number or does not fit a
                            // 16-bit integer, for example 40000.
                            channel.ChannelNumber = channelNumberElement.GetInt16();
                        }

                        if (channelElement.TryGetProperty("DeviceName", out var channelName))
                        {
                            channel.DeviceName = channelName.GetString();
                        }

                        if (channelElement.TryGetProperty("IsActive", out var isChannelActive))
                        {
                            channel.IsActive = isChannelActive.GetBoolean();
                        }

                        if (channelElement.TryGetProperty("TelegramString", out var telegram))
                        {
                            channel.TelegramString = telegram.GetString();
                        }

                        device.Channels.Add(channel);
                    }
                }

                var factoryDevice = new ValvanexFactoryDevice(device, _portFactory, _appSettings)
                {
                    DataBaud = 9600,
                    DataBit = 8,
                };

                if (deviceNameElement.TryGetProperty("ImageSource", out var deviceImagePath))
                {
                    try
                    {
                        // A null assembly directory throws here on purpose and is caught below.
                        // ImageSource then stays unset rather than becoming an empty string.
                        var imageFile = Path.Combine(
                            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ??
                            throw new NullReferenceException(),
                            deviceImagePath.GetString() ?? string.Empty);

                        factoryDevice.ImageSource = imageFile;
                    }
                    catch (Exception e)
                    {
                        MessageLogger<ValvanexDeviceFactoryViewModel>.LogError(e,
                            "Parse Devices image path exception occurred");
                    }
                }
                else
                {
                    // Devices without an image entry get an empty string.
                    factoryDevice.ImageSource = string.Empty;
                }

                ValvanexDevices.Add(factoryDevice);
            }
        }

        /// <summary>
        /// Virtual so a derived class can hook in before or instead of notifying subscribers.
        /// </summary>
        protected virtual void OnCancelAction()
        {
            CancelAction?.Invoke();
        }

        #endregion
    }
}
