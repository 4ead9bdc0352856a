namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using FennoLin.VMux.Core.Enums;
    using FennoLin.VMux.Core.Helper;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Desktop;
    using FennoLin.VMux.Desktop.Helper;
    using FennoLin.VMux.Desktop.Properties;
    using FennoLin.VMux.Desktop.ViewModels;
    using FennoLin.VMux.Infrastructure.Common;
    using FennoLin.VMux.Infrastructure.Common.Ports;
    using FennoLin.VMux.Infrastructure.Common.Ports.Output;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.VMux.Infrastructure.Logic;
    using FennoLin.VMux.Infrastructure.Models.Channels;
    using FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;
    using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
    using FennoLin.VMux.Protocols.Globals;
    using FennoLin.VMux.Protocols.OutputProtocols;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;
    using WindowsInput.Events;
    using Xunit;

    /// <summary>
    /// Records the calls made through an interface and answers them from Returns, else with default values.
    /// </summary>
    public class Fake<T> : DispatchProxy
    {
        private readonly List<(string Name, object[] Args)> _calls = new List<(string, object[])>();
        private readonly Dictionary<string, object> _returns = new Dictionary<string, object>();

        public T Object => (T)(object)this;

        public static Fake<T> Create(params (string Name, object Value)[] returns)
        {
            var fake = (Fake<T>)(object)DispatchProxy.Create<T, Fake<T>>();
            foreach (var (name, value) in returns)
            {
                fake._returns[name] = value;
            }
            return fake;
        }

        public object[] Last(string name)
        {
            lock (_calls)
            {
                return _calls.LastOrDefault(c => c.Name == name).Args;
            }
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            lock (_calls)
            {
                _calls.Add((method.Name, args));
            }
            if (_returns.TryGetValue(method.Name, out object value))
            {
                return value;
            }
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    /// <summary>
    /// The program's container, settings and shell view models.
    /// </summary>
    public class DesktopTests
    {
        private static Fake<IAppSettings> FakeSettings() =>
            Fake<IAppSettings>.Create(("get_DataBitList", new List<int> { 8 }), ("get_DataBaudList", new List<int> { 9600 }));

        [Fact]
        public void ContainerAsTheBootstrapperConfiguresItResolvesOneExecutorAndOneSettings()
        {
            // VMuxBootstrapper itself stands on WPF types, so its registrations for the executor are repeated here.
            var container = new UnityContainer();
            container.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            container.RegisterType<IAppSettings, AppSettings>(new ContainerControlledLifetimeManager());
            container.RegisterType<IComportRepository, ComportCollection>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICommunicationOutputFactory, CommunicationOutputFactory>(new ContainerControlledLifetimeManager(),
                new InjectionConstructor(new Dictionary<OutputPortType, ICommunication>
                {
                    { OutputPortType.Unknown, new UnknownOutputPort() },
                    { OutputPortType.Keyboard, new VirtualOutputKeyBoardPort() },
                    { OutputPortType.ComPort, new VirtualOutputComPort(new VirtualPortConfig { DataBaud = Settings.Default.DataBaud, DataBits = Settings.Default.DataBits, PortName = Settings.Default.DefaultComPortDeviceName, ReadTimeOut = Settings.Default.ReadTimeOut, WriteTimeOut = Settings.Default.WriteTimeOut }) }
                }));
            container.RegisterType<DeviceRepositoryHelper>();
            container.RegisterType<IVirtualMuxExecutor, VirtualMuxExecutor>(new ContainerControlledLifetimeManager());
            container.RegisterType<IPortFactory, PortFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IOutputProtocolStrategyFactory, OutputProtocolStrategyFactory>(new ContainerControlledLifetimeManager());
            container.RegisterType<IDirectoryHelper, DirectoryHelper>();
            container.RegisterType<IDeviceFactory, MainDeviceFactory>();

            var executor = container.Resolve<IVirtualMuxExecutor>();

            Assert.Same(executor, container.Resolve<IVirtualMuxExecutor>());
            Assert.Same(container.Resolve<IAppSettings>(), container.Resolve<IAppSettings>());
            Assert.Equal(container.Resolve<IAppSettings>().OutputProtocolType, executor.OutputProtocolType);
        }

        [Fact]
        public void AppSettingsSavedAreLoadedBackWithTheKeyTheVirtualKeyOutputStandsFor()
        {
            try
            {
                var saved = new AppSettings { IsVirtualKeyOutput = true, OutputProtocolType = OutputProtocolType.Mux50, LanguageType = "Fr", DataBaud = 19200, FloatingPoint = "." };
                saved.SaveSettings();

                var loaded = new AppSettings();

                Assert.Equal((true, KeyCode.Tab, OutputProtocolType.Mux50, "Fr", 19200, "."),
                    (loaded.IsVirtualKeyOutput, loaded.VirtualKeyCode, loaded.OutputProtocolType, loaded.LanguageType, loaded.DataBaud, loaded.FloatingPoint));
                Assert.Equal(new[] { 8 }, loaded.DataBitList.Skip(1));
            }
            finally
            {
                new Settings().Reset();
            }
        }

        [Theory]
        [InlineData(OutputProtocolType.Mux50, true)]
        [InlineData(OutputProtocolType.Dmx16, false)]
        public void ChoosingTheOutputProtocolAndPortHandsThemToTheExecutorAndHintsAtChannelsNotForwarded(OutputProtocolType protocol, bool hint)
        {
            var channel = Fake<IChannel>.Create(("get_VirtualChannelNumber", 10));
            var executor = Fake<IVirtualMuxExecutor>.Create(("get_VirtualChannels", new ObservableCollection<VirtualChannel> { new VirtualChannel { DeviceChannel = channel.Object } }));
            var settings = FakeSettings();
            // The constructor reads the autostart entry from the registry, which is not there on this machine.
            var viewModel = (VMuxViewModel)RuntimeHelpers.GetUninitializedObject(typeof(VMuxViewModel));
            typeof(VMuxViewModel).GetField("_virtualMuxExecutor", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, executor.Object);
            typeof(VMuxViewModel).GetField("_appSettings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, settings.Object);

            viewModel.OutputProtocolType = protocol;
            viewModel.OutputPortType = OutputPortType.Keyboard;

            Assert.True(SpinWait.SpinUntil(() => executor.Last("ChangeOutputProtocolStrategy") != null && executor.Last("ChangePort") != null, 5000));
            Assert.Equal(new object[] { protocol, OutputPortType.Keyboard, protocol }, new[] { executor.Last("ChangeOutputProtocolStrategy")[0], executor.Last("ChangePort")[0], settings.Last("set_OutputProtocolType")[0] });
            Assert.NotNull(settings.Last("SaveSettings"));
            Assert.Equal(hint, viewModel.InfoMessage != string.Empty);
        }

        [Fact]
        public void SelectingADeviceShowsItsViewInTheDetailRegionAndRemovingItTakesItAway()
        {
            var aggregator = new EventAggregator();
            var regions = new RegionManager();
            var view = new object();
            regions.Regions["DeviceDetailRegion"].Add(view, EuroMuxGlobals.ValvanexMuxView);
            var device = Fake<IDevice>.Create(("get_DeviceType", ParserTypes.Valvanex), ("get_Channels", new ObservableCollection<object>()));
            var executor = Fake<IVirtualMuxExecutor>.Create(("get_Devices", new ObservableCollection<IDevice> { device.Object }));
            var collection = new DeviceCollectionViewModel(executor.Object, aggregator, regions, new DeviceViewHelper(regions), null);
            var detail = new DeviceDetailViewModel(Fake<IComportRepository>.Create(("GetComportNames", new string[0])).Object, aggregator, null, FakeSettings().Object,
                null, null, Fake<INewLineItemRepository>.Create(("GetNewLineItemNames", new List<string>())).Object, executor.Object);

            collection.SelectedDevice = device.Object;

            Assert.Same(view, regions.Regions["DeviceDetailRegion"].ActiveViews.Single());
            Assert.Same(device.Object, detail.Device);

            collection.RemoveDeviceCommand.Execute(null);

            Assert.Empty(regions.Regions["DeviceDetailRegion"].ActiveViews);
            Assert.Same(device.Object, executor.Last("RemoveDevice")[0]);
        }

        [Fact]
        public void ChoosingTheDevicePortRegistersItThroughThePortFactoryAndAddingAChannelGoesToTheChannelCreator()
        {
            var aggregator = new EventAggregator();
            var portConfig = Fake<IPortConfig>.Create();
            var device = Fake<IDevice>.Create(("get_PortConfig", portConfig.Object), ("get_Channels", new ObservableCollection<object>()));
            var port = Fake<ICommunication>.Create();
            var portFactory = Fake<IPortFactory>.Create(("RegisterCommunicationPortByDevice", port.Object));
            var channelCreator = Fake<IChannelCreator>.Create();
            var detail = new DeviceDetailViewModel(Fake<IComportRepository>.Create(("GetComportNames", new string[0])).Object, aggregator, null, FakeSettings().Object,
                channelCreator.Object, portFactory.Object, Fake<INewLineItemRepository>.Create(("GetNewLineItemNames", new List<string>())).Object, Fake<IVirtualMuxExecutor>.Create().Object);
            aggregator.GetEvent<FennoLin.VMux.Core.DeviceSelectionMessage>().Publish(device.Object);

            detail.ComportName = "COM7";
            detail.AddChannelCommand.Execute(null);

            Assert.Equal(new object[] { "COM7", 9600, 8 }, new[] { portConfig.Last("set_PortName")[0], portConfig.Last("set_DataBaud")[0], portConfig.Last("set_DataBits")[0] });
            Assert.Same(port.Object, device.Last("set_CommunicationPort")[0]);
            Assert.Same(device.Object, channelCreator.Last("AddNewChannelByDeviceType")[0]);
        }

        [Fact]
        public void ShellUpdatesTheChannelsThroughTheExecutorAndShowsTheTrialDays()
        {
            var executor = Fake<IVirtualMuxExecutor>.Create(("get_Devices", new ObservableCollection<IDevice> { Fake<IDevice>.Create().Object }));
            var validation = Fake<IValidationHelper>.Create(("get_TrialDaysVisible", true), ("get_TrialDays", 12));
            var shell = new ShellViewModel(executor.Object, FakeSettings().Object, Fake<IDialogService>.Create().Object, null, null, null, null,
                Fake<IComportRepository>.Create().Object, validation.Object);

            ((EventHandler<bool>)validation.Last("add_TrialDaysVisibleChangedEvent")[0])(validation.Object, true);
            Assert.True(shell.UpdateChannelsCommand.CanExecute(null));
            shell.UpdateChannelsCommand.Execute(null);

            Assert.Equal(("12", true), (shell.TrialDays, shell.IsBuyButtonVisible));
            Assert.NotNull(executor.Last("UpdateChannels"));
        }
    }
}
