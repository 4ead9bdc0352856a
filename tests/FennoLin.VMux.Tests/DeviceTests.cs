namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using ANT_Managed_Library;
    using FennoLin.VMux.Core.Enums;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Desktop.ViewModels;
    using FennoLin.VMux.Infrastructure.Common;
    using FennoLin.VMux.Infrastructure.Common.Ports;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.VMux.Infrastructure.Models.Channels;
    using FennoLin.VMux.Infrastructure.Models.Channels.ViewModels;
    using FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;
    using FennoLin.VMux.Infrastructure.Models.Devices.ViewModels;
    using FennoLin.VMux.Infrastructure.Properties;
    using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
    using FennoLin.VMux.Protocols.Globals;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Unity;
    using Xunit;
    using ZalroLio;
    using ZalroLio.CM;
    using LinePort = ExecutorTests.LinePort;

    /// <summary>
    /// The device families as the shell adds, configures, saves and recovers them.
    /// </summary>
    [Collection(nameof(ExecutorTests))]
    public class DeviceTests
    {
        /// <summary>
        /// The serial lines the machine offers.
        /// </summary>
        private class Ports : IComportRepository
        {
            public ObservableCollection<ICommunication> ComPorts { get; } = new ObservableCollection<ICommunication>();
            public ICommunication GetComPort(string name) => ComPorts.FirstOrDefault(p => p.PortName == name);
            public IEnumerable<string> GetComportNames() => ComPorts.Select(p => p.PortName);
            public event EventHandler<ComportCollectionChangedArgs> Update;
            public void Dispose() => Update = null;
        }

        /// <summary>
        /// Stands where the WPF views are, holding its view model.
        /// </summary>
        private class View : IMahrDeviceConfigView, IMahrDeviceView, IUsbProbeConfigView, IUsbProbeDeviceView, ITesaTwinConfigView, ITesaTwinDeviceView
        {
            public object DataContext { get; set; }
        }

        /// <summary>
        /// The settings, with the serial choices the port lists offer.
        /// </summary>
        private class Settings : ExecutorTests.Settings, IAppSettings
        {
            IList<int> IAppSettings.DataBaudList { get; } = new List<int> { 9600 };
            IList<int> IAppSettings.DataBitList { get; } = new List<int> { 8 };
        }

        private readonly Settings _settings = new Settings { SerializationPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vmux" + Guid.NewGuid())).FullName + "/" };
        private readonly LinePort _host = new LinePort();
        private readonly List<string> _output = new List<string>();
        private readonly LinePort _com3 = new LinePort { PortName = "COM3" };
        private readonly Ports _ports = new Ports();
        private IUnityContainer _container;
        private IVirtualMuxExecutor _executor;

        static DeviceTests()
        {
            // The readers open Data\<maker>\<file>.json beside the program, which off Windows is one file name.
            var dir = AppContext.BaseDirectory;
            foreach (var file in Path.DirectorySeparatorChar == '/' ? Directory.GetFiles(dir + "Data", "*.json", SearchOption.AllDirectories) : new string[0])
            {
                File.Copy(file, dir + Path.GetRelativePath(dir, file).Replace('/', '\\'), true);
            }
        }

        public DeviceTests()
        {
            _ports.ComPorts.Add(_com3);
            _host.VirtualMuxExecutorReceivedEventHandler += (s, m) => _output.Add(m);
        }

        // Wired as the executor tests wire it, with this machine's serial lines and the views.
        private IVirtualMuxExecutor NewExecutor()
        {
            var c = _container = ExecutorTests.Wire(_settings, _host);
            global::Unity.UnityContainerExtensions.RegisterInstance<IComportRepository>(c, _ports);
            c.RegisterType<IMahrDeviceView, View>();
            c.RegisterType<IMahrDeviceConfigView, View>();
            c.RegisterType<IUsbProbeDeviceView, View>();
            c.RegisterType<IUsbProbeConfigView, View>();
            c.RegisterType<ITesaTwinDeviceView, View>();
            c.RegisterType<ITesaTwinConfigView, View>();
            _executor = c.Resolve<IVirtualMuxExecutor>();
            if (_executor.Port == null)
            {
                _executor.ChangePort(OutputPortType.ComPort);
            }
            return _executor;
        }

        private T Resolve<T>() => _container.Resolve<T>();

        // A device added as the shell's add-device command builds it.
        private IDevice Build(MainDeviceTypes type)
        {
            Resolve<DeviceAddViewModel>().AddDeviceCommand.Execute(type);
            return _executor.Devices.Last();
        }

        // The channel config view model ChannelCreator opens for the device, as its view in the detail region holds it.
        private object ChannelConfig(IDevice device)
        {
            Resolve<IChannelCreator>().AddNewChannelByDeviceType(device);
            return ((View)Resolve<IRegionManager>().Regions["DeviceDetailRegion"].ActiveViews.Single()).DataContext;
        }

        // A device from its factory with a channel as a user adds it: the first catalogue entry, on COM3.
        private IDevice WithChannel(MainDeviceTypes type)
        {
            var device = Build(type);
            switch (type == MainDeviceTypes.Fischer ? null : ChannelConfig(device))
            {
                case MahrDeviceChoiceViewModel mahr:
                    Assert.True(SpinWait.SpinUntil(() => mahr.MahrChannels.Count == 5, 5000));
                    mahr.MahrChannels[0].IsSelected = true;
                    // Apply adds the channel; closing then disconnects the listed channels on the WPF dispatcher in an
                    // async void that fails here, and that the test's sync context would wait for.
                    var context = SynchronizationContext.Current;
                    SynchronizationContext.SetSynchronizationContext(null);
                    Assert.IsType<FileNotFoundException>(Record.Exception(() => mahr.ApplyCommand.Execute(null)));
                    SynchronizationContext.SetSynchronizationContext(context);
                    break;
                case UsbConfigViewModel usb:
                    Assert.True(SpinWait.SpinUntil(() => usb.UsbChannels.Count == 2, 5000));
                    usb.UsbChannels[0].ComportName = "COM3";
                    usb.UsbChannels[0].IsSelected = true;
                    usb.ApplyCommand.Execute(null);
                    break;
            }
            return device;
        }

        // The Valvanex catalogue's EuroMux 5 chosen on COM3 in the factory view model and applied.
        private IDevice ValvanexFromTheCatalogue()
        {
            var vm = new ValvanexDeviceFactoryViewModel(_executor, Resolve<IDeviceStringParseFactory>(), Resolve<IPortFactory>(), _settings, Resolve<IEventAggregator>());
            Assert.True(SpinWait.SpinUntil(() => vm.ValvanexDevices.Count == 2, 5000));
            vm.ValvanexDevices[1].SelectedDevice = true;
            vm.ValvanexDevices[1].PortName = "COM3";
            vm.ApplyCommand.Execute(null);
            return _executor.Devices.Single();
        }

        [Fact]
        public void ValvanexFromTheCatalogueOpensItsChannelsAndParsesTheirReplies()
        {
            NewExecutor();
            var device = ValvanexFromTheCatalogue();
            _executor.ChangeOutputProtocolStrategy(OutputProtocolType.Mux10);

            _executor.Connect();

            Assert.Equal("L E01 E02 E03 E04 E05", string.Join(" ", _com3.Sent));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, _executor.VirtualChannels.Select(c => c.DeviceChannel.VirtualChannelNumber));
            // A channel hands each line on its port to this parser, then shows the result on the WPF dispatcher.
            var channels = device.Channels.Cast<IChannel>().ToList();
            Assert.Equal("02A+0012.345", device.Parser.ParseChannel(channels[1], "02MW +0012.345\r"));
            Assert.Equal("", device.Parser.ParseChannel(channels[0], "02MW +0012.345\r"));
        }

        [Fact]
        public void ANewFischerDeviceTakesThePortPickedInTheDetailPane()
        {
            NewExecutor();
            var detail = Resolve<DeviceDetailViewModel>();
            var device = Build(MainDeviceTypes.Fischer);
            Resolve<IEventAggregator>().GetEvent<FennoLin.VMux.Core.DeviceSelectionMessage>().Publish(device);

            detail.ComportName = "COM3";

            Assert.Same(_com3, device.CommunicationPort);
        }

        [Fact]
        public void ASecondUsbDeviceIsReportedAndNotAdded()
        {
            NewExecutor();
            var dialog = Fake<IDialogService>.Create();
            global::Unity.UnityContainerExtensions.RegisterInstance(_container, dialog.Object);
            Build(MainDeviceTypes.Usb);

            Build(MainDeviceTypes.Usb);

            Assert.Equal(Resources.OneDeviceInstanceOnly, dialog.Last("ShowMessage")[0]);
            Assert.Single(_executor.Devices);
        }

        [Theory]
        [InlineData("03", "03")]
        [InlineData("00", "00")]
        [InlineData("D00", "D01 D02 D03 D04 D05")]
        [InlineData("O", "O")]
        public void EuroMuxHostCommandReachesTheValvanexChannels(string command, string sent)
        {
            NewExecutor();
            var device = ValvanexFromTheCatalogue();
            _executor.Connect();
            _com3.Sent.Clear();

            _host.Receive(command);

            Assert.Equal(sent, string.Join(" ", _com3.Sent));
            Assert.Equal(command != "D00", device.Channels.Cast<IChannel>().All(c => c.IsActive));
        }

        [Fact]
        public void MahrChannelFromTheCatalogueReportsTheMissingAntStick()
        {
            NewExecutor();
            var device = Build(MainDeviceTypes.Mahr);
            var vm = (MahrDeviceChoiceViewModel)ChannelConfig(device);
            Assert.True(SpinWait.SpinUntil(() => vm.MahrChannels.Count == 5, 5000));
            var channel = vm.MahrChannels[0];
            channel.PairingNumber = 12345;

            channel.ConnectCommand.Execute(null);

            Assert.Equal((false, "MarCator 1087 Ri", Resources.AntDeviceNotAvailable, false), (device.CommunicationPort.IsPortOpen, channel.Description, channel.ErrorMessage, channel.IsInitialized));
        }

        [Fact]
        public void AMahrPageThatIsNoReadingSendsNothingToTheOutputPort()
        {
            NewExecutor();
            var channel = WithChannel(MainDeviceTypes.Mahr).Channels.Cast<MahrChannel>().Single();
            _executor.Connect();
            // The channel hands each 9-byte ANT page on as its response handler does, which needs the ANT stick.
            var handOn = typeof(ChannelBase).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance);

            handOn.Invoke(channel, new object[] { channel, "00-00-00-10-01-00-00-00-00" });
            handOn.Invoke(channel, new object[] { channel, "00-00-00-DB-30-34-12-00-00" });
            handOn.Invoke(channel, new object[] { channel, "00-00-00-DB-30-34-12-00-01" });

            Assert.Equal(new[] { "01MW +0001.234", "01MW +1001.234" }, _output);
        }

        [Fact]
        public void AMahrChannelThatDoesNotAnswerSendsTheTimeoutToTheOutputPort()
        {
            NewExecutor();
            var channel = WithChannel(MainDeviceTypes.Mahr).Channels.Cast<MahrChannel>().Single();
            _executor.Connect();
            // Stands where the channel an opened ANT stick hands out is: every request sent on it fails.
            typeof(MahrChannel).GetField("_antChannel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(channel, new ANT_Channel());

            _host.Receive("01");

            Assert.True(SpinWait.SpinUntil(() => _output.Count > 0, 5000));
            Assert.Equal(new[] { EuroMuxGlobals.EuroMuxTimeOutString }, _output);
        }

        [Fact]
        public void UsbProbeFromTheCatalogueIsAskedForItsValueOnItsPort()
        {
            NewExecutor();
            var device = WithChannel(MainDeviceTypes.Usb);
            var probe = device.Channels.Cast<UsbProbeChannel>().Single();
            _executor.Connect();

            _host.Receive(probe.VirtualChannelNumber.ToString("D2"));

            Assert.Equal(("TESA GT 21 USB", "?"), (probe.DeviceName, string.Join(" ", _com3.Sent)));
        }

        private static void Send(TULApi.CommunicationEventDelegate callback, TULApi.EventId eventId, params string[] values)
        {
            var strings = values.Select(Marshal.StringToHGlobalUni).ToArray();
            var array = Marshal.AllocHGlobal(strings.Length * IntPtr.Size);
            Marshal.Copy(strings, 0, array, strings.Length);
            callback((int)eventId, strings.Length, array);
        }

        [Fact]
        public void TesaTwinCapValueReachesTheOutputPort()
        {
            NewExecutor();
            var factory = new TesaTwinDeviceFactoryViewModel(_executor, Resolve<IDeviceStringParseFactory>(), Resolve<IPortFactory>(), _settings, Resolve<IEventAggregator>(), _container);
            var device = factory.TesaDevices.Single().Device;
            factory.TesaDevices.Single().PortName = TesaTwinGlobals.TesaTwinPortName;
            var callback = TULApi.Callback; // as the TESA Twin port's manager registered it with TUL
            _executor.AddDevices(device);
            var config = (TesaTwinConfigViewModel)ChannelConfig(device);
            // As the config view model names the device after its box and makes a channel for a cap (on the WPF dispatcher).
            device.Description = "BPWX1";
            config.NewChannels.Add(new TesaTwinCapChannel { VirtualChannelNumber = 4, IdNumber = "T7", IsActive = true, ParentDevice = device });
            config.ApplyCommand.Execute(null);
            _executor.UpdateChannels();
            _executor.Connect();
            TULApi.CapId = "T7";

            Send(callback, TULApi.EventId.TUL_EVENT_BOX_ADDED, "BPWX1");
            Send(callback, TULApi.EventId.TUL_EVENT_CAP_ADDED, "BPWX1", "CAP_3");
            // After sending the value the device marks its channel alive on the WPF dispatcher, which fails here.
            Assert.IsType<FileNotFoundException>(Record.Exception(() => Send(callback, TULApi.EventId.TUL_EVENT_CAP_DATA, "BPWX1", "CAP_3", "-1.25")));

            Assert.Equal(new[] { "04MW -001.2500" }, _output);
        }

        [Theory]
        [InlineData(MainDeviceTypes.Fischer)]
        [InlineData(MainDeviceTypes.Mahr)]
        [InlineData(MainDeviceTypes.Usb)]
        public void ASavedDeviceIsRecoveredByItsFactory(MainDeviceTypes type)
        {
            NewExecutor();
            var saved = Summary(WithChannel(type));
            _executor.SerializeVMux();

            NewExecutor();

            Assert.True(SpinWait.SpinUntil(() => _executor.Devices.Count == 1, 5000));
            Assert.Equal(saved, Summary(_executor.Devices[0]));
        }

        private static string Summary(IDevice d) => $"{d.MainDeviceType} {d.DeviceType} {d.DeviceName} {d.CommunicationPort?.PortName}: " +
            string.Join(", ", d.Channels.Cast<ChannelBase>().Select(c => $"{c.DeviceName} {c.VirtualChannelNumber} {c.TelegramString} {c.CommunicationPort?.PortName} {c.PortConfig?.DataBaud}"));
    }
}
