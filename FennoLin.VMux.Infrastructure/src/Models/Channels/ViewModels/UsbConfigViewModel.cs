/*
 * Builds a list of USB probe entries from a JSON catalog stored beside the executing assembly, and
 * lets the user choose which entries become channels on the owning device. The seven-argument
 * constructor starts loading the catalog without awaiting it, then puts this object into the
 * config view in the detail region. Apply disconnects connected entries, adds a new probe channel
 * to the device for each selected COM entry, and disposes unselected COM entries. Cancel disposes
 * every COM entry. Both then take the config view out of the region and raise the close event.
 * Selecting another device, or the mux port turning on, runs Cancel flagged as an outside event,
 * so the device view is not reactivated.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Helper;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace FennoLin.VMux.Infrastructure.Models.Channels.ViewModels
{
    /// <summary>
    /// UsbChannels is filled by ParseAndSetDeviceData and read by the apply and cancel paths.
    /// _device, _regionManager and _virtualMuxExecutor are set only by the seven-argument
    /// constructor, so those paths depend on it.
    /// </summary>
    public class UsbConfigViewModel : CommonConfigViewModel
    {
        private readonly IPortFactory _portFactory;
        private readonly IDeviceStringParseFactory _deviceStringParseFactory;
        private readonly IAppSettings _appSettings;
        private readonly IDevice _device;
        private readonly IRegionManager _regionManager;
        private readonly IVirtualMuxExecutor _virtualMuxExecutor;

        private ObservableCollection<UsbChannelViewModel> _usbChannels;
        public ObservableCollection<UsbChannelViewModel> UsbChannels
        {
            get => _usbChannels;
            set => _usbChannels = value;
        }

        private readonly ICommand _applyCommand;
        private readonly ICommand _cancelCommand;

        /// <summary>
        /// Leaves the device, region manager and executor null, and throws when the factory has no
        /// parser of the required type, so no instance is returned.
        /// </summary>
        public UsbConfigViewModel(IPortFactory portFactory, IDeviceStringParseFactory deviceStringParseFactory, IAppSettings appSettings, IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            _portFactory = portFactory;
            _deviceStringParseFactory = deviceStringParseFactory;
            _appSettings = appSettings;

            UsbChannels = new ObservableCollection<UsbChannelViewModel>();

            // Cancel is always enabled; Apply is enabled only while at least one entry is
            // selected.
            _cancelCommand = new ActionCommand(OnCancelExecute, (object o) => true);
            _applyCommand = new ActionCommand(OnApplyExecute, CanApplyExecute);

            if (_deviceStringParseFactory.GetParserByParserType(ParserTypes.PeterHirtUsb) == null)
            {
                throw new NullReferenceException("parser");
            }
        }

        public UsbConfigViewModel(IDevice device, IRegionManager regionManager, IVirtualMuxExecutor executor, IPortFactory portFactory, IDeviceStringParseFactory deviceStringParseFactory, IAppSettings appSettings, IEventAggregator eventAggregator)
            : this(portFactory, deviceStringParseFactory, appSettings, eventAggregator)
        {
            _device = device;
            _regionManager = regionManager;
            _virtualMuxExecutor = executor;

            // The load task is handed to AsyncRunHelper rather than awaited, so the view is bound
            // first and sees catalog entries arrive through the observable collection.
            AsyncRunHelper.Run(LoadDevices(), null);
            SetDataContext();
        }

        private async Task LoadDevices()
        {
            // If the assembly directory is null, the combine step yields the bare relative path,
            // which then resolves against the current directory.
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "Data\\Usb\\Usb_Device_Collection.json");

            // A missing catalog just leaves the list empty, without logging.
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                string content;
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    content = await new StreamReader(stream).ReadToEndAsync();
                }

                var document = JsonDocument.Parse(content);
                var root = document.RootElement;
                // GetProperty throws when "Channels" is absent; the catch below logs it. A
                // non-array value is ignored silently.
                var channels = root.GetProperty("Channels");

                if (channels.ValueKind == JsonValueKind.Array)
                {
                    ParseAndSetDeviceData(channels.EnumerateArray());
                }
            }
            catch (Exception ex)
            {
                MessageLogger<MahrDeviceChoiceViewModel>.LogError(ex, "LoadDevices", "Load Devices Error Handling");
            }
        }

        /// <summary>
        /// Each array element becomes one probe channel wrapped in a view model, added in file
        /// order. An exception on one element ends the loop and reaches LoadDevices' catch, while
        /// earlier entries stay in the list.
        /// </summary>
        private void ParseAndSetDeviceData(JsonElement.ArrayEnumerator array)
        {
            while (array.MoveNext())
            {
                var channel = array.Current;

                var usbProbeChannel = new UsbProbeChannel(_portFactory, _deviceStringParseFactory)
                {
                    IsActive = true,
                    MeasureUnit = Unit.Millimeter,
                    ParentDevice = _device,
                };

                IPortConfig portConfig = JsonObjectRecoverHelper.GetPortConfig(channel, "PortConfig");
                // Entries without a usable port configuration get a placeholder config, so every
                // probe has a non-null PortConfig.
                if (portConfig == null)
                {
                    portConfig = new VirtualPortConfig
                    {
                        PortName = "-",
                        DataBaud = 9600,
                        DataBits = 8,
                        ReadTimeOut = -1,
                        WriteTimeOut = 500,
                        NewLineCharString = "\r\n",
                        NewLineCharStringOut = "\r",
                    };
                }

                usbProbeChannel.PortConfig = portConfig;

                // Missing names or telegram strings keep the probe's defaults;
                // JsonElement.GetString throws for values that are neither strings nor null.
                if (channel.TryGetProperty("DeviceName", out var deviceName))
                {
                    usbProbeChannel.DeviceName = deviceName.GetString();
                }

                if (channel.TryGetProperty("TelegramString", out var telegramString))
                {
                    usbProbeChannel.TelegramString = telegramString.GetString();
                }

                var usbVm = new UsbChannelViewModel(usbProbeChannel, _portFactory, _appSettings);

                if (channel.TryGetProperty("ImageSource", out var imageSource))
                {
                    try
                    {
                        // Image paths are taken relative to the assembly directory; for example
                        // "Images\probe.png" becomes "<assembly dir>\Images\probe.png", while an
                        // absolute value comes back unchanged from Path.Combine. On failure the
                        // warning is logged and ImageSource keeps its default, unlike the
                        // missing-property case, which sets an empty string.
                        usbVm.ImageSource = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? throw new NullReferenceException(), imageSource.GetString() ?? string.Empty);
                    }
                    catch (Exception e)
                    {
                        MessageLogger<UsbConfigViewModel>.LogWarning($"Error : {e.Message}. Device image path does not exist");
                    }
                }
                else
                {
                    usbVm.ImageSource = string.Empty;
                }

                UsbChannels.Add(usbVm);
            }
        }

        public ICommand ApplyCommand => _applyCommand;

        public ICommand CancelCommand => _cancelCommand;

        #region Commands

        private void SetDataContext()
        {
            var region = _regionManager.Regions["DeviceDetailRegion"];
            // If the resolved view is not a probe config view, nothing is bound or activated.
            if (GetView(region, "PeterHirtDeviceConfigView") is not IUsbProbeConfigView vm)
            {
                return;
            }

            vm.DataContext = this;
            region.Activate(vm);
        }

        /// <summary>
        /// Removes the config view, then reactivates the device view only when the close was not
        /// triggered from outside.
        /// </summary>
        private void UpdateDataContext()
        {
            var region = _regionManager.Regions["DeviceDetailRegion"];
            var vm = GetView(region, "PeterHirtDeviceConfigView");
            if (vm is null)
            {
                return;
            }

            // GetView registers a new instance when none exists, so the removal happens even if
            // the config view was never shown.
            region.Remove(vm);

            if (IsOutSideEvent)
            {
                return;
            }

            var view = GetView(region, "PeterHirtDeviceView");

            region.Activate(view);
        }

        /// <summary>
        /// Looks the view up by name; otherwise it resolves one from the service locator and adds
        /// it under the same name so later lookups find it. Unknown names return null.
        /// </summary>
        private static object? GetView(IRegion region, string viewName)
        {
            var view = region.GetView(viewName);
            if (view is not null)
            {
                return view;
            }

            switch (viewName)
            {
                case "PeterHirtDeviceConfigView":
                    view = ServiceLocator.Current.GetInstance<IUsbProbeConfigView>();
                    region.Add(view, "PeterHirtDeviceConfigView");
                    break;

                case "PeterHirtDeviceView":
                    view = ServiceLocator.Current.GetInstance<IUsbProbeDeviceView>();
                    region.Add(view, "PeterHirtDeviceView");
                    break;

                default:
                    break;
            }

            return view;
        }

        private void OnApplyExecute(object? o)
        {
            // Disconnecting first means no catalog entry holds its connection while the new probes
            // take over the same CommunicationPort.
            DisconnectAllProbes();

            // The COM test is a case-insensitive substring match: "COM3" becomes "com3" and
            // passes; names without "com" are neither added here nor disposed below.
            foreach (var usb in UsbChannels.Where(usb => usb.IsSelected && usb.ComportName.ToLower().Contains("com")))
            {
                // The new probe shares PortConfig and CommunicationPort with the catalog entry,
                // and selected entries are not disposed.
                var newProbe = new UsbProbeChannel(_portFactory, _deviceStringParseFactory)
                {
                    IsActive = true,
                    PortConfig = usb.UsbProbeChannel.PortConfig,
                    CommunicationPort = usb.UsbProbeChannel.CommunicationPort,
                    SerialNumber = usb.SerialNumber,
                    VirtualChannelNumber = _virtualMuxExecutor.GetAvailableVirtualChannelNumber(new DummyChannel(), (int)Core.Enums.PortType.COM),
                    DeviceName = usb.UsbProbeChannel.DeviceName,
                    TelegramString = usb.UsbProbeChannel.TelegramString,
                    ParentDevice = _device,
                };

                _device.AddNewChannel(newProbe);
            }

            // Only unselected COM entries are disposed, because selected ones lend their port
            // objects to the probes just added.
            foreach (var p in UsbChannels.Where(p => !p.IsSelected && p.ComportName.ToLower().Contains("com")))
            {
                p.UsbProbeChannel.Dispose();
            }

            UpdateDataContext();
            OnCloseActionEvent();
        }

        /// <summary>
        /// A failure on one probe is logged and skipped, so the remaining probes are still
        /// disconnected.
        /// </summary>
        private void DisconnectAllProbes()
        {
            foreach (var p in UsbChannels.Where(p => p.IsConnected))
            {
                try
                {
                    p.UsbProbeChannel.Disconnect();
                }
                catch (Exception e)
                {
                    MessageLogger<UsbConfigViewModel>.LogError(e, nameof(DisconnectAllProbes), p?.UsbProbeChannel?.DeviceName, "Main exception handling");
                }
            }
        }

        private bool CanApplyExecute(object o)
        {
            return UsbChannels.Any(usb => usb.IsSelected);
        }

        private void OnCancelExecute(object? o)
        {
            DisconnectAllProbes();

            // Unlike Apply, Cancel disposes every COM entry, selected or not.
            foreach (var p in UsbChannels.Where(p => p.ComportName.ToLower().Contains("com")))
            {
                p.UsbProbeChannel.Dispose();
            }

            UpdateDataContext();

            // Reset after UpdateDataContext has read it, so a later user-initiated close
            // reactivates the device view; Apply does not reset it.
            IsOutSideEvent = false;

            OnCloseActionEvent();
        }

        #endregion

        protected override void DeviceSelectionMessageChanged(IDevice device)
        {
            // Messages about this same device, compared by Guid, are ignored; any other device
            // closes this editor.
            if (_device.Guid == device.Guid)
            {
                return;
            }

            IsOutSideEvent = true;
            OnCancelExecute(null);
        }

        protected override void VirtualMuxPortStateChanged(bool state)
        {
            // Only a port state of true closes the editor.
            if (!state)
            {
                return;
            }

            IsOutSideEvent = true;
            OnCancelExecute(null);
        }
    }
}
