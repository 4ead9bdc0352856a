namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using FennoLin.VMux.Core.Enums;
    using FennoLin.VMux.Core.Helper;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Desktop.ViewModels;
    using FennoLin.VMux.Infrastructure.Common;
    using FennoLin.VMux.Infrastructure.Common.Ports;
    using FennoLin.VMux.Infrastructure.Common.Ports.Output;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.VMux.Infrastructure.Logic;
    using FennoLin.VMux.Infrastructure.Logic.Parser;
    using FennoLin.VMux.Infrastructure.Models.Channels;
    using FennoLin.VMux.Infrastructure.Models.Devices.DeviceService;
    using FennoLin.VMux.Protocols.OutputProtocols;
    using FennoLin.VMux.Infrastructure.Services.UserDialogServices;
    using FennoLin.VMux.Infrastructure.Services.ViewService;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Prism.UnityExtensions;
    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Practices.Unity;
    using WindowsInput;
    using WindowsInput.Events;
    using Xunit;
    using ZalroLio.CM;

    /// <summary>
    /// The executor: channels, output protocols, host commands, save and restore.
    /// </summary>
    [Collection(nameof(ExecutorTests))]
    public class ExecutorTests
    {
        /// <summary>
        /// A serial line (the instrument's or the host's): what is written to it is kept, a line it receives is handed on.
        /// </summary>
        public class LinePort : PortBase
        {
            public readonly List<string> Sent = new List<string>();

            public LinePort()
            {
                OutputPortType = OutputPortType.ComPort;
            }

            public override void SendMessageToPort(string message) => Sent.Add(message);

            public override void InitializePort()
            {
            }

            public void Receive(string line) => OnComportDataReceivedHandler(line);
        }

        /// <summary>
        /// The settings the desktop's AppSettings holds.
        /// </summary>
        public class Settings : IAppSettings
        {
            public bool IsSystray { get; set; }
            public bool IsVirtualLoadButtonEnabled { get; set; }
            public bool IsVirtualKeyOutput { get; set; }
            public bool IsDoubleChannelAllowed { get; set; }
            public bool IsMessageExtended { get; set; }
            public string FloatingPoint { get; set; } = ",";
            public string SerializationPath { get; set; }
            public string LanguageType { get; set; }
            public OutputProtocolType OutputProtocolType { get; set; }
            public int DataBaud { get; set; } = 9600;
            public int DataBits { get; set; } = 8;
            public IList<int> DataBaudList { get; }
            public IList<int> DataBitList { get; }
            public int ReadTimeOut { get; } = 500;
            public int WriteTimeOut { get; } = 500;
            public int SamplingInterval { get; }
            public int OutOfRangeTimeout { get; }
            public short InRangeThresholdInDBm { get; }
            public short OutRangeThresholdInDBm { get; }
            public int MaxBtChannels { get; }
            public KeyCode VirtualKeyCode { get; } = KeyCode.Enter;
            public void SaveSettings() { }
        }

        private readonly Settings _settings = new Settings { SerializationPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vmux" + Guid.NewGuid())).FullName + "/" };
        private readonly LinePort _host = new LinePort();
        private IUnityContainer _container;

        // Wired as VMuxBootstrapper.ConfigureContainer does; the host's serial line stands where VirtualOutputComPort is.
        internal static IUnityContainer Wire(IAppSettings settings, ICommunication host)
        {
            var c = new UnityContainer();
            global::Unity.UnityContainerExtensions.RegisterInstance<IAppSettings>(c, settings);
            c.RegisterType<IEventAggregator, EventAggregator>(new ContainerControlledLifetimeManager());
            c.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            c.RegisterType<ManageCommunication>(new ContainerControlledLifetimeManager());
            c.RegisterType<IComportRepository, ComportCollection>(new ContainerControlledLifetimeManager());
            c.RegisterType<ICommunicationOutputFactory, CommunicationOutputFactory>(new ContainerControlledLifetimeManager(), new InjectionConstructor(
                new Dictionary<OutputPortType, ICommunication> { { OutputPortType.Unknown, new UnknownOutputPort() }, { OutputPortType.Keyboard, new VirtualOutputKeyBoardPort() }, { OutputPortType.ComPort, host } }));
            c.RegisterType<IVirtualMuxExecutor, VirtualMuxExecutor>(new ContainerControlledLifetimeManager());
            c.RegisterType<IChannelCreator, ChannelCreator>(new ContainerControlledLifetimeManager());
            c.RegisterType<IDialogService, DialogService>();
            c.RegisterType<IPortFactory, PortFactory>(new ContainerControlledLifetimeManager());
            c.RegisterType<IOutputProtocolStrategyFactory, OutputProtocolStrategyFactory>(new ContainerControlledLifetimeManager());
            c.RegisterType<IDirectoryHelper, DirectoryHelper>();
            c.RegisterType<IDeviceStringParseFactory, DeviceStringParseFactory>(new ContainerControlledLifetimeManager());
            c.RegisterType<IViewService, ViewService>();
            c.RegisterType<IDeviceFactory, MainDeviceFactory>();
            c.RegisterType<IFischerDeviceFactory, FischerDeviceFactory>();
            c.RegisterType<IBlueWinDeviceFactory, BlueWinDeviceFactory>();
            c.RegisterType<IMahrDeviceFactory, MahrDeviceFactory>();
            c.RegisterType<IUsbDeviceFactory, UsbDeviceFactory>();
            c.RegisterType<INewLineItemRepository, NewLineItemRepository>();
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocatorAdapter(c));
            return c;
        }

        internal IVirtualMuxExecutor NewExecutor() => (_container = Wire(_settings, _host)).Resolve<IVirtualMuxExecutor>();

        // A Fischer gauge added as the shell's add-device command builds it, on a serial line of its own.
        private LinePort AddFischer(IVirtualMuxExecutor executor)
        {
            _container.Resolve<DeviceAddViewModel>().AddDeviceCommand.Execute(MainDeviceTypes.Fischer);
            var line = new LinePort();
            executor.Devices.Last().CommunicationPort = line;
            return line;
        }

        private static IChannel Channel(IVirtualMuxExecutor executor, int device) => executor.Devices[device].Channels.Cast<IChannel>().Single();

        [Fact]
        public void MeasuredValueOfAnActiveChannelReachesTheOutputPort()
        {
            var executor = NewExecutor();
            executor.ChangePort(OutputPortType.Keyboard);
            var line = AddFischer(executor);
            executor.Connect();
            lock (Simulate.Typed)
            {
                Simulate.Typed.Clear();
                line.Receive("12.5");
                Channel(executor, 0).Disable();
                line.Receive("13.5");

                Assert.Equal(new object[] { "12,5", KeyCode.Enter }, Simulate.Typed);
            }
        }

        [Theory]
        [InlineData("D02", "10", "/", "")]
        [InlineData("D00", "00", "/", "")]
        [InlineData("D00 E02", "01", "/", "")]
        [InlineData("D00 E00", "11", "/", "")]
        [InlineData("02", "11", "/STATE", "")]
        [InlineData("D01 00", "01", "/STATE", "")]
        [InlineData("I", "11", "/", "VALVANEX V3.0")]
        public void HostCommandReachesTheDevices(string commands, string active, string requests, string answer)
        {
            var executor = NewExecutor();
            executor.ChangePort(OutputPortType.ComPort);
            var lines = new[] { AddFischer(executor), AddFischer(executor) };
            executor.Connect();

            foreach (var command in commands.Split(' '))
            {
                _host.Receive(command);
            }

            Assert.Equal(active, string.Concat(executor.Devices.Select((d, i) => Channel(executor, i).IsActive ? "1" : "0")));
            Assert.Equal(requests, string.Join("/", lines.Select(l => string.Concat(l.Sent))));
            Assert.Equal(answer, string.Concat(_host.Sent));
        }

        [Fact]
        public void SavedDevicesAndOutputPortAreRestoredByANewExecutor()
        {
            var executor = NewExecutor();
            executor.ChangePort(OutputPortType.Keyboard);
            AddFischer(executor).DataBaud = 115200;
            Channel(executor, 0).VirtualChannelNumber = 7;
            executor.SerializeVMux();

            var restored = NewExecutor();

            Assert.True(SpinWait.SpinUntil(() => restored.VirtualChannels.Count == 1, 5000));
            Assert.Equal(7, restored.VirtualChannels[0].DeviceChannel.VirtualChannelNumber);
            Assert.Equal("DeltaScope", restored.VirtualChannels[0].DeviceName);
            Assert.Equal(115200, restored.Devices[0].PortConfig.DataBaud);
            Assert.IsType<VirtualOutputKeyBoardPort>(restored.Port);
        }

        [Fact]
        public void AFolderThatCannotBeUsedIsReportedAndNotWritten()
        {
            var executor = NewExecutor();
            executor.ChangePort(OutputPortType.Keyboard);
            AddFischer(executor);
            string error = null;
            executor.ErrorMessageChanged += (s, e) => error = e;
            _settings.SerializationPath = Path.Combine(Path.GetTempPath(), "vmux" + Guid.NewGuid(), "");

            executor.Connect();

            Assert.StartsWith(_settings.SerializationPath + "\n", error);
            Assert.False(executor.IsPortOpen);
            Assert.False(Directory.Exists(_settings.SerializationPath));
        }

        [Theory]
        [InlineData(new[] { 1, 2 }, 3)]
        [InlineData(new[] { 2, 3 }, 1)]
        [InlineData(new[] { 1, 3 }, 4)]
        public void NextFreeVirtualChannelNumber(int[] used, int expected)
        {
            var executor = NewExecutor();
            for (var i = 0; i < used.Length; i++)
            {
                AddFischer(executor);
                Channel(executor, i).VirtualChannelNumber = used[i];
            }
            executor.UpdateChannels();

            Assert.Equal(expected, executor.GetAvailableVirtualChannelNumber(new DummyChannel(), 1));
        }

        [Fact]
        public void ADuplicateVirtualChannelNumberIsReported()
        {
            var executor = NewExecutor();
            AddFischer(executor);
            AddFischer(executor);
            string error = null;
            executor.ErrorMessageChanged += (s, e) => error = e;

            executor.ChangePort(OutputPortType.ComPort);

            Channel(executor, 1).VirtualChannelNumber = 1;
            executor.Connect();

            Assert.StartsWith("Virtual channel number 1 has been assigned multiple times.!", error);
            Assert.False(executor.IsPortOpen);
        }

        [Fact]
        public void OutputProtocolAndOutputPortChange()
        {
            var executor = NewExecutor();
            executor.ChangePort(OutputPortType.ComPort);
            var line = AddFischer(executor);
            ICommunication changed = null;
            executor.OutPutPortChanged += p => changed = p;

            executor.ChangeOutputProtocolStrategy(OutputProtocolType.Mux10);
            executor.Connect();
            _host.Receive("D1");

            Assert.IsType<OutputProtocolMux10>(((VirtualMuxExecutor)executor).OutputProtocolStrategy);
            Assert.Equal("\r", _host.NewLineCharOut);
            Assert.False(Channel(executor, 0).IsActive);

            executor.ChangePort(OutputPortType.Keyboard);

            Assert.IsType<VirtualOutputKeyBoardPort>(changed);
            Assert.False(executor.IsPortOpen);
        }
    }
}
