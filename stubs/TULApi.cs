// Stand-in for the TESA TUL native library (TULApi): no base station attached; queries find nothing, commands succeed.
using System;
using System.Text;

namespace ZalroLio
{
    /// <summary>
    /// The TUL library calls ZalroLio makes; no base station answers.
    /// </summary>
    public static class TULApi
    {
        /// <summary>
        /// Receives an event of the library with its values.
        /// </summary>
        public delegate void CommunicationEventDelegate(int nEvent, int nCount, IntPtr nzValues);

        /// <summary>
        /// How a base accepts probes.
        /// </summary>
        public enum AttachOption { TUL_ATTACH_REJECT_DISASSOCIATED_WS, TUL_ATTACH_ACCEPT_DISASSOCIATED_WS }
        /// <summary>
        /// Base station types.
        /// </summary>
        public enum BaseType { TUL_BASE_UNKNOWN, BP1000, Twin }
        /// <summary>
        /// The events the library sends to its callback.
        /// </summary>
        public enum EventId
        {
            TUL_EVENT_BOX_ADDED, TUL_EVENT_BOX_REMOVED, TUL_EVENT_SYNC_START, TUL_EVENT_SYNC_END, TUL_EVENT_SYNC_FAILED,
            TUL_EVENT_IND_INPUT, TUL_EVENT_MEASURED_VALUE, TUL_EVENT_BATTERY_LOW, TUL_EVENT_TIMEOUT, TUL_EVENT_ERROR,
            TUL_EVENT_PROBE_ADDED, TUL_EVENT_PROBE_REMOVED, TUL_EVENT_CAP_ADDED, TUL_EVENT_CAP_REMOVED, TUL_EVENT_CAP_DATA
        }
        public enum INT_EXT__MODE { TUL_INT, TUL_EXT }
        public enum MEASURE_MODE { TUL_STATIC, TUL_DYN_AVG, TUL_DYN_MAX, TUL_DYN_MIN, TUL_DYN_RNG, TUL_DC_OUTPUT }
        /// <summary>
        /// Special measure counts.
        /// </summary>
        public enum MeasureSpecialValue { TUL_STOP_MEASURING, TUL_DO_MEASURE_ONCE, TUL_DO_MEASURES_FOREVER }
        /// <summary>
        /// A base's measure state.
        /// </summary>
        public enum MeasureState { TUL_IDLE_MEASURE, TUL_STOP_MEASURE, TUL_MEASURING }
        /// <summary>
        /// A wireless probe's mode.
        /// </summary>
        public enum ProbeMode { MODE_OFF, MODE_DS_STANDBY, MODE_DS_SLOW_ACQUISITION, MODE_DS_FAST_ACQUISITION }
        /// <summary>
        /// A wireless probe's status.
        /// </summary>
        public enum ProbeStatus { TUL_ATTACHED, TUL_DETACHED, TUL_ASSOCIATED, TUL_DISASSOCIATED }
        public enum RANGE_VALUES { TUL_2MM_RANGE, TUL_02MM_RANGE, TUL_PROBE_SUPPLY_OSC, TUL_PROBE_SUPPLY_LESS_OSC, TUL_NO_CHANGE }
        public enum STANDALONE_MODE { TUL_DISABLED, TUL_ENABLED }

        // The callback TUL_Init registered: the library sends its events (strings as IntPtr) through it.
        public static CommunicationEventDelegate Callback { get; private set; }

        // The id a cap reports to TUL_WirelessCapGetProperties; null: no cap answers.
        public static string CapId { get; set; }

        public static bool TUL_Init(CommunicationEventDelegate callback, string logPath)
        {
            Callback = callback;
            return true;
        }

        public static bool TUL_Close() => true;
        public static bool TUL_BPWXSetDefaultTwinMode(BaseType baseType) => true;
        public static bool TUL_AcceptDisassociatedProbes(bool accept) => true;
        public static bool TUL_SearchBaseResume() => true;
        public static bool TUL_SearchBasePause() => true;

        public static bool TUL_ConfigGetCount(ref int count)
        {
            count = 0;
            return true;
        }

        public static bool TUL_ConfigGet(int index, StringBuilder serial, int serialSize, ref int idNumber, ref int channelNumber, ref BaseType baseType,
            ref byte dmss0, ref byte dmss1, ref byte dmss2, ref byte dmss3, ref byte dmss4, ref byte dmss5, ref byte dmss6, ref byte dmss7) => false;
        public static bool TUL_ConfigSet(string serial, int idNumber, int channelNumber, BaseType baseType,
            byte dmss0, byte dmss1, byte dmss2, byte dmss3, byte dmss4, byte dmss5, byte dmss6, byte dmss7) => true;

        public static bool TUL_MeasureAllocTable(int count, string[] serials) => true;
        public static bool TUL_MeasureFreeTable(int count, string[] serials) => true;
        public static bool TUL_MeasureSynchronous(int count, string[] serials, MeasureSpecialValue specialValue, uint period, uint delay, bool waitAck) => true;
        public static bool TUL_MeasureStartIdle(string serial) => true;
        public static bool TUL_MeasureStopIdle(string serial) => true;
        public static bool TUL_MeasureGetValue(string serial, string slot, ref int value) => false;

        public static bool TUL_BPWXGetProperties(string serial, ref int baseType, ref int releaseNumber, StringBuilder productId, int productIdSize,
            StringBuilder rfVersion, int rfVersionSize) => false;
        public static bool TUL_BPWXGetBaseID(string serial, ref int id) => false;
        public static bool TUL_BPWXSetBaseID(string serial, int id) => true;
        public static bool TUL_BPWXGetMeasureState(string serial, ref MeasureState state) => false;
        public static bool TUL_BPWXGetRFChannel(string serial, ref int channel) => false;
        public static bool TUL_BPWXSetRFChannel(string serial, int channel) => true;
        public static bool TUL_BPWXGetRange(string serial, ref RANGE_VALUES rangeAB, ref RANGE_VALUES rangeCD) => false;
        public static bool TUL_BPWXSetRange(string serial, RANGE_VALUES rangeAB, RANGE_VALUES rangeCD) => true;
        public static bool TUL_BPWXSetOutputs(string serial, byte out1, byte out2, byte out3, byte out4, bool waitAck) => true;
        public static bool TUL_BPWXSetAttachStatus(string serial, AttachOption option) => true;
        public static bool TUL_BPWXSetAutoAdjust(string serial, bool adjust) => true;
        public static bool TUL_BPWXGetTimeValue(string serial, ref uint value) => false;
        public static bool TUL_BPWXSwitchOffAll(string serial) => true;

        public static bool TUL_BPWXGetStandalone(string serial, ref STANDALONE_MODE mode, ref float coefficientA, ref float coefficientB,
            ref float coefficientC, ref float coefficientD, ref int limitPlus, ref int limitMinus, ref int masterDeviation,
            ref RANGE_VALUES rangeAB, ref RANGE_VALUES rangeCD, ref INT_EXT__MODE intExtMode, ref MEASURE_MODE measureMode,
            ref uint interval, ref uint delay) => false;
        public static bool TUL_BPWXSetStandalone(string serial, STANDALONE_MODE mode, float coefficientA, float coefficientB,
            float coefficientC, float coefficientD, int limitPlus, int limitMinus, int masterDeviation,
            RANGE_VALUES rangeAB, RANGE_VALUES rangeCD, INT_EXT__MODE intExtMode, MEASURE_MODE measureMode, uint interval, uint delay) => true;

        public static bool TUL_WiredProbeGetProperties(string serial, string slot, StringBuilder probeNumber, int probeNumberSize,
            StringBuilder productNumber, int productNumberSize, StringBuilder dateCode, int dateCodeSize, StringBuilder salesReference,
            int salesReferenceSize, ref short monthCounted, ref short serialNumber, ref short releaseNumber, ref int halfRange) => false;
        public static bool TUL_WirelessProbeGetProperties(string serial, string slot, StringBuilder rwSerial, int rwSerialSize,
            StringBuilder probeNumber, int probeNumberSize, StringBuilder productNumber, int productNumberSize, StringBuilder dateCode,
            int dateCodeSize, StringBuilder salesReference, int salesReferenceSize, ref short monthCounted, ref short serialNumber,
            ref short releaseNumber, StringBuilder module, int moduleSize, StringBuilder sensor, int sensorSize, ref int halfRange) => false;
        public static bool TUL_WirelessProbeGetMode(string serial, string slot, ref ProbeMode mode) => false;
        public static bool TUL_WirelessProbeSetMode(string serial, string slot, ProbeMode mode) => true;
        public static bool TUL_WirelessProbeGetStatus(string serial, string slot, ref ProbeStatus status) => false;
        public static bool TUL_WirelessProbeSetStatus(string serial, string slot, ProbeStatus status) => true;
        public static bool TUL_WirelessGetRFChannelList(string serial, string slot, StringBuilder channels, int channelsSize) => false;
        public static bool TUL_WirelessSetRFChannelList(string serial, string slot, string channels) => true;
        public static bool TUL_WirelessGetBatteryLevel(string serial, string slot, ref int level) => false;
        public static bool TUL_WirelessGetStatisticSinceAttach(string serial, string slot, ref int frames, ref int beaconMisses, ref int beaconResyncs) => false;
        public static bool TUL_WirelessGetStatisticSincePowerOn(string serial, string slot, ref int frames, ref int beaconMisses, ref int beaconResyncs,
            ref int lostByBeacon, ref int lostByDetach) => false;
        public static bool TUL_WirelessDetach(string serial, string slot) => true;
        public static bool TUL_WirelessCapSendData(string serial, string slot, string data) => true;

        public static bool TUL_WirelessCapGetProperties(string serial, string slot, StringBuilder id, int idSize, StringBuilder address, int addressSize)
        {
            id.Append(CapId);
            return CapId != null;
        }
    }
}
