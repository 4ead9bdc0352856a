namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using FennoLin.VMux.Core.Enums;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Protocols.Globals;
    using FennoLin.VMux.Protocols.OutputProtocols;
    using FennoLin.VMux.Protocols.VMux.Enums;
    using FennoLin.VMux.Protocols.VMux.Events;
    using Xunit;

    public class OutputProtocolTests
    {
        // Answers interface getters from a table, for the channel and device the protocols read.
        public class Fake : DispatchProxy
        {
            public Dictionary<string, object> Values = new Dictionary<string, object>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return Values.TryGetValue(targetMethod.Name.Replace("get_", ""), out var value) ? value : null;
            }
        }

        private static T Create<T>(Dictionary<string, object> values)
        {
            T proxy = DispatchProxy.Create<T, Fake>();
            ((Fake)(object)proxy).Values = values;
            return proxy;
        }

        private static IChannel Channel(int virtualNumber)
        {
            return Create<IChannel>(new Dictionary<string, object> { ["ChannelNumber"] = 1, ["VirtualChannelNumber"] = virtualNumber, ["MeasureUnit"] = Unit.Millimeter });
        }

        private static IOutputProtocolStrategy Protocol(OutputProtocolType type)
        {
            return new OutputProtocolStrategyFactory().GetOutputProtocolByType(type);
        }

        [Theory]
        [InlineData(OutputProtocolType.Mux10, "02A+00001.25", "921", "\r")]
        [InlineData(OutputProtocolType.Mux50, "2 MW +00001.25 mm    ", "2 TO 999999.99 mm    ", "\r\n")]
        [InlineData(OutputProtocolType.EuroMux, "02MW +00001.25", "TO 999999.99 mm", "\r\n")]
        [InlineData(OutputProtocolType.Dmx16, " 2 MW +00001.25 mm    ", " 2 TO 999999.99 mm    ", "\r\n")]
        public void DeviceReplyAndTimeoutGiveTheProtocolsOutput(OutputProtocolType type, string measurement, string timeout, string newLine)
        {
            var protocol = Protocol(type);

            Assert.Equal(measurement, protocol.ParseChannel(Channel(2), "1.25\r\n"));
            Assert.Equal(timeout, protocol.ParseChannel(Channel(2), GlobalStrings.ChannelTimeOutString));
            Assert.Equal(newLine, protocol.NewLineCharacterOut);
        }

        [Theory]
        [InlineData(OutputProtocolType.Mux10, "xyz", "951", "")]
        [InlineData(OutputProtocolType.Mux50, "xyz", "no valid data", "")]
        [InlineData(OutputProtocolType.EuroMux, "xyz", "no valid data", "12MW +00001.25")]
        [InlineData(OutputProtocolType.Dmx16, "xyz", " 5 TO 999999.99 mm    ", "12 MW +00001.25 mm    ")]
        [InlineData(OutputProtocolType.Mux10, "123", "953", "")]
        [InlineData(OutputProtocolType.Mux50, "5 TO 999999.99 mm", "5 TO 999999.99 mm", "")]
        [InlineData(OutputProtocolType.Dmx16, " 7 MT 999999.99 inch", " 5 MT 999999.99 inch", "12 MW +00001.25 mm    ")]
        public void UnrecognisedAndErrorRepliesAndChannelsAboveNine(OutputProtocolType type, string reply, string expected, string channelTwelve)
        {
            var protocol = Protocol(type);

            Assert.Equal(expected, protocol.ParseChannel(Channel(5), reply));
            Assert.Equal(channelTwelve, protocol.ParseChannel(Channel(12), "1.25"));
        }

        [Theory]
        [InlineData(OutputProtocolType.Mux10, "TO", "911")]
        [InlineData(OutputProtocolType.Mux10, "xyz", "912")]
        [InlineData(OutputProtocolType.Mux10, "MW 1.25", "911")]
        [InlineData(OutputProtocolType.Mux50, "1 MW +1.25 mm", "5 MW +1.25 mm")]
        [InlineData(OutputProtocolType.Mux50, "MW 1.25", "0 TO 999999.99 mm    ")]
        [InlineData(OutputProtocolType.Mux50, "xyz", "xyz")]
        [InlineData(OutputProtocolType.EuroMux, "01MW +00001.25", "05MW +00001.25")]
        [InlineData(OutputProtocolType.EuroMux, "TO 999999,99 mm", "TO 999999.99 mm")]
        [InlineData(OutputProtocolType.EuroMux, "xyz", "xyz")]
        [InlineData(OutputProtocolType.Dmx16, " 1 MW +1.25 mm", " 5 MW +1.25 mm")]
        [InlineData(OutputProtocolType.Dmx16, " 9 MW +1.25 mm", " 0 TO 999999.99 mm    ")]
        [InlineData(OutputProtocolType.Dmx16, "TO", " 0 TO 999999.99 mm    ")]
        public void ReplyThroughTheDeviceFindsItsChannelOrAnswersTimeout(OutputProtocolType type, string reply, string expected)
        {
            var device = Create<IDevice>(new Dictionary<string, object> { ["Channels"] = new ObservableCollection<object> { Channel(5) } });

            Assert.Equal(expected, Protocol(type).Parse(device, reply));
        }

        [Fact]
        public void AnUnknownProtocolTypeThrows()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => Protocol((OutputProtocolType)99));
        }

        private static void AssertCommand(OutputProtocolType type, string command, MessageType? expected, int channel)
        {
            var protocol = Protocol(type);
            var events = new List<EventArgs>();
            protocol.VmuxMainEvent += (s, e) => events.Add(e);

            protocol.OnVMuxDataReceived(command);

            if (expected == null)
            {
                Assert.Empty(events);
                return;
            }

            var e = Assert.IsAssignableFrom<VmuxMainEventArgs>(events.Single());
            int number = e switch
            {
                VmuxGetMeasurementEventArgs g => g.ChannelNumber,
                VmuxEnableChannelEventArgs en => en.ChannelNumber,
                VmuxDisableChannelEventArgs d => d.ChannelNumber,
                _ => 0
            };
            Assert.Equal((expected.Value, channel), (e.MessageType, number));
        }

        [Theory]
        [InlineData("I", MessageType.MinorInformation, 0)]
        [InlineData("!", MessageType.MajorInformation, 0)]
        [InlineData("B", MessageType.GetMeasurementsOfFirstTwoChannels, 0)]
        [InlineData("D3", MessageType.DisableChannel, 3)]
        [InlineData("D0", MessageType.DisableAllChannels, 0)]
        [InlineData("E3", MessageType.EnableChannel, 3)]
        [InlineData("E0", MessageType.EnableAllChannels, 0)]
        [InlineData("4", MessageType.GetMeasurement, 4)]
        [InlineData("0", MessageType.GetAllMeasurements, 0)]
        [InlineData("DX", MessageType.UnknownMessage, 0)]
        [InlineData("X", MessageType.UnknownMessage, 0)]
        [InlineData("D12", MessageType.UnknownMessage, 0)]
        public void Mux10HostCommands(string command, MessageType? expected, int channel)
        {
            AssertCommand(OutputProtocolType.Mux10, command, expected, channel);
        }

        [Theory]
        [InlineData("I", MessageType.MinorInformation, 0)]
        [InlineData("O", MessageType.DisableLoadButton, 0)]
        [InlineData("L", MessageType.EnableLoadButton, 0)]
        [InlineData("\u0003", MessageType.Reset, 0)]
        [InlineData("D12", MessageType.DisableChannel, 12)]
        [InlineData("d0", MessageType.DisableAllChannels, 0)]
        [InlineData("E05", MessageType.EnableChannel, 5)]
        [InlineData("E0", MessageType.EnableAllChannels, 0)]
        [InlineData("12", MessageType.GetMeasurement, 12)]
        [InlineData("0", MessageType.GetAllMeasurements, 0)]
        [InlineData("DX", MessageType.UnknownMessage, 0)]
        [InlineData("ABC", MessageType.UnknownMessage, 0)]
        public void Mux50HostCommands(string command, MessageType? expected, int channel)
        {
            AssertCommand(OutputProtocolType.Mux50, command, expected, channel);
        }

        [Theory]
        [InlineData("I", MessageType.MajorInformation, 0)]
        [InlineData("i", MessageType.MinorInformation, 0)]
        [InlineData("D00", MessageType.DisableAllChannels, 0)]
        [InlineData("E00", MessageType.EnableAllChannels, 0)]
        [InlineData("00", MessageType.GetAllMeasurements, 0)]
        [InlineData("D12", MessageType.DisableChannel, 12)]
        [InlineData("E07", MessageType.EnableChannel, 7)]
        [InlineData("15", MessageType.GetMeasurement, 15)]
        [InlineData("O", MessageType.DisableLoadButton, 0)]
        [InlineData("L", MessageType.EnableLoadButton, 0)]
        [InlineData("\u0003", MessageType.Reset, 0)]
        [InlineData("F", MessageType.FootSwitchCheck, 0)]
        [InlineData("EXY", MessageType.UnknownMessage, 0)]
        [InlineData("xyz", MessageType.UnknownMessage, 0)]
        public void EuroMuxHostCommands(string command, MessageType? expected, int channel)
        {
            AssertCommand(OutputProtocolType.EuroMux, command, expected, channel);
        }

        [Theory]
        [InlineData("I", MessageType.MinorInformation, 0)]
        [InlineData("O", MessageType.DisableLoadButton, 0)]
        [InlineData("L", MessageType.EnableLoadButton, 0)]
        [InlineData("\u0003", MessageType.Reset, 0)]
        [InlineData("D12", MessageType.DisableChannel, 12)]
        [InlineData("D0", MessageType.DisableAllChannels, 0)]
        [InlineData("e3", MessageType.EnableChannel, 3)]
        [InlineData("E00", MessageType.EnableAllChannels, 0)]
        [InlineData("16", MessageType.GetMeasurement, 16)]
        [InlineData("0", MessageType.GetAllMeasurements, 0)]
        [InlineData("X", MessageType.UnknownMessage, 0)]
        [InlineData("ABC", MessageType.UnknownMessage, 0)]
        [InlineData("-5", null, 0)]
        public void Dmx16HostCommands(string command, MessageType? expected, int channel)
        {
            AssertCommand(OutputProtocolType.Dmx16, command, expected, channel);
        }
    }
}
