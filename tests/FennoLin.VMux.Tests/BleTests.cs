namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using FennoLin.VMux.Core.Enums;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Infrastructure.Interfaces;
    using FennoLin.VMux.Infrastructure.Models.Channels;
    using FennoLin.VMux.Infrastructure.Models.Devices;
    using FennoLin.VMux.Infrastructure.Properties;
    using FennoLin.VMux.Protocols.Hct.Enums;
    using FennoLin.VMux.Protocols.HctDcDg.Enums;
    using Microsoft.Practices.ServiceLocation;
    using Xunit;

    /// <summary>
    /// Bluetooth devices: saved and recovered, wrench values, timeout answers.
    /// </summary>
    [Collection(nameof(ExecutorTests))]
    public class BleTests
    {
        /// <summary>
        /// Runs what is posted on pool threads and drops what async void Bluetooth calls throw here, where WinRT is missing.
        /// </summary>
        private sealed class NoWinRt : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => ThreadPool.QueueUserWorkItem(_ =>
            {
                SetSynchronizationContext(this);
                try { d(state); } catch (DllNotFoundException) { }
            });
        }

        /// <summary>
        /// A Priralor wrench whose sending of the gathered values the test starts.
        /// </summary>
        private sealed class Wrench : BleHctWrenchChannel
        {
            public Wrench() : base(Parsers) { }

            public void Send() => FireSendMeasurementAsync().Wait();
        }

        private readonly ExecutorTests _wiring = new ExecutorTests();

        private static IDeviceStringParseFactory Parsers => ServiceLocator.Current.GetInstance<IDeviceStringParseFactory>();

        private static T NoWinRtContext<T>(Func<T> run)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new NoWinRt());
            try { return run(); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        private IVirtualMuxExecutor NewExecutor() => NoWinRtContext(_wiring.NewExecutor);

        private static List<string> Forwarded(IChannel channel, IVirtualMuxExecutor executor)
        {
            var sent = new List<string>();
            channel.DataReceivedEvent += (s, e) => sent.Add(e.TrimEnd());
            executor.ChangeOutputProtocolStrategy(OutputProtocolType.Mux50);
            return sent;
        }

        private static string Describe(object channel) => channel switch
        {
            BleHctWrenchBaseChannel w => $"{w.HctTorqueWrenchType} {w.ValueFormat} {w.AngleChannel.DeviceName} {w.AngleChannel.VirtualChannelNumber}",
            BleHctPriralorCaliperChannel c => $"{c.HctPriralorCaliperType} {c.ValueFormat}",
            BleHctPriralorMicroMeterChannel m => $"{m.HctPriralorMicroMeterType} {m.ValueFormat}",
            BleTestoSmartProbeChannel t => $"{t.HasAdditionalChannel}",
            _ => ""
        } + $" {channel.GetType().Name} {((BleWinChannel)channel).Address} {((IChannel)channel).VirtualChannelNumber} {((IChannel)channel).DeviceName}";

        [Fact]
        public void ABleDeviceWithItsChannelsIsSavedAndRecoveredThroughTheBlueWinFactory()
        {
            var executor = NewExecutor();
            NoWinRtContext(() => { ServiceLocator.Current.GetInstance<IDeviceFactory>().BuildDeviceByMainDeviceType(MainDeviceTypes.BlueWin); return 0; });
            var device = (BleWinDevice)executor.Devices.Single();
            var wrench = new BleHctWrenchChannel(Parsers) { HctTorqueWrenchType = HctTorqueWrenchType.TW100, ValueFormat = ValueFormat.F1 };
            var channels = new BleWinChannel[]
            {
                new BleSylvacWinChannel(Parsers), new BleHctCaliperChannel(Parsers), new BleEliasWinChannel(Parsers), new BleTesaWinChannel(Parsers),
                new BleMitutoyoWinChannel(Parsers), new BleTestoSmartProbeChannel(Parsers) { HasAdditionalChannel = true }, wrench,
                new BleGarantWrenchChannel(Parsers) { HctTorqueWrenchType = HctTorqueWrenchType.TW012, ValueFormat = ValueFormat.F2 },
                new BleHctPriralorCaliperChannel(Parsers) { HctPriralorCaliperType = HctPriralorCaliperType.DC200, ValueFormat = ValueFormat.F2 },
                new BleHctPriralorMicroMeterChannel(Parsers) { HctPriralorMicroMeterType = HctPriralorMicroMeterType.MM075, ValueFormat = ValueFormat.F3 }
            };
            for (var i = 0; i < channels.Length; i++)
            {
                channels[i].Address = (ulong)(100 + i);
                channels[i].DeviceName = "BLE " + i;
                channels[i].VirtualChannelNumber = 2 * i + 1;
                device.AddNewChannel(channels[i]);
            }
            foreach (var w in channels.OfType<BleHctWrenchBaseChannel>())
            {
                w.AddTighteningChannelToDevice(device);
            }
            executor.SerializeVMux();

            var restored = NewExecutor();

            Assert.True(SpinWait.SpinUntil(() => restored.Devices.Count == 1, 5000));
            Assert.Equal(wrench.DeviceName + " " + Resources.AngleOfRotation, wrench.AngleChannel.DeviceName);
            Assert.Equal(channels.Select(Describe), restored.Devices[0].Channels.Select(Describe));
        }

        [Theory]
        [InlineData(MeasureMode.TorqueTriggeringNoSupervision, false, "4 MW +00012.50")]
        [InlineData(MeasureMode.TorqueIndicating, false, "4 MW +00001.23")]
        [InlineData(MeasureMode.TorqueTriggeringWithAngleSupervision, true, "4 MW +00001.23|5 MW +00090.00")]
        [InlineData(MeasureMode.AngleNoSupervision, true, "4 MW +00012.50|5 MW +00090.00")]
        [InlineData(MeasureMode.AngleWithTorqueSupervision, false, "4 MW +00012.50|5 MW +00090.00")]
        [InlineData(MeasureMode.UnKnown, false, "")]
        public void AWrenchSendsTorqueAndAngleAsItsMeasureModeSays(MeasureMode mode, bool angleActive, string expected)
        {
            var executor = NewExecutor();
            var wrench = new Wrench { HctTorqueWrenchType = HctTorqueWrenchType.TW012, VirtualChannelNumber = 4, Unit = MeasurementUnit.Nm };
            wrench.MeasureMode = mode;
            wrench.ActualTorque = 1.234;
            wrench.PeakTorque = 12.5;
            wrench.PeakAngle = 90;
            var sent = Forwarded(wrench, executor);

            wrench.Send();

            Assert.Equal(expected, string.Join("|", sent));
            Assert.Equal(angleActive, wrench.AngleChannel.IsActive);
        }

        [Theory]
        [InlineData(typeof(BleTesaWinChannel), 3, "3 TO 999999.99 mm")]
        [InlineData(typeof(BleEliasWinChannel), 3, "3 TO 999999.99 mm")]
        [InlineData(typeof(BleSylvacWinChannel), 3, "3 TO 999999.99 mm")]
        [InlineData(typeof(BleMitutoyoWinChannel), 3, "3 TO 999999.99 mm")]
        [InlineData(typeof(BleTestoSmartProbeChannel), 3, "3 TO 999999.99 mm")]
        [InlineData(typeof(BleHctPriralorDialGaugeChannel), 3, "3 TO 999999.99 mm")]
        [InlineData(typeof(BleTesaWinChannel), 12, "")]
        public void AChannelOutOfReachAnswersARequestWithTheTimeoutReading(Type type, int number, string expected)
        {
            var executor = NewExecutor();
            var channel = (BleWinChannel)Activator.CreateInstance(type, Parsers);
            channel.VirtualChannelNumber = number;
            var sent = Forwarded(channel, executor);

            channel.GetMeasurement();

            Assert.Equal(expected, string.Join("|", sent));
        }
    }
}
