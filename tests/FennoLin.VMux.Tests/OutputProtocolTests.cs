namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using FennoLin.VMux.Core.Enums;
    using FennoLin.VMux.Core.Interfaces;
    using FennoLin.VMux.Protocols.Globals;
    using FennoLin.VMux.Protocols.OutputProtocols;
    using FennoLin.VMux.Protocols.VMux.Enums;
    using FennoLin.VMux.Protocols.VMux.Events;
    using Xunit;

    /// <summary>
    /// The output protocols and their host commands.
    /// </summary>
    public class OutputProtocolTests
    {
        private static IChannel Channel(int virtualNumber)
        {
            return Fake<IChannel>.Create(("get_ChannelNumber", 1), ("get_VirtualChannelNumber", virtualNumber), ("get_MeasureUnit", Unit.Millimeter)).Object;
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
        [InlineData(OutputProtocolType.Mux10, "1 MW 1.25", "05A+00001.25")]
        [InlineData(OutputProtocolType.Mux50, "1 MW 1.25", "5 MW +00001.25 mm    ")]
        [InlineData(OutputProtocolType.Dmx16, " 1 MW 1.25", " 5 MW +00001.25 mm    ")]
        public void ReplyThroughTheDeviceFindsItsChannelOrAnswersTimeout(OutputProtocolType type, string reply, string expected)
        {
            var device = Fake<IDevice>.Create(("get_Channels", new ObservableCollection<object> { Channel(5) })).Object;

            Assert.Equal(expected, Protocol(type).Parse(device, reply));
        }

        [Fact]
        public void AnUnknownProtocolTypeThrows()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => Protocol((OutputProtocolType)99));
        }

        [Theory]
        [InlineData(OutputProtocolType.Mux10, "I", MessageType.MinorInformation, 0)]
        [InlineData(OutputProtocolType.Mux10, "!", MessageType.MajorInformation, 0)]
        [InlineData(OutputProtocolType.Mux10, "B", MessageType.GetMeasurementsOfFirstTwoChannels, 0)]
        [InlineData(OutputProtocolType.Mux10, "D3", MessageType.DisableChannel, 3)]
        [InlineData(OutputProtocolType.Mux10, "D0", MessageType.DisableAllChannels, 0)]
        [InlineData(OutputProtocolType.Mux10, "E3", MessageType.EnableChannel, 3)]
        [InlineData(OutputProtocolType.Mux10, "E0", MessageType.EnableAllChannels, 0)]
        [InlineData(OutputProtocolType.Mux10, "4", MessageType.GetMeasurement, 4)]
        [InlineData(OutputProtocolType.Mux10, "0", MessageType.GetAllMeasurements, 0)]
        [InlineData(OutputProtocolType.Mux10, "DX", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.Mux10, "X", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.Mux10, "D12", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.Mux50, "I", MessageType.MinorInformation, 0)]
        [InlineData(OutputProtocolType.Mux50, "O", MessageType.DisableLoadButton, 0)]
        [InlineData(OutputProtocolType.Mux50, "L", MessageType.EnableLoadButton, 0)]
        [InlineData(OutputProtocolType.Mux50, "\u0003", MessageType.Reset, 0)]
        [InlineData(OutputProtocolType.Mux50, "D12", MessageType.DisableChannel, 12)]
        [InlineData(OutputProtocolType.Mux50, "d0", MessageType.DisableAllChannels, 0)]
        [InlineData(OutputProtocolType.Mux50, "E05", MessageType.EnableChannel, 5)]
        [InlineData(OutputProtocolType.Mux50, "E0", MessageType.EnableAllChannels, 0)]
        [InlineData(OutputProtocolType.Mux50, "12", MessageType.GetMeasurement, 12)]
        [InlineData(OutputProtocolType.Mux50, "0", MessageType.GetAllMeasurements, 0)]
        [InlineData(OutputProtocolType.Mux50, "DX", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.Mux50, "ABC", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.EuroMux, "I", MessageType.MajorInformation, 0)]
        [InlineData(OutputProtocolType.EuroMux, "i", MessageType.MinorInformation, 0)]
        [InlineData(OutputProtocolType.EuroMux, "D00", MessageType.DisableAllChannels, 0)]
        [InlineData(OutputProtocolType.EuroMux, "E00", MessageType.EnableAllChannels, 0)]
        [InlineData(OutputProtocolType.EuroMux, "00", MessageType.GetAllMeasurements, 0)]
        [InlineData(OutputProtocolType.EuroMux, "D12", MessageType.DisableChannel, 12)]
        [InlineData(OutputProtocolType.EuroMux, "E07", MessageType.EnableChannel, 7)]
        [InlineData(OutputProtocolType.EuroMux, "15", MessageType.GetMeasurement, 15)]
        [InlineData(OutputProtocolType.EuroMux, "O", MessageType.DisableLoadButton, 0)]
        [InlineData(OutputProtocolType.EuroMux, "L", MessageType.EnableLoadButton, 0)]
        [InlineData(OutputProtocolType.EuroMux, "\u0003", MessageType.Reset, 0)]
        [InlineData(OutputProtocolType.EuroMux, "F", MessageType.FootSwitchCheck, 0)]
        [InlineData(OutputProtocolType.EuroMux, "EXY", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.EuroMux, "E-5", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.EuroMux, "xyz", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.Dmx16, "I", MessageType.MinorInformation, 0)]
        [InlineData(OutputProtocolType.Dmx16, "O", MessageType.DisableLoadButton, 0)]
        [InlineData(OutputProtocolType.Dmx16, "L", MessageType.EnableLoadButton, 0)]
        [InlineData(OutputProtocolType.Dmx16, "\u0003", MessageType.Reset, 0)]
        [InlineData(OutputProtocolType.Dmx16, "D12", MessageType.DisableChannel, 12)]
        [InlineData(OutputProtocolType.Dmx16, "D0", MessageType.DisableAllChannels, 0)]
        [InlineData(OutputProtocolType.Dmx16, "e3", MessageType.EnableChannel, 3)]
        [InlineData(OutputProtocolType.Dmx16, "E00", MessageType.EnableAllChannels, 0)]
        [InlineData(OutputProtocolType.Dmx16, "16", MessageType.GetMeasurement, 16)]
        [InlineData(OutputProtocolType.Dmx16, "0", MessageType.GetAllMeasurements, 0)]
        [InlineData(OutputProtocolType.Dmx16, "X", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.Dmx16, "ABC", MessageType.UnknownMessage, 0)]
        [InlineData(OutputProtocolType.Dmx16, "-5", null, 0)]
        public void HostCommandsRaiseTheirMessage(OutputProtocolType type, string command, MessageType? expected, int channel)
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
    }
}
