namespace FennoLin.VMux.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Xunit;
    using ZalroLio;
    using ZalroLio.CM;

    /// <summary>
    /// The TESA base-station library on the TUL stand-in.
    /// </summary>
    public class ZalroLioTests
    {
        private static void Send(TULApi.EventId eventId, params string[] values)
        {
            IntPtr array = Marshal.AllocHGlobal(values.Length * IntPtr.Size);
            var strings = new IntPtr[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                strings[i] = Marshal.StringToHGlobalUni(values[i]);
                Marshal.WriteIntPtr(array, i * IntPtr.Size, strings[i]);
            }
            TULApi.Callback((int)eventId, values.Length, array);
            foreach (IntPtr s in strings)
                Marshal.FreeHGlobal(s);
            Marshal.FreeHGlobal(array);
        }

        [Fact]
        public void LibraryEventsReachTheBaseAndCapListsAndTheCommunicationEvent()
        {
            var manager = new ManageCommunication();
            var events = new List<(EVENT_ID Id, object Data)>();
            manager.Communication += (id, data) => events.Add((id, data));
            manager.Init();
            TULApi.CapId = "T7";

            Send(TULApi.EventId.TUL_EVENT_BOX_ADDED, "BPWX1");
            Send(TULApi.EventId.TUL_EVENT_CAP_ADDED, "BPWX1", "CAP_3");
            Send(TULApi.EventId.TUL_EVENT_CAP_DATA, "BPWX1", "CAP_3", "-1.25");
            Send(TULApi.EventId.TUL_EVENT_CAP_REMOVED, "BPWX1", "CAP_3");
            Send(TULApi.EventId.TUL_EVENT_CAP_DATA, "BPWX1", "CAP_3", "2.5");

            Assert.Equal("BPWX1", Assert.Single(manager.ListBPWX).SerialNumber);
            Assert.Equal((EVENT_ID.BOX_ADDED, (object)"BPWX1"), (events[0].Id, ((List<string>)events[0].Data)[0]));
            Assert.Equal(new[] { "BPWX1", "CAP_3" }, (List<string>)events[1].Data);
            var cap = Assert.IsType<Cap>(events[2].Data);
            Assert.Equal((EVENT_ID.CAP_DATA, "T7", "BPWX1", SLOTS.CAP_3, -1.25m), (events[2].Id, cap.Id, cap.ParentSerialNumber, cap.Slot, cap.MeasuredValue));
            Assert.Equal((EVENT_ID.CAP_REMOVED, (object)cap), (events[3].Id, events[3].Data));
            Assert.IsType<List<string>>(events[4].Data);
        }

        [Theory]
        [InlineData(BASE.BPX44, 2, SLOTS.PROBE_C, "C")]
        [InlineData(BASE.TWIN_PROBE, 7, SLOTS.PROBE_7, "PROBE_7")]
        [InlineData(BASE.TWIN_CAP, 47, SLOTS.CAP_47, "CAP_47")]
        [InlineData(BASE.UNKNOWN, 255, SLOTS.ALL_SLOTS, "ALL_SLOTS")]
        public void SlotsConvertBetweenBaseNumbersAndNames(BASE baseType, int number, SLOTS slot, string name)
        {
            Assert.Equal(slot, Conversions.ByteToSlot(baseType, number));
            Assert.Equal(number, Conversions.SlotToByte(slot));
            Assert.Equal(name, Conversions.SlotToString(slot));
            Assert.Equal(slot, Conversions.StringToSlot(name));
        }

        [Theory]
        [InlineData("-1.25", -1.25, Unit.MM, null)]
        [InlineData("in", 0, Unit.INCH, null)]
        [InlineData("T4-0815", 0, Unit.MM, "T4-0815")]
        public void CapMessageSetsValueUnitOrSerial(string message, double value, Unit unit, string serial)
        {
            var cap = new Cap("T7", SLOTS.CAP_0, "BPWX1");
            cap.SetMessage(message);
            Assert.Equal((decimal)value, cap.MeasuredValue);
            Assert.Equal(unit, cap.Unit);
            Assert.Equal(serial, cap.SerialNumber);
        }
    }
}
