namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FennoLin.VMux.Core.Enums;
    using FennoLin.VMux.Protocols.Garant;
    using FennoLin.VMux.Protocols.Garant.Events;
    using FennoLin.VMux.Protocols.Hct;
    using FennoLin.VMux.Protocols.Hct.Events;
    using FennoLin.VMux.Protocols.HctDcDg;
    using FennoLin.VMux.Protocols.HctDcDg.Events;
    using FennoLin.VMux.Protocols.Mitutoyo;
    using FennoLin.VMux.Protocols.Sylvac;
    using FennoLin.VMux.Protocols.Testo;
    using FennoLin.VMux.Protocols.Testo.Events;
    using Xunit;

    /// <summary>
    /// The device protocol parsers.
    /// </summary>
    public class ProtocolTests
    {
        private const byte Request = 0, Response = 3, Publish = 4, BadFlag = 9;

        // HCT frame: 4-byte address, 2-byte data length, flag, data.
        private static byte[] Frame(int address, byte flag, params byte[] data)
        {
            return BitConverter.GetBytes(address).Concat(BitConverter.GetBytes((short)data.Length)).Append(flag).Concat(data).ToArray();
        }

        private static byte[] F(float value) => BitConverter.GetBytes(value);

        private static List<T> Collect<T>(Action<EventHandler<T>> subscribe)
        {
            var events = new List<T>();
            subscribe((s, e) => events.Add(e));
            return events;
        }

        [Theory]
        [InlineData(0x0100, new byte[] { 1, 2, 5 }, "01.02.05")]
        [InlineData(0x0504, new byte[] { 7, 0 }, "0007")]
        [InlineData(0x240C, new byte[] { 0, 0, 0x48, 0x41 }, "12.5")]
        [InlineData(0x2414, new byte[] { 0, 0, 0xB4, 0x42 }, "90")]
        public void HctFrameRaisesItsTypedEvent(int address, byte[] data, string expected)
        {
            var parser = new HctProtocolParser();
            var events = Collect<HctMainEventArgs>(h => parser.HctMainEvent += h);

            ((HctProtocolMainParser)parser).Parse(Frame(address, Publish, data));

            object value = events.Single() switch
            {
                DeviceHwVersionEventArgs e => e.DeviceHardWareVersion,
                MeasureCasePasswordEventArgs e => e.Password,
                MeasurementResultDataPeakTorqueInSelectedUnitEventArgs e => e.Value,
                MeasurementResultDataPeakAngleEventArgs e => e.Value,
                _ => null
            };
            Assert.Equal(expected, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void HctFramesThatCarryNoDataRaiseNothingAndAnUnknownFlagThrows()
        {
            var parser = new HctProtocolParser();
            var events = Collect<HctMainEventArgs>(h => parser.HctMainEvent += h);

            parser.Parse(new byte[] { 0, 1, 0, 0, 3, 0 });
            parser.Parse(Frame(0x0100, Request));
            parser.Parse(new byte[] { 0, 1, 0, 0, 9, 0, Response, 1 });

            Assert.Empty(events);
            Assert.Throws<ArgumentNullException>(() => parser.Parse(null));
            Assert.Throws<ArgumentOutOfRangeException>(() => parser.Parse(Frame(0x0100, BadFlag, 1, 2, 3)));
        }

        [Fact]
        public void HctDcDgMeasurementFrameRaisesTheMeasurementResult()
        {
            var parser = new HctProtocolDcDgParser();
            var events = Collect<HctMainDcDgEventArgs>(h => parser.HctMainEvent += h);
            byte[] result = new byte[] { 1, 0, 5, 0, 0, 0, 2, 0 }.Concat(BitConverter.GetBytes(12345)).ToArray();

            ((HctProtocolMainParser)parser).Parse(Frame(0x2400, Publish, result));
            parser.Parse(Frame(0x2000, Response, 5));
            parser.Parse(Frame(0x0000, Response, 2, 0, 4, 1, 3, 0));

            Assert.Equal(12345, Assert.IsType<DeviceMeasurementResultEventArgs>(events[0]).Measurement);
            Assert.Equal(Protocols.Hct.Enums.MeasurementUnit.mm, Assert.IsType<DeviceMeasurementConfigurationEventArgs>(events[1]).MeasurementUnit);
            var info = Assert.IsType<Protocols.HctDcDg.Events.DeviceInformationEventArgs>(events[2]);
            Assert.Equal((Protocols.Hct.Enums.DeviceClassType.Caliper, Protocols.Hct.Enums.DeviceSubType.PriralorPlus, "3"),
                (info.DeviceClassId, info.DeviceSubTypeId, info.ProtocolVersion));
        }

        [Theory]
        [InlineData(0x2401, Publish)]
        [InlineData(0x7777, Publish)]
        [InlineData(0x2400, Request)]
        [InlineData(0x2400, BadFlag)]
        public void HctDcDgSilentAddressesUnknownAddressesAndOtherFlagsRaiseNothing(int address, byte flag)
        {
            var parser = new HctProtocolDcDgParser();
            var events = Collect<HctMainDcDgEventArgs>(h => parser.HctMainEvent += h);

            parser.Parse(Frame(address, flag, new byte[12]));
            parser.Parse(new byte[6]);

            Assert.Empty(events);
        }

        [Fact]
        public void GarantBlocksRaiseTheirEvents()
        {
            var parser = new GarantProtocolParser();
            var events = Collect<GarantMainEventArgs>(h => parser.GarantMainEvent += h);
            byte[] block = F(1.5f).Concat(F(12.5f)).Concat(F(30f)).Concat(F(45f)).Append((byte)1).ToArray();
            byte[] info = new byte[] { 2, 0, 0, 0, 0, 0, 1, 3, 0 }.Concat(BitConverter.GetBytes(1000)).Concat(BitConverter.GetBytes(7)).ToArray();

            ((HctProtocolMainParser)parser).Parse(Frame(0xB00, Publish, block));
            parser.Parse(Frame(0x508, Publish, 1));
            parser.Parse(Frame(0x800, Response, 1, 80, 0, 0, 0));
            parser.Parse(Frame(0x00, Response, info));

            var measurement = Assert.IsType<MeasurementDataBlockEventArgs>(events[0]);
            Assert.Equal((1.5, 12.5, 30.0, 45.0, true), (measurement.ActualTorque, measurement.PeakTorque, measurement.TighteningAngle, measurement.PeakAngle, measurement.IsOk));
            Assert.True(Assert.IsType<AdConfigActiveOnDeviceEventArgs>(events[1]).IsConfigOnToolOpen);
            Assert.Equal(80, Assert.IsType<DeviceStatusEventArgs>(events[2]).BatteryLevel);
            var device = Assert.IsType<Protocols.Garant.Events.DeviceInformationEventArgs>(events[3]);
            Assert.Equal((3, 1000, 7), (device.ProtocolVersion, device.LifeTimeCounter, device.OverloadCounter));
        }

        [Fact]
        public void GarantRequestsUnknownAddressesAndShortFramesRaiseNothing()
        {
            var parser = new GarantProtocolParser();
            var events = Collect<GarantMainEventArgs>(h => parser.GarantMainEvent += h);

            parser.Parse(Frame(0xB00, Request));
            parser.Parse(Frame(0xB04, Publish, 1, 2, 3, 4));
            parser.Parse(Frame(0xB00, BadFlag, 1));
            parser.Parse(new byte[] { 0, 0xB, 0 });
            parser.Parse(Frame(0xB00, Publish, 1, 2));

            Assert.False(Assert.IsType<MeasurementDataBlockEventArgs>(events.Single()).IsWholeMessage);
            Assert.Throws<ArgumentNullException>(() => parser.Parse(null));
        }

        [Theory]
        [InlineData(0x03, 12345, Unit.Millimeter, 12.345)]
        [InlineData(0x14, -5000, Unit.Inch, -0.5)]
        public void MitutoyoBytesGiveValueUnitAndDecimals(byte unitAndDecimals, int raw, Unit unit, double value)
        {
            var parser = new MitutoyoProtocolParser();
            var events = Collect<MitutoyoMainEventArgs>(h => parser.MitutoyoMainEvent += h);

            parser.Parse(new byte[] { 0, 5, unitAndDecimals }.Concat(BitConverter.GetBytes(raw)).ToArray());
            parser.Parse(new byte[] { 0, 6, 3, 0, 0, 0 });

            var e = Assert.IsType<MitutoyoMeasurementEventArgs>(events.Single());
            Assert.Equal((unit, unitAndDecimals & 0x0F, 5, value), (e.Unit, e.DecimalPoint, e.Sequence, e.Measurement));
        }

        [Fact]
        public void TestoPayloadGivesTheTemperatureAlsoWhenSplitOverTwoChunks()
        {
            var parser = new TestoProtocolParser();
            var events = Collect<TestoMainEventArgs>(h => parser.TestoMainEvent += h);
            byte[] data = new byte[] { 4, 0, 0, 0, (byte)'T', (byte)'e', (byte)'m', (byte)'p' }.Concat(F(21.5f)).ToArray();
            byte[] frame = new byte[] { 0x10, 0, (byte)data.Length, 0, 0, 0, 0x06, 0xE1 }.Concat(data).ToArray();

            parser.Parse(frame);
            parser.Parse(frame.Take(14).ToArray());
            Assert.Single(events);
            parser.Parse(frame.Skip(14).ToArray());
            parser.Parse(new byte[] { 0x10, 0, 0 });

            Assert.Equal(2, events.Count);
            Assert.All(events, e => Assert.Equal((21.5, "Temp"), (((TestoTemperatureEventArgs)e).Value, ((TestoTemperatureEventArgs)e).Description)));
        }

        [Theory]
        [InlineData(0x1300, 3)]
        [InlineData(0x2300, 5)]
        [InlineData(0x4200, 4)]
        [InlineData(0x2500, 5)]
        [InlineData(0x1000, 0)]
        public void SylvacLiveParameterGivesDecimalPlaces(int parameter, int decimals)
        {
            Assert.Equal(decimals, new SylvacLiveParameter((ushort)parameter).GetDecimalPlaces());
        }

        [Fact]
        public void MeasureModeAndEcoModeShowTheirResourceText()
        {
            var mode = Protocols.Hct.Enums.MeasureMode.AngleWithTorqueSupervision;

            Assert.Equal("Angle with torque supervision", System.ComponentModel.TypeDescriptor.GetConverter(mode).ConvertToString(mode));
            Assert.Equal("Yes", System.ComponentModel.TypeDescriptor.GetConverter(Protocols.Globals.EcoMode.Yes).ConvertToString(Protocols.Globals.EcoMode.Yes));
        }
    }
}
