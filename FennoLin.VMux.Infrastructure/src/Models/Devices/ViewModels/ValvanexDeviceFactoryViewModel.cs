using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Exceptions;
using FennoLin.VMux.Infrastructure.Helperclasses;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Protocols.Globals;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;

namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    /// <summary>
    /// ViewModel class to fill Valvanex device factory list
    /// </summary>
    public partial class ValvanexDeviceFactoryViewModel : IValvanexDeviceFactory
    {
        #region Declarations
        private readonly IDeviceManager _deviceManager;
        private readonly IPortFactory _portFactory;
        private readonly IAppSettings _appSettings;
        private readonly IViewService _viewService;
        private bool _canExecuteCreateDevice;
        private ObservableCollection<ValvanexDevice?> _valvanexDevicesCollectionView = default!;
        private ListCollectionView _valvanexDeviceListCollection;

        #endregion

        #region Binding -- Properties

        /// <summary>
        /// All available Valvanex devices
        /// </summary>
        public ObservableCollection<ValvanexDevice?> ValvanexDevicesCollectionView
        {
            get => this._valvanexDevicesCollectionView;

            set => this._valvanexDevicesCollectionView = value;
        }

        /// <summary>
        /// all available Valvanex device list collection
        /// </summary>
        public ListCollectionView ValvanexDeviceCollectionView
        {
            get => this._valvanexDeviceListCollection;
            set
            {
                this._valvanexDeviceListCollection = value;
                this.OnPropertyChanged(nameof(this.ValvanexDeviceCollectionView));
            }
        }

        /// <summary>
        /// is the create device button enabled?
        /// </summary>
        public bool CanExecuteCreateDevice
        {
            get => this._canExecuteCreateDevice;

            set
            {
                this._canExecuteCreateDevice = value;
                this.OnPropertyChanged(nameof(this.CanExecuteCreateDevice));
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// Button -- create device command
        /// </summary>
        public ICommand CreateDeviceCommand => new CommandHandler(() => this.CreateDevice(), true);
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of type Valvanex Device factory view model
        /// </summary>
        /// <param name="appSettings">app setting e.getPath. used port names</param>
        /// <param name="deviceManager">the parent device factory</param>
        /// <param name="portFactory">port factory to access port properties</param>
        /// <param name="viewService">view service to navigate views</param>
        public ValvanexDeviceFactoryViewModel(IAppSettings appSettings, IDeviceManager deviceManager, IPortFactory portFactory, IViewService viewService) : base(null)
        {
            this._appSettings = appSettings;
            this._deviceManager = deviceManager;
            this._portFactory = portFactory;
            this._viewService = viewService;
            this.InitDevicesList();
        }
        #endregion

        #region Methods

        #region Main

        /// <summary>
        /// Initializing devices list
        /// </summary>
        private void InitDevicesList()
        {
            this.ValvanexDevicesCollectionView = new ObservableCollection<ValvanexDevice?>();
        }

        /// <summary>
        /// Method - create new FTDI ValvanexFactory device
        /// </summary>
        /// <exception cref="PortIsAlreadyInUseException"/>
        /// <exception cref="Exception"/>
        public void CreateDevice()
        {
            // variables to declare master port port config
            var portName = this._appSettings?.PortnamesToUse is not null ? string.Join(", ", this._appSettings.PortnamesToUse) : GlobalStrings.HyphenSpaced;
            var portConfig = new VirtualPortConfig
            {
                PortName = portName,
                DataBits = GlobalValues.DataBits,
                DataBaud = GlobalValues.DataBaud,
                NewLineCharString = GlobalStrings.Cr,
                NewLineCharStringOut = GlobalStrings.CrLf,
                ReadTimeOut = GlobalValues.ReadTimeOut,
                WriteTimeOut = GlobalValues.WriteTimeOut
            };
            var device = new ValvanexDevice(this.GetNewDeviceName(), GlobalStrings.ProductNameValvanex, GlobalStrings.ManufacturerNameValvanex, portConfig);
            // The device is not added to this view model's list here. It shows up through
            // AddDeviceCollectionView when the manager calls back.
            this._deviceManager.AddDeviceToList(device, this, false, portName);
        }
        #endregion

        #region IViewAware
        /// <summary>
        /// Reload the detail view
        /// </summary>
        /// <param name="device">the device</param>
        public void ReloadDetailView(IDevice device)
        {
            // The view is removed only when there is no device; a non-null device leaves the view
            // unchanged.
            if (device is null)
            {
                this._viewService.RemoveDetailOrConfigView<Views.IValvanexDeviceFactoryView>($"{ValvanexGlobals.ValvanexConfigView}", EuroMuxGlobals.ValvanexDeviceFactoryView, "DeviceDetailRegion");
            }
        }
        #endregion

        #region Helper - Methods

        /// <summary>
        /// Method getting new device name iteratively
        /// </summary>
        private string GetNewDeviceName()
        {
            // Returns the first free number starting at 1, so gaps are reused: with names 1 and 3
            // taken, 2 is returned.
            var i = 1;
            string? newDeviceName;
            while (true)
            {
                newDeviceName = $"{ValvanexGlobals.ValvanexDefaultName} {i}";
                // This reads DeviceName from each entry, so a null entry in the list would throw.
                if (this.ValvanexDevicesCollectionView.Where(x => x.DeviceName == newDeviceName).Any() == false)
                {
                    break;
                }
                i++;
            }
            return newDeviceName;
        }

        /// <summary>
        /// called if a device will be added
        /// </summary>
        /// <param name="device">the device</param>
        public void AddDeviceCollectionView(object device) => this.ValvanexDevicesCollectionView.Add((ValvanexDevice)device);

        /// <summary>
        /// called if a device will be removed
        /// </summary>
        /// <param name="device">the device</param>
        public void RemoveDeviceCollectionView(object device) => _ = this.ValvanexDevicesCollectionView.Remove((ValvanexDevice)device);
        #endregion

        #endregion

        #region Dispose

        /// <summary>
        /// There is nothing to release; this only keeps the finalizer from running.
        /// </summary>
        public void Dispose() => GC.SuppressFinalize(this);

        #endregion
    }
}
