/*
 * Sets up the Prism application on a Unity container: the constructor refuses to go on when
 * another instance is already running, ConfigureContainer maps the interfaces to concrete
 * services, factories, views and view models, and the shell window is then resolved from that
 * container and shown as the main window. Prism's UnityBootstrapper calls ConfigureContainer
 * before CreateShell and CreateShell before InitializeShell, so every registration exists before
 * the shell is built. Types registered with ContainerControlledLifetimeManager give one shared
 * instance per container, and all other registrations create a new instance on each resolve.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Media.Imaging;
using FennoLin.Common.Logger;
using FennoLin.Common.Exceptions;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Helper;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Desktop.Helper;
using FennoLin.VMux.Desktop.Properties;
using FennoLin.VMux.Desktop.ViewModels;
using FennoLin.VMux.Desktop.Views;
using FennoLin.VMux.Infrastructure.Common;
using FennoLin.VMux.Infrastructure.Common.Ports;
using FennoLin.VMux.Infrastructure.Common.Ports.Output;
using FennoLin.VMux.Infrastructure.Interfaces;
using FennoLin.VMux.Infrastructure.Interfaces.ViewModelInterfaces;
using FennoLin.VMux.Infrastructure.Logic;
using FennoLin.VMux.Infrastructure.Logic.Parser;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Infrastructure.Models.Channels.Views;
using FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;
using FennoLin.VMux.Infrastructure.Models.Devices.Views;
using FennoLin.VMux.Infrastructure.Services.FolderDialogService.OpenFolderDialog;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
using FennoLin.VMux.Infrastructure.Services.ViewService;
using FennoLin.VMux.Infrastructure.Validation;
using FennoLin.VMux.Protocols;
using FennoLin.VMux.Protocols.Globals;
using FennoLin.VMux.Protocols.OutputProtocols;
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Unity;
using ZalroLio.CM;

namespace FennoLin.VMux.Desktop
{
    /// <summary>
    /// this class represents the boot strapper of the VMux prism application.
    /// </summary>
    public class VMuxBootstrapper : UnityBootstrapper
    {
        #region constructor

        public VMuxBootstrapper()
        {
            //init Infrastructure
            System.Windows.Media.Imaging.BitmapImage bmpImage =
                new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Resources/Logo_einzel.png"));
            //check if this is a singleton application
            if (IsRunning())
            {
                // Throwing from the constructor means no bootstrapper object exists and Run is
                // never reached, so the code creating the bootstrapper must handle
                // ApplicationDoubleRunException.
                throw new ApplicationDoubleRunException(
                    BootstrapperGlobals.DoubleRunApplicationError);
            }

            // Reached only when the single-instance check passed.
            MessageLogger<VMuxBootstrapper>.Log("Constructor",
                "Bootstrapper initialized");
        }

        private static bool IsRunning()
        {
            // The result of AppInfo.AlreadyRunning alone decides whether the constructor throws.
            return AppInfo.AlreadyRunning();
        }

        #endregion

        #region UnityBootstrapper

        /// <summary>
        /// In order for the application to function properly, it must return a valid shell
        /// </summary>
        protected override DependencyObject CreateShell()
        {
            MessageLogger<VMuxBootstrapper>.Log(nameof(this.CreateShell),
                "Start creating shell ... ");

            // Resolving through the container rather than with new lets Unity build the window's
            // constructor dependencies from the registrations made in ConfigureContainer; a
            // concrete type like ShellMainWindow needs no registration of its own to be resolved.
            return Container.Resolve<ShellMainWindow>();
        }

        /// <summary>
        /// with this function the shell is referenced and set the main window property.
        /// At least the shell will shown.
        /// </summary>
        protected override void InitializeShell()
        {
            // Keeps Prism's default behaviour before the shell is made the main window.
            base.InitializeShell();
            // The cast throws InvalidCastException if CreateShell ever returns something that is
            // not a Window.
            System.Windows.Application.Current.MainWindow = (Window)base.Shell;
            // Show is non-modal, so control returns to the bootstrapper right away.
            System.Windows.Application.Current.MainWindow.Show();
            
            // Logged after the window has been shown.
            MessageLogger<VMuxBootstrapper>.Log(nameof(this.InitializeShell), "MainWindow started");
        }

        /// <summary>
        /// used to register services and instances to the container
        /// </summary>
        protected override void ConfigureContainer()
        {
            // Marks the start of registration so a failure during it can be told apart in the log.
            MessageLogger<VMuxBootstrapper>.Log(nameof(this.ConfigureContainer),
                "Start configuring Container ... ");

            // The base call registers Prism's own default services before the application types
            // below are added.
            base.ConfigureContainer();

            #region Infrastructure

            //Services
            Container.RegisterType<IViewService, ViewService>();
            // The lifetime manager makes every consumer of ManageCommunication share one instance
            // for the life of the container.
            Container.RegisterType<ManageCommunication>(
                new ContainerControlledLifetimeManager());
            // Settings, validation and the drop handler are likewise single shared instances.
            Container.RegisterType<IAppSettings, AppSettings>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IValidationHelper, ValidationHelper>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IDropTarget, DeviceDropHandler>(new ContainerControlledLifetimeManager());

            //main view model register 
            Container.RegisterType<ShellViewModel>(new ContainerControlledLifetimeManager());
            // The COM port collection is shared, so every resolve sees the same set of ports.
            Container.RegisterType<IComportRepository, ComportCollection>(
                new ContainerControlledLifetimeManager());
            // Transient: each resolve of IPortConfig gets a fresh VirtualPortConfig, unlike the
            // fixed one built inside CreateOutputPorts.
            Container.RegisterType<IPortConfig, VirtualPortConfig>();

            //output port register
            Container.RegisterType<ICommunicationOutputFactory, CommunicationOutputFactory>(
                new ContainerControlledLifetimeManager(), new InjectionConstructor(CreateOutputPorts()));

            //device model/view register
            Container.RegisterType<DeviceRepositoryHelper>();
            // The executor is a singleton, while DeviceRepositoryHelper above is transient and new
            // on each resolve.
            Container.RegisterType<IVirtualMuxExecutor, VirtualMuxExecutor>(new ContainerControlledLifetimeManager());

            Container.RegisterType<IChannelCreator, ChannelCreator>(new ContainerControlledLifetimeManager());
            // Order among registrations does not matter to Unity because nothing is resolved until
            // CreateShell, which runs after ConfigureContainer returns.
            RegisterDialogService();

            // Port, protocol and parse factories are shared, while the device, new-line item and
            // directory helpers are created anew per resolve.
            Container.RegisterType<IPortFactory, PortFactory>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IDeviceRepository, DeviceRepository>();
            Container.RegisterType<INewLineItemRepository, NewLineItemRepository>();
            Container.RegisterType<IOutputProtocolStrategyFactory, OutputProtocolStrategyFactory>(new ContainerControlledLifetimeManager());
            Container.RegisterType<IDirectoryHelper, DirectoryHelper>();
            Container.RegisterType<IDeviceStringParseFactory, DeviceStringParseFactory>(new ContainerControlledLifetimeManager());
            #endregion

            // Device factories, views and view models are registered last, after the
            // infrastructure they may depend on.
            RegisterModels();
            RegisterViews();
            RegisterViewModels();

            // Reached only if every registration above completed without throwing.
            MessageLogger<VMuxBootstrapper>.Log(nameof(this.ConfigureContainer), "Container configured");
        }

        /// <summary>
        /// register all services related to the dialog.
        /// those services are used to show a message box, save and open a file or choose a folder
        /// </summary>
        private void RegisterDialogService()
        {
            //register messagebox service
            Container.RegisterType<IDialogService, DialogService>();

            //register folderbrowserdialogservice
            Container.RegisterType<IFolderDialogBrowserService, FolderDialogBrowserService>();
            // Transient, so each folder dialog gets its own settings object.
            Container.RegisterType<IFolderDialogBrowserSettings, FolderDialogBrowserSettings>();
        }

        /// <summary>
        /// setup all necessary view models.
        /// the view model has to fit with the model
        /// </summary>
        private void RegisterViewModels()
        {
            // All view models are transient, so each view that resolves one gets a separate
            // instance with its own state.
            Container.RegisterType<IDeviceAddViewModel, DeviceAddViewModel>();
            Container.RegisterType<IDeviceDetailViewModel, DeviceDetailViewModel>();
            Container.RegisterType<IDeviceCollectionViewModel, DeviceCollectionViewModel>();
            Container.RegisterType<IVMuxViewModel, VMuxViewModel>();
        }

        /// <summary>
        /// setup all necessary views
        /// the view has to fit with the device.
        /// </summary>
        private void RegisterViews()
        {
            //register device views
            Container.RegisterType<IMahrDeviceView, MahrDeviceView>();
            // Each device view interface maps to exactly one concrete view, and every one of them
            // is transient.
            Container.RegisterType<IValvanexDeviceView, ValvanexDeviceView>();
            Container.RegisterType<IFischerDeviceView, FischerDeviceView>();
            Container.RegisterType<ITesaTwinDeviceView, Views.TesaTwinView>();
            Container.RegisterType<ITesaTwinConfigView, TesaTwinConfigView>();
            Container.RegisterType<IBleWinView, BleWinView>();
            Container.RegisterType<IBleWinConfigView, BleWinConfigView>();
            Container.RegisterType<IUsbProbeDeviceView, UsbProbeDeviceView>();
            Container.RegisterType<IUsbProbeConfigView, UsbProbeConfigView>();
            Container.RegisterType<IMahrDeviceConfigView, MahrDeviceConfigView>();
            // The view helper is the only singleton here, shared by all the device views.
            Container.RegisterType<IDeviceViewHelper, DeviceViewHelper>(
                new ContainerControlledLifetimeManager());

            //register config views
            Container.RegisterType<IValvanexConfigView, ValvanexDeviceConfigView>();
        }

        /// <summary>
        /// setup all device factories
        /// </summary>
        private void RegisterModels()
        {
            // Every device factory is transient, so each resolve builds a new factory.
            Container.RegisterType<IDeviceFactory, MainDeviceFactory>();
            Container.RegisterType<IBlueWinDeviceFactory, BlueWinDeviceFactory>();
            Container.RegisterType<IValvanexDeviceFactory, ValvanexDeviceFactory>();
            Container.RegisterType<IFischerDeviceFactory, FischerDeviceFactory>();
            Container.RegisterType<IMahrDeviceFactory, MahrDeviceFactory>();
            Container.RegisterType<ITesaTwinDeviceFactory, TesaTwinDeviceFactory>();
            Container.RegisterType<IUsbDeviceFactory, UsbDeviceFactory>();
        }

        /// <summary>
        /// Called once inside ConfigureContainer, so the dictionary and its three port objects are
        /// built at registration time and handed to the CommunicationOutputFactory singleton as its
        /// constructor argument; the COM port configuration therefore carries the Settings.Default
        /// values as they were when the container was configured.
        /// </summary>
        private static Dictionary<OutputPortType, ICommunication> CreateOutputPorts()
        {
            // Holds one entry each for Unknown, Keyboard and ComPort; the COM port uses a carriage
            // return alone for NewLineCharString and carriage return plus line feed for
            // NewLineCharStringOut, with no parity.
            return new Dictionary<OutputPortType, ICommunication>
            {
                {
                    OutputPortType.Unknown, new UnknownOutputPort()
                },
                {
                    OutputPortType.Keyboard, new VirtualOutputKeyBoardPort()
                },
                {
                    OutputPortType.ComPort, new VirtualOutputComPort(new VirtualPortConfig
                    {
                        DataBaud = Settings.Default.DataBaud,
                        DataBits = Settings.Default.DataBits,
                        PortName = Settings.Default.DefaultComPortDeviceName,
                        ReadTimeOut = Settings.Default.ReadTimeOut,
                        WriteTimeOut = Settings.Default.WriteTimeOut,
                        NewLineCharString = "\r",
                        NewLineCharStringOut = "\r\n",
                        Parity = Parity.None
                    })
                }
            };
        }

        #endregion
    }
}
