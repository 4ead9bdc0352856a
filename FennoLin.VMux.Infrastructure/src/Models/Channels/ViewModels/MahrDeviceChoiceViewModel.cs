/*
 * Lets the user choose instruments from a JSON catalog and add them as Mahr channels to one
 * device, with at most eight channels on the device. The full constructor stores its services,
 * starts loading the catalog and shows the channel-choice view in "DeviceDetailRegion", bound to
 * this view model. Each catalog entry becomes a MahrChannelViewModel, and every selection change
 * re-checks the limit and updates ErrorMessage. Apply adds the selected channels to the device.
 * Cancel, choosing another device, or the mux port state turning true all run the cancel path,
 * which disposes the entries, leaves the view and raises OnCloseActionEvent.
 */
using FennoLin.Common.HelperClasses;
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Devices;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FennoLin.VMux.Core.Helper;
using ICommand = System.Windows.Input.ICommand;

namespace FennoLin.VMux.Infrastructure.Models.Channels.ViewModels
{
    public class MahrDeviceChoiceViewModel : CommonConfigViewModel
    {
        #region Private Members

        /// <summary>
        /// Limit on the device's existing channels plus the ones selected here.
        /// </summary>
        private const int MaxChannelCount = 8;

        private readonly IDevice device;
        private readonly IRegionManager regionManager;
        readonly IVirtualMuxExecutor executor;
        readonly IDialogService dialogService;
        readonly IUnityContainer container;
        private string errorMessage;
        #endregion

        /// <summary>
        /// The same text is shown when the device is already full at load time and when a selection
        /// goes over the limit.
        /// </summary>
        public string MaxChannelsErrorMessage => $"{Resources.MaxNumberOfInstrumentsReached} = {MaxChannelCount}";

        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                OnPropertyChanged(nameof(ErrorMessage));
            }
        }

        /// <summary>
        /// The other constructor chains to this one, so MahrChannels exists before LoadDevices adds
        /// to it.
        /// </summary>
        public MahrDeviceChoiceViewModel(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            MahrChannels = new();
            CancelCommand = new ActionCommand(OnCancelExecute, CanCanceledExecute);
            ApplyCommand = new ActionCommand(OnApplyExecute, CanApplyExecute);
        }

        #region Constructor

        private async Task LoadDevices()
        {
            // The catalog path is relative to the executing assembly's folder; if that folder is
            // null, the path stays relative.
            var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "Data\\Mahr\\Mahr_Device_Collection.json");

            // With no file, MahrChannels stays empty and ErrorMessage is never set.
            if (!File.Exists(path))
                return;

            // Read or parse failures, and a missing "Channels" property (GetProperty throws
            // KeyNotFoundException), are logged and not rethrown. Entries added before a failure
            // stay in the list.
            try
            {
                string text;
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    text = await new StreamReader(stream).ReadToEndAsync();
                }

                var json = JsonDocument.Parse(text).RootElement;
                var instrumentsList = json.GetProperty("Channels");

                // A "Channels" value that is not an array is ignored.
                if (instrumentsList.ValueKind == JsonValueKind.Array)
                {
                    SetMahrDevices(instrumentsList.EnumerateArray());
                }
            }
            catch (Exception e)
            {
                MessageLogger<MahrDeviceChoiceViewModel>.LogError(e, "Load Devices Error Handling");
            }
        }

        private void SetMahrDevices(JsonElement.ArrayEnumerator instrumentsList)
        {
            // antPort is null when the port is not an AntUsbPort, and then AntDevice is null too.
            var antPort = device.CommunicationPort as AntUsbPort;

            while (instrumentsList.MoveNext())
            {
                var instrumentEntry = instrumentsList.Current;

                var mahrChannel = new MahrChannel
                {
                    IsActive = true,
                    ChannelFreq = GlobalValues.DefaultChannelFreq,
                    DelayInMilliseconds = 500,
                    EcoMode = GlobalValues.DefaultEcoMode,
                    AntUsbPort = antPort,
                    AntDevice = antPort?.AntDevice,
                    MeasureUnit = GlobalValues.DefaultMeasureUnit,
                    ParentDevice = device,
                };

                if (instrumentEntry.TryGetProperty("ChannelType", out var chType))
                {
                    // The number is read as Int16 and then cut to a byte, so 258 becomes 2. A
                    // value outside Int16 throws and ends up in LoadDevices' catch.
                    mahrChannel.ChannelType = (MahrDeviceType)(byte)chType.GetInt16();
                }

                if (instrumentEntry.TryGetProperty("DeviceName", out var devName))
                {
                    mahrChannel.DeviceName = devName.GetString();
                }

                // The view model gets the same delay, frequency and eco defaults as the model.
                var channelViewModel = new MahrChannelViewModel(mahrChannel)
                {
                    DelayInMilliseconds = 500,
                    ChannelFreq = GlobalValues.DefaultChannelFreq,
                    EcoMode = GlobalValues.DefaultEcoMode,
                };
                MahrChannels.Add(channelViewModel);

                // This handler is removed again in cancel, Dispose and, for live entries, Apply.
                channelViewModel.SelectionChangedEvent += ValidateChannelLimit;
            }

            // Uses >= because nothing is selected yet: a device that already has 8 channels shows
            // the message at once.
            ErrorMessage = (device.Channels.Count >= MaxChannelCount) ? MaxChannelsErrorMessage : string.Empty;
        }

        private void ValidateChannelLimit()
        {
            var selectedChannelCount = MahrChannels.Count(c => c.IsSelected);

            // Strictly over the limit: 6 existing plus 2 selected gives 8, no message; 3 selected
            // gives 9 and shows it.
            ErrorMessage = device.Channels.Count + selectedChannelCount > MaxChannelCount ? MaxChannelsErrorMessage : string.Empty;

        }


        public MahrDeviceChoiceViewModel(IDevice device, IRegionManager regionManager,
            IVirtualMuxExecutor executor, IDialogService dialogService, IUnityContainer container, IEventAggregator eventAggregator)
            : this(eventAggregator) // Constructor Chaining
        {
            this.device = device;
            this.regionManager = regionManager;
            this.executor = executor;
            this.dialogService = dialogService;
            this.container = container;

            // Called after the fields are set, since SetMahrDevices reads device.
            AsyncRunHelper.Run(LoadDevices());

            GoToChannelChoiceView();
        }

        #endregion

        #region ICommands

        public ICommand ApplyCommand { get; }

        public ICommand CancelCommand { get; }

        #endregion

        #region Properties

        public ObservableCollection<MahrChannelViewModel> MahrChannels { get; private set; }

        #endregion

        #region Private Methods

        private void GoToChannelChoiceView()
        {
            var region = this.regionManager.Regions["DeviceDetailRegion"];
            // GetView creates and registers the view if it is missing. If the result is not an
            // IMahrDeviceConfigView, nothing is activated.
            var view = GetView(region, "MahrChannelView") as IMahrDeviceConfigView;

            if (view == null) return;
            view.DataContext = this;
            region.Activate(view);
        }

        private void OnCancelExecute(object o)
        {
            // Every entry is unhooked and disposed, not only the selected ones.
            foreach (var c in MahrChannels)
            {
                c.SelectionChangedEvent -= ValidateChannelLimit;
                c.Dispose();
            }
            navigateBack();
            // Reset only after navigateBack has read it, because that read decides whether
            // MahrView is reactivated.
            IsOutSideEvent = false;
            OnCloseActionEvent();
        }


        /// <summary>
        /// Removes the channel-choice view. After an outside event it stops there; otherwise it
        /// activates MahrView, creating it if needed.
        /// </summary>
        private void navigateBack()
        {
            var region = regionManager.Regions["DeviceDetailRegion"];
            object view = this.GetView(region, "MahrChannelView");
            if (view == null) { return; }
            region.Remove(view);
            if (IsOutSideEvent) { return; }
            object mdv = this.GetView(region, "MahrView");
            region.Activate(mdv);
        }

        /// <summary>
        /// Looks the view up by name. If it is missing, resolves it from the container and
        /// registers it under the same name, so later lookups find it. Unknown names return null.
        /// </summary>
        private object GetView(IRegion region, string viewName)
        {
            var view = region.GetView(viewName);

            if (view != null) return view;

            switch (viewName)
            {
                case "MahrView":
                    view = container.Resolve<IMahrDeviceView>();
                    region.Add(view, "MahrView");
                    break;
                case "MahrChannelView":
                    view = container.Resolve<IMahrDeviceConfigView>();
                    region.Add(view, "MahrChannelView");
                    break;
            }
            return view;
        }

        private bool CanCanceledExecute(object o)
        {
            return true;
        }

        void OnApplyExecute(object o)
        {
            // Only live entries are disconnected and unhooked.
            foreach (var c in MahrChannels.Where(c => c.IsAlive))
            {
                c.SelectionChangedEvent -= ValidateChannelLimit;
                c.MahrChannel.Disconnect();
            }
            foreach (var c in MahrChannels.Where(c => c.IsSelected))
            {
                // The number is read from device.Channels.Count before each AddNewChannel. If
                // adding appends, 3 existing channels give numbers 3, 4, and so on.
                c.MahrChannel.ChannelNumber = device.Channels.Count;
                c.MahrChannel.VirtualChannelNumber = executor.GetAvailableVirtualChannelNumber(c.MahrChannel, 1);
                c.MahrChannel.ParentDevice = device;
                device.AddNewChannel(c.MahrChannel);
            }


            navigateBack();
            OnCloseActionEvent();
        }

        private bool CanApplyExecute(object b)
        {
            // Apply stays disabled until at least one entry is selected.
            if (!MahrChannels.Any(c => c.IsSelected)) return false;
            // If device or Channels is null, the lifted sum is null and the comparison is false,
            // so Apply is disabled. With 5 existing channels, 3 selected allows Apply and 4 do
            // not.
            return device?.Channels?.Count + MahrChannels.Count(c => c.IsSelected) <= MaxChannelCount; 
        }

        #endregion

        #region Override CommonConfigViewModel

        /// <summary>
        /// Another device was selected. The outside flag makes cancel remove the channel view
        /// without reactivating MahrView.
        /// </summary>
        protected override void DeviceSelectionMessageChanged(IDevice device)
        {
            //der aktuell ausgewählte Device bleibt aktiv
            if (this.device.Guid == device.Guid)
                return;

            IsOutSideEvent = true;
            OnCancelExecute(null);
        }

        protected override void VirtualMuxPortStateChanged(bool state)
        {
            // Only a true state closes the dialog; false leaves it open.
            if (!state)
                return;

            IsOutSideEvent = true;
            OnCancelExecute(null);
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Runs the base cleanup, then unhooks and disposes every channel view model.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            foreach (var c in MahrChannels)
            {
                c.SelectionChangedEvent -= ValidateChannelLimit;
                c.Dispose();
            }
        }

        #endregion
    }
}
