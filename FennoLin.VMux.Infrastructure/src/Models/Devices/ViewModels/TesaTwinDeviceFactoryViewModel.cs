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

using static TesaBPXLibraryWrapper.TesaNativeFunctionsStatic;

namespace FennoLin.VMux.Infrastructure.Models.Devices.ViewModels
{
    /// <summary>
    /// ViewModel class to fill TesaTwin device factory list
    /// </summary>
    public partial class TesaTwinDeviceFactoryViewModel : ITesaTwinDeviceFactory
    {
        #region Declarations
        private readonly IDeviceManager _deviceManager;
        private readonly IPortFactory _portFactory;
        private readonly IAppSettings _appSettings;
        private bool _canExecuteCreateDevice;
        private ObservableCollection<TesaTwinDevice?> _tesaTwinDevicesCollectionView = default!;
        private ListCollectionView _tesaTwinDeviceListCollection;

        #endregion

        #region Binding -- Properties

        /// <summary>
        /// All available TesaTwin devices
        /// </summary>
        public ObservableCollection<TesaTwinDevice?> TesaTwinDevicesCollectionView
        {
            get => this._tesaTwinDevicesCollectionView;

            set => this._tesaTwinDevicesCollectionView = value;
        }

        /// <summary>
        /// all available TesaTwin device list collection
        /// </summary>
        public ListCollectionView TesaTwinDeviceCollectionView
        {
            get => this._tesaTwinDeviceListCollection;
            set
            {
                this._tesaTwinDeviceListCollection = value;
                this.OnPropertyChanged(nameof(this.TesaTwinDeviceCollectionView));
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
        /// Constructor of type TesaTwin Device factory view model
        /// </summary>
        /// <param name="deviceManager">the parent device factory</param>
        /// <param name="portFactory">port factory to access port properties</param>
        /// <param name="appSettings">app setting e.getPath. used port names</param>
        public TesaTwinDeviceFactoryViewModel(IDeviceManager deviceManager, IPortFactory portFactory, IAppSettings appSettings)
        {
            this._deviceManager = deviceManager;
            this._portFactory = portFactory;
            this._appSettings = appSettings;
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
            this.TesaTwinDevicesCollectionView = new ObservableCollection<TesaTwinDevice?>();
        }

        /// <summary>
        /// Method - create new FTDI TesaTwinFactory device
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

            // search available TESA Port
            if (BPX_FindPorxyPort(0) != 0)
            {
                var deviceTesa = new TesaTwinDevice(this.GetNewDeviceName(), GlobalStrings.ProductNameTesaTwin, GlobalStrings.ManufacturerNameTesaTwin, portConfig);
                // The device is not added to this view model's list here. It shows up through
                // AddDeviceCollectionView when the manager calls back.
                this._deviceManager.AddDeviceToList(deviceTesa, this, false, portName);
            }
            else
            {
                throw new Exception("No Tesa Twin port available");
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
                newDeviceName = $"TesaTwin {i}";
                if (this.TesaTwinDevicesCollectionView.Where(x => x.DeviceName == newDeviceName).Any() == false)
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
        public void AddDeviceCollectionView(object device) => this.TesaTwinDevicesCollectionView.Add((TesaTwinDevice)device);

        /// <summary>
        /// called if a device will be removed
        /// </summary>
        /// <param name="device">the device</param>
        public void RemoveDeviceCollectionView(object device) => _ = this.TesaTwinDevicesCollectionView.Remove((TesaTwinDevice)device);
        #endregion

        #endregion

        #region Dispose

        /// <summary>
        /// There is nothing to release; this only keeps the finalizer from running.
        /// </summary>
        public override void Dispose() => GC.SuppressFinalize(this);

        #endregion
    }
}
