/*
 * Describes one probe attached to a base slot and gets its fixed identity from the device at
 * construction. The constructor runs a different property query depending on the parent's
 * BaseType: a wired query for BPX44, and a wireless query plus an RF channel list for TWIN_PROBE.
 * Any other type sets no properties, and a failed query can also leave ID null, which the parent's
 * AddProbe treats as a reason to discard the probe. Live values such as mode, status, measured
 * value and battery level are queried through the parent's serial number and the slot's string
 * form on every read. The setters send commands the same way.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZalroLio.CM
{
    public class Probe
    {
        public Probe(BPWX parent, SLOTS slot)
        {
            BaseParent = parent;
            Slot = slot;
            // Created before the type switch, so RFChannels is an empty list, never null, even
            // when a query fails or the base is not TWIN_PROBE.
            RFChannels = new List<int>();

            // TWIN_CAP and UNKNOWN have no case here, so such probes keep null strings and zero
            // numbers.
            switch (BaseParent.BaseType)
            {
                case BASE.BPX44:
                    #region BPX44

                    {
                        StringBuilder strWireProbeProductNumber = new StringBuilder(32);
                        StringBuilder strTESAProductNumber = new StringBuilder(32);
                        StringBuilder strTESADATECode = new StringBuilder(32);
                        StringBuilder strTESASalesReference = new StringBuilder(32);

                        short sTESA_MounthCounted = 0;
                        short sTESA_SerialNumber = 0;
                        short sTESA_ReleaseNumber = 0;

                        // Starts at 1 so HalfRange has that value if the call leaves it unset.
                        int nHalfRange = 1;

                        // On failure the constructor returns with ID still null, and the parent's
                        // AddProbe then discards this probe.
                        if (!TULApi.TUL_WiredProbeGetProperties(BaseParent.SerialNumber, Conversions.SlotToString(Slot), strWireProbeProductNumber, strWireProbeProductNumber.Capacity, strTESAProductNumber, strTESAProductNumber.Capacity,
                                                                                             strTESADATECode, strTESADATECode.Capacity, strTESASalesReference, strTESASalesReference.Capacity,
                                                                                             ref sTESA_MounthCounted, ref sTESA_SerialNumber, ref sTESA_ReleaseNumber, ref nHalfRange))
                            return;

                        ProbeType = strWireProbeProductNumber.ToString();
                        TESAProductNumber = strTESAProductNumber.ToString();
                        MounthCounted = sTESA_MounthCounted;
                        SerialNumber = sTESA_SerialNumber;
                        DateCode = strTESADATECode.ToString();
                        ReleaseNumber = sTESA_ReleaseNumber;
                        SalesReference = strTESASalesReference.ToString();
                        HalfRange = nHalfRange;

                        // The ID joins DateCode, SerialNumber padded to at least four digits, and
                        // ReleaseNumber padded to at least two. For example, DateCode "AB", serial
                        // 37 and release 5 give "AB003705".
                        ID = DateCode + SerialNumber.ToString("d4") + ReleaseNumber.ToString("d2");
                    }

                    #endregion
                    break;

                case BASE.TWIN_PROBE:
                    #region TWIN_PROBE

                    {
                        StringBuilder strWireProbeProductNumber = new StringBuilder(32);
                        StringBuilder strProbeRWsn = new StringBuilder(32);
                        StringBuilder strTESAProductNumber = new StringBuilder(32);
                        StringBuilder strTESADATECode = new StringBuilder(32);
                        StringBuilder strTESASalesReference = new StringBuilder(32);

                        StringBuilder strModule = new StringBuilder(32);
                        StringBuilder strSensor = new StringBuilder(32);

                        short nTESA_MounthCounted = 0;
                        short nTESA_SerialNumber = 0;
                        short nTESA_ReleaseNumber = 0;

                        int nHalfRange = 1;

                        // Unlike the wired branch, a failed property query does not return. The
                        // channel list is still requested, but ID stays null, so the parent
                        // discards the probe anyway.
                        if (TULApi.TUL_WirelessProbeGetProperties(BaseParent.SerialNumber, Conversions.SlotToString(Slot), strProbeRWsn, strProbeRWsn.Capacity,
                                                                                             strWireProbeProductNumber, strWireProbeProductNumber.Capacity,
                                                                                             strTESAProductNumber, strTESAProductNumber.Capacity,
                                                                                             strTESADATECode, strTESADATECode.Capacity, strTESASalesReference, strTESASalesReference.Capacity,
                                                                                             ref nTESA_MounthCounted, ref nTESA_SerialNumber, ref nTESA_ReleaseNumber,
                                                                                             strModule, strModule.Capacity, strSensor, strSensor.Capacity, ref nHalfRange))
                        {
                            // For wireless probes the ID is the serial string returned by the
                            // query, not one composed from its parts.
                            ID = strProbeRWsn.ToString();
                            ProbeType = strWireProbeProductNumber.ToString();
                            TESAProductNumber = strTESAProductNumber.ToString();
                            MounthCounted = nTESA_MounthCounted;
                            SerialNumber = nTESA_SerialNumber;
                            DateCode = strTESADATECode.ToString();
                            ReleaseNumber = nTESA_ReleaseNumber;
                            SalesReference = strTESASalesReference.ToString();
                            RF_Module = strModule.ToString();
                            DS_Sensor = strSensor.ToString();
                            HalfRange = nHalfRange;
                        }

                        StringBuilder strChannelList = new StringBuilder(32);
                        // If the channel list cannot be read, RFChannels stays empty while the
                        // properties read above remain set.
                        if (!TULApi.TUL_WirelessGetRFChannelList(BaseParent.SerialNumber, Conversions.SlotToString(Slot), strChannelList, strChannelList.Capacity))
                            return;

                        string strChannel = strChannelList.ToString();
                        char[] delimeterPattern = { ';' };
                        // Entries are separated by ';' and empty ones are dropped. For example,
                        // "11;15;;20" gives [11, 15, 20]. int.Parse throws FormatException on any
                        // entry that is not an integer, which aborts the constructor.
                        var splittedEntries = strChannel.Split(delimeterPattern, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var entry in splittedEntries)
                            RFChannels.Add(int.Parse(entry));
                    }

                    #endregion
                    break;
            }
        }

        #region Properties

        public string ID { get; }

        public SLOTS Slot { get; }

        public BPWX BaseParent { get; }

        public string ProbeType { get; }

        /// <summary>
        /// Set in the constructor, but the internal setter also lets code in this assembly change
        /// it later.
        /// </summary>
        public string TESAProductNumber { get; internal set; }

        public short MounthCounted { get; }

        public short SerialNumber { get; }

        public string DateCode { get; }

        public short ReleaseNumber { get; }

        public string SalesReference { get; }

        public string RF_Module { get; }

        public string DS_Sensor { get; }

        /// <summary>
        /// The public setter, and SetRFChannelList's assignment, can replace the list with one the
        /// caller still holds.
        /// </summary>
        public List<int> RFChannels { get; set; }

        public WS_MODE ProbeMode
        {
            get
            {
                TULApi.ProbeMode retour = TULApi.ProbeMode.MODE_OFF;
                // A failed call or an unmapped mode returns DS_SLOW_ACQUISITION. Callers cannot
                // tell that case from a real slow-acquisition mode.
                if (TULApi.TUL_WirelessProbeGetMode(BaseParent.SerialNumber, Conversions.SlotToString(Slot), ref retour))
                {
                    switch (retour)
                    {
                        case TULApi.ProbeMode.MODE_OFF: return WS_MODE.OFF;
                        case TULApi.ProbeMode.MODE_DS_STANDBY: return WS_MODE.DS_STANDBY;
                        case TULApi.ProbeMode.MODE_DS_SLOW_ACQUISITION: return WS_MODE.DS_SLOW_ACQUISITION;
                        case TULApi.ProbeMode.MODE_DS_FAST_ACQUISITION: return WS_MODE.DS_FAST_ACQUISITION;
                    }
                }
                return WS_MODE.DS_SLOW_ACQUISITION;
            }
        }

        public WS_STATUS ProbeStatus
        {
            get
            {
                TULApi.ProbeStatus retour = TULApi.ProbeStatus.TUL_DETACHED;
                // A failed call or an unmapped status returns DETACHED.
                if( TULApi.TUL_WirelessProbeGetStatus(BaseParent.SerialNumber, Conversions.SlotToString(Slot), ref retour))
                {
                    switch (retour)
                    {
                        case TULApi.ProbeStatus.TUL_ATTACHED: return WS_STATUS.ATTACHED;
                        case TULApi.ProbeStatus.TUL_DETACHED: return WS_STATUS.DETACHED;
                        case TULApi.ProbeStatus.TUL_ASSOCIATED: return WS_STATUS.ASSOCIATED;
                        case TULApi.ProbeStatus.TUL_DISASSOCIATED: return WS_STATUS.DISASSOCIATED;
                    }
                }
                return WS_STATUS.DETACHED;
            }
        }

        public int Value
        {
            get
            {
                int value = 0;
                // The call's success is not checked, so a failed read returns 0.
                TULApi.TUL_MeasureGetValue(BaseParent.SerialNumber, Conversions.SlotToString(Slot), ref value);
                return value;
            }
        }

        public long HalfRange { get; internal set; }

        public int BatteryLevelValue
        {
            get
            {
                int pnValue = 0;
                // As with Value, the result is ignored and 0 is returned if the call writes
                // nothing.
                TULApi.TUL_WirelessGetBatteryLevel(BaseParent.SerialNumber, Conversions.SlotToString(Slot), ref pnValue);
                return pnValue;
            }
        }

        public int BeaconLost
        {
            get
            {
                int DataFrameReceivedCounter = 0;
                int nBeaconMissCounter = 0;
                int nBeaconResyncCounter = 0;

                // The data-frame and resync counters are read only because the call requires them,
                // and they are discarded.
                TULApi.TUL_WirelessGetStatisticSinceAttach(BaseParent.SerialNumber, Conversions.SlotToString(Slot), ref DataFrameReceivedCounter, ref nBeaconMissCounter, ref nBeaconResyncCounter);
                //BEACONLOST value is the number of sinceAttach Beacon Missed stat
                return nBeaconMissCounter;
            }
        }

        #endregion

        #region Methods

        public bool SetMode(WS_MODE mode)
        {
            // Only the four mapped modes reach the device; any other value returns false without a
            // call.
            switch (mode)
            {
                case WS_MODE.OFF: return TULApi.TUL_WirelessProbeSetMode(BaseParent.SerialNumber, Conversions.SlotToString(Slot), TULApi.ProbeMode.MODE_OFF);
                case WS_MODE.DS_STANDBY: return TULApi.TUL_WirelessProbeSetMode(BaseParent.SerialNumber, Conversions.SlotToString(Slot), TULApi.ProbeMode.MODE_DS_STANDBY);
                case WS_MODE.DS_SLOW_ACQUISITION: return TULApi.TUL_WirelessProbeSetMode(BaseParent.SerialNumber, Conversions.SlotToString(Slot), TULApi.ProbeMode.MODE_DS_SLOW_ACQUISITION);
                case WS_MODE.DS_FAST_ACQUISITION: return TULApi.TUL_WirelessProbeSetMode(BaseParent.SerialNumber, Conversions.SlotToString(Slot), TULApi.ProbeMode.MODE_DS_FAST_ACQUISITION);
                default: return false;
            }
        }

        public bool SetStatus(WS_STATUS status)
        {
            // Only ASSOCIATED and DISASSOCIATED can be sent. ATTACHED, DETACHED or any other value
            // returns false without a device call.
            switch (status)
            {
                case WS_STATUS.ASSOCIATED: return TULApi.TUL_WirelessProbeSetStatus(BaseParent.SerialNumber, Conversions.SlotToString(Slot), TULApi.ProbeStatus.TUL_ASSOCIATED);
                case WS_STATUS.DISASSOCIATED: return TULApi.TUL_WirelessProbeSetStatus(BaseParent.SerialNumber, Conversions.SlotToString(Slot), TULApi.ProbeStatus.TUL_DISASSOCIATED);
                default: return false;
            }
        }

        public bool GetStatisticSinceAttach(ref int nDataFrameReceivedCounter, ref int nBeaconMissCounter, ref int nBeaconResyncCounter)
        {
            // The three counters are written into the caller's variables, and the return value is
            // the call's success flag.
            return TULApi.TUL_WirelessGetStatisticSinceAttach(BaseParent.SerialNumber, Conversions.SlotToString(Slot), ref nDataFrameReceivedCounter, ref nBeaconMissCounter, ref nBeaconResyncCounter);
        }

        public bool GetStatisticPowerOn(ref int nDataFrameReceivedCounter, ref int nBeaconMissCounter, ref int nBeaconResyncCounter, ref int nDeconnectionByBeaconLostCounter, ref int nDeconnectionByDetachCounter)
        {
            // Same pattern as GetStatisticSinceAttach, with two more counters for disconnections.
            return TULApi.TUL_WirelessGetStatisticSincePowerOn(BaseParent.SerialNumber, Conversions.SlotToString(Slot), ref nDataFrameReceivedCounter, ref nBeaconMissCounter, ref nBeaconResyncCounter, ref nDeconnectionByBeaconLostCounter, ref nDeconnectionByDetachCounter);
        }

        public bool SetRFChannelList(List<int> channelList)
        {
            StringBuilder sb = new StringBuilder();
            // Joins the channels with ';' and no trailing separator, so [11, 15, 20] becomes
            // "11;15;20" and an empty list sends "". This is the same format the constructor
            // parses.
            foreach (var channel in channelList)
            {
                if (sb.Length > 0)
                    sb.Append(';');
                sb.Append(channel.ToString());
            }

            if (!TULApi.TUL_WirelessSetRFChannelList(BaseParent.SerialNumber, Conversions.SlotToString(Slot), sb.ToString())) return false;

            // RFChannels is updated only after the device accepts the list. It then holds the
            // caller's list object itself, so later changes the caller makes to that list show up
            // here.
            RFChannels = channelList;
            return true;
        }

        public bool Detach()
        {
            // Only sends the detach command. The probe stays in the parent's list until
            // RemoveProbe is called for its slot.
            return TULApi.TUL_WirelessDetach(BaseParent.SerialNumber, Conversions.SlotToString(Slot));
        }

        #endregion
    }
}
