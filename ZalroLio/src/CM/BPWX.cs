/*
 * Wraps one base unit, addressed by its serial number, on top of the TULApi calls. Most members
 * pass SerialNumber straight through and translate between this library's enums and the TULApi
 * ones. The constructor reads the fixed properties once through UpdateProperties, and the BaseType
 * set there decides which query a Probe runs when AddProbe builds one for a slot. AddProbe and
 * RemoveProbe keep listProbe in step with the slots, and every access to that list goes through
 * locker, so lookups and slot callbacks never touch it at the same time. Live values such as
 * BaseID, MeasureState and RFChannel are queried from the device on every read, never cached.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZalroLio.CM
{
    public class BPWX
    {
        #region Constructor

        public BPWX(string serialNumber)
        {
            // BaseType starts as UNKNOWN and keeps that value if UpdateProperties fails or gets an
            // unmapped code. With UNKNOWN, Probe's constructor matches no case and leaves ID null,
            // so AddProbe drops every probe for this base.
            BaseType = BASE.UNKNOWN;
            SerialNumber = serialNumber;
            UpdateProperties();
        }

        #endregion

        #region Properties

        public List<Probe> ListProbe
        {
            get
            {
                lock (locker)
                {
                    // Hands back a snapshot taken under the lock, so a caller can enumerate it
                    // while AddProbe or RemoveProbe change the real list. Adding to or removing
                    // from the snapshot has no effect on the base, but the Probe objects in it are
                    // shared.
                    return new List<Probe>(listProbe);
                }
            }
        }

        private readonly List<Probe> listProbe = new List<Probe>();
        private readonly object locker = new object();

        public BASE BaseType { get; private set; }

        public string SerialNumber { get; }

        public int BaseID
        {
            get
            {
                // The call's success flag is ignored, so a failed read returns whatever id holds
                // afterwards, starting from 0.
                int id = 0;
                TULApi.TUL_BPWXGetBaseID(SerialNumber, ref id);
                return id;
            }
        }

        public MEASURE_STATE MeasureState
        {
            get
            {
                TULApi.MeasureState retour = TULApi.MeasureState.TUL_IDLE_MEASURE;
                // A failed call and any state outside the three mapped ones both end at the
                // IDLE_MEASURE fallback, so callers cannot tell a failed read from a truly idle
                // base.
                if (TULApi.TUL_BPWXGetMeasureState(SerialNumber, ref retour))
                {
                    switch (retour)
                    {
                        case TULApi.MeasureState.TUL_IDLE_MEASURE: return MEASURE_STATE.IDLE_MEASURE;
                        case TULApi.MeasureState.TUL_STOP_MEASURE: return MEASURE_STATE.STOP_MEASURE;
                        case TULApi.MeasureState.TUL_MEASURING: return MEASURE_STATE.MEASURING;
                    }
                }
                return MEASURE_STATE.IDLE_MEASURE;
            }
        }

        public int RFChannel
        {
            get
            {
                // As with BaseID, the call's result is not checked, and 0 is the starting value of
                // rf.
                int rf = 0;
                TULApi.TUL_BPWXGetRFChannel(SerialNumber, ref rf);
                return rf;
            }
        }

        public BPX44_RANGE_VALUES BPX44_AB_RangeValue
        {
            get
            {
                TULApi.RANGE_VALUES ab = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
                TULApi.RANGE_VALUES cd = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
                // The range call always reads both channel pairs, and this getter keeps only AB.
                // Only TUL_2MM_RANGE and TUL_02MM_RANGE map, to RANGE_1X and RANGE_10X. A failed
                // call or any other value, such as a supply-oscillator setting, falls through to
                // RANGE_1X.
                if (TULApi.TUL_BPWXGetRange(SerialNumber, ref ab, ref cd))
                {
                    switch (ab)
                    {
                        case TULApi.RANGE_VALUES.TUL_2MM_RANGE: return BPX44_RANGE_VALUES.RANGE_1X;
                        case TULApi.RANGE_VALUES.TUL_02MM_RANGE: return BPX44_RANGE_VALUES.RANGE_10X;
                    }
                }
                return BPX44_RANGE_VALUES.RANGE_1X;
            }
        }

        public BPX44_RANGE_VALUES BPX44_CD_RangeValue
        {
            get
            {
                TULApi.RANGE_VALUES ab = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
                TULApi.RANGE_VALUES cd = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
                // Same query as BPX44_AB_RangeValue, keeping the CD value. Reading both properties
                // therefore makes two device calls.
                if (TULApi.TUL_BPWXGetRange(SerialNumber, ref ab, ref cd))
                {
                    switch (cd)
                    {
                        case TULApi.RANGE_VALUES.TUL_2MM_RANGE: return BPX44_RANGE_VALUES.RANGE_1X;
                        case TULApi.RANGE_VALUES.TUL_02MM_RANGE: return BPX44_RANGE_VALUES.RANGE_10X;
                    }
                }
                return BPX44_RANGE_VALUES.RANGE_1X;
            }
        }

        public int ReleaseVersion { get; private set; }

        public string RFVersion { get; private set; }

        public string ProductCode { get; private set; }

        #endregion

        #region Methods

        public Probe GetProbeById(string id)
        {
            // Linear search under the lock that returns the first match in insertion order, or
            // null when no probe has this ID.
            lock (locker)
            {
                foreach (var probe in listProbe)
                    if (probe.ID == id)
                        return probe;

                return null;
            }
        }

        public Probe GetProbeBySlot(SLOTS slot)
        {
            lock (locker)
            {
                // Returns the earliest-added probe on the slot, or null. AddProbe does not check
                // for an existing probe on the slot, so two entries for one slot resolve to the
                // older one.
                foreach (var probe in listProbe)
                    if (probe.Slot == slot)
                        return probe;

                return null;
            }
        }

        public bool ContainsProbe(string id)
        {
            // GetProbeById takes the same lock again; C# lock (Monitor) is re-entrant for the
            // owning thread, so this nesting does not deadlock.
            lock (locker)
            {
                return GetProbeById(id) != null;
            }
        }

        public void SetBaseID(int id)
        {
            TULApi.TUL_BPWXSetBaseID(SerialNumber, id);
        }

        public bool SetOutputs(byte out1, byte out2, byte out3, byte out4, bool bWaitAck)
        {
            return TULApi.TUL_BPWXSetOutputs(SerialNumber, out1, out2, out3, out4, bWaitAck);
        }

        public void SetAttachStatus(ATTACH_OPTIONS attOpt)
        {
            // Only the two listed options reach the device; any other ATTACH_OPTIONS value returns
            // without a call.
            switch (attOpt)
            {
                case ATTACH_OPTIONS.REJECT_DISASSOCIATED_WS:
                    TULApi.TUL_BPWXSetAttachStatus(SerialNumber, TULApi.AttachOption.TUL_ATTACH_REJECT_DISASSOCIATED_WS);
                    break;

                case ATTACH_OPTIONS.ACCEPT_DISASSOCIATED_WS:
                    TULApi.TUL_BPWXSetAttachStatus(SerialNumber, TULApi.AttachOption.TUL_ATTACH_ACCEPT_DISASSOCIATED_WS);
                    break;
            }
        }

        public void SetAutoAdjust(bool bAdjust)
        {
            TULApi.TUL_BPWXSetAutoAdjust(SerialNumber, bAdjust);
        }

        public bool SetRange(RANGE_VALUES rangeAB, RANGE_VALUES rangeCD)
        {
            // Values not listed, such as NO_CHANGE, keep the TUL_NO_CHANGE default. For example,
            // SetRange(_2MM_RANGE, NO_CHANGE) sends TUL_2MM_RANGE for AB and TUL_NO_CHANGE for CD.
            TULApi.RANGE_VALUES valAB = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
            switch (rangeAB)
            {
                case RANGE_VALUES._2MM_RANGE: valAB = TULApi.RANGE_VALUES.TUL_2MM_RANGE; break;
                case RANGE_VALUES._02MM_RANGE: valAB = TULApi.RANGE_VALUES.TUL_02MM_RANGE; break;
                case RANGE_VALUES.PROBE_SUPPLY_OSC: valAB = TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_OSC; break;
                case RANGE_VALUES.PROBE_SUPPLY_LESS_OSC: valAB = TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_LESS_OSC; break;
            }

            TULApi.RANGE_VALUES valCD = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
            switch (rangeCD)
            {
                case RANGE_VALUES._2MM_RANGE: valCD = TULApi.RANGE_VALUES.TUL_2MM_RANGE; break;
                case RANGE_VALUES._02MM_RANGE: valCD = TULApi.RANGE_VALUES.TUL_02MM_RANGE; break;
                case RANGE_VALUES.PROBE_SUPPLY_OSC: valCD = TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_OSC; break;
                case RANGE_VALUES.PROBE_SUPPLY_LESS_OSC: valCD = TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_LESS_OSC; break;
            }

            return TULApi.TUL_BPWXSetRange(SerialNumber, valAB, valCD);
        }

        public bool GetStandalone(ref StandAloneParams staParam)
        {
            // The caller's object is replaced by a fresh one before the call, so on a false return
            // the caller gets defaults and any numbers the call may already have written, never
            // its previous contents.
            staParam = new StandAloneParams();

            TULApi.STANDALONE_MODE standaloneMode = TULApi.STANDALONE_MODE.TUL_DISABLED;
            TULApi.RANGE_VALUES rangeAb = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
            TULApi.RANGE_VALUES rangeCd = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
            TULApi.INT_EXT__MODE intExtMode = TULApi.INT_EXT__MODE.TUL_INT;
            TULApi.MEASURE_MODE measureMode = TULApi.MEASURE_MODE.TUL_STATIC;

            // The numeric fields are passed by ref directly, which C# allows only for fields, not
            // properties. The enum values come back through locals and are translated below.
            bool retour = TULApi.TUL_BPWXGetStandalone(SerialNumber, ref standaloneMode,
                ref staParam.probecoefficient_a, ref staParam.probecoefficient_b, ref staParam.probecoefficient_c, ref staParam.probecoefficient_d,
                ref staParam.limitplus, ref staParam.limitminus, ref staParam.masterdeviation,
                ref rangeAb, ref rangeCd, ref intExtMode, ref measureMode,
                ref staParam.interval, ref staParam.delay);

            if (!retour) return false;

            // Each switch below covers the TULApi values it knows. An unmatched value leaves the
            // field at the default it got from the new StandAloneParams.
            switch (standaloneMode)
            {
                case TULApi.STANDALONE_MODE.TUL_DISABLED: staParam.standAloneMode = STANDALONE_MODE.DISABLED; break;
                case TULApi.STANDALONE_MODE.TUL_ENABLED: staParam.standAloneMode = STANDALONE_MODE.ENABLED; break;
            }
            switch (rangeAb)
            {
                case TULApi.RANGE_VALUES.TUL_2MM_RANGE: staParam.rangeab = RANGE_VALUES._2MM_RANGE; break;
                case TULApi.RANGE_VALUES.TUL_02MM_RANGE: staParam.rangeab = RANGE_VALUES._02MM_RANGE; break;
                case TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_OSC: staParam.rangeab = RANGE_VALUES.PROBE_SUPPLY_OSC; break;
                case TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_LESS_OSC: staParam.rangeab = RANGE_VALUES.PROBE_SUPPLY_LESS_OSC; break;
                case TULApi.RANGE_VALUES.TUL_NO_CHANGE: staParam.rangeab = RANGE_VALUES.NO_CHANGE; break;
            }
            switch (rangeCd)
            {
                case TULApi.RANGE_VALUES.TUL_2MM_RANGE: staParam.rangecd = RANGE_VALUES._2MM_RANGE; break;
                case TULApi.RANGE_VALUES.TUL_02MM_RANGE: staParam.rangecd = RANGE_VALUES._02MM_RANGE; break;
                case TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_OSC: staParam.rangecd = RANGE_VALUES.PROBE_SUPPLY_OSC; break;
                case TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_LESS_OSC: staParam.rangecd = RANGE_VALUES.PROBE_SUPPLY_LESS_OSC; break;
                case TULApi.RANGE_VALUES.TUL_NO_CHANGE: staParam.rangecd = RANGE_VALUES.NO_CHANGE; break;
            }
            switch (intExtMode)
            {
                case TULApi.INT_EXT__MODE.TUL_INT: staParam.intextmode = INT_EXT__MODE.INT; break;
                case TULApi.INT_EXT__MODE.TUL_EXT: staParam.intextmode = INT_EXT__MODE.EXT; break;
            }
            switch (measureMode)
            {
                case TULApi.MEASURE_MODE.TUL_STATIC: staParam.measuremode = MEASURE_MODE.STATIC; break;
                case TULApi.MEASURE_MODE.TUL_DYN_AVG: staParam.measuremode = MEASURE_MODE.DYN_AVG; break;
                case TULApi.MEASURE_MODE.TUL_DYN_MAX: staParam.measuremode = MEASURE_MODE.DYN_MAX; break;
                case TULApi.MEASURE_MODE.TUL_DYN_MIN: staParam.measuremode = MEASURE_MODE.DYN_MIN; break;
                case TULApi.MEASURE_MODE.TUL_DYN_RNG: staParam.measuremode = MEASURE_MODE.DYN_RNG; break;
                case TULApi.MEASURE_MODE.TUL_DC_OUTPUT: staParam.measuremode = MEASURE_MODE.DC_OUTPUT; break;
            }
            return true;
        }

        public bool SetStandalone(StandAloneParams staParam)
        {
            TULApi.STANDALONE_MODE standaloneMode = TULApi.STANDALONE_MODE.TUL_DISABLED;
            // This is the reverse of GetStandalone's mapping. A NO_CHANGE range or any unlisted
            // value keeps the initial TULApi default, so params read by GetStandalone can be
            // passed back unchanged.
            switch (staParam.standAloneMode)
            {
                case STANDALONE_MODE.DISABLED: standaloneMode = TULApi.STANDALONE_MODE.TUL_DISABLED; break;
                case STANDALONE_MODE.ENABLED: standaloneMode = TULApi.STANDALONE_MODE.TUL_ENABLED; break;
            }
            TULApi.RANGE_VALUES rangeAb = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
            switch (staParam.rangeab)
            {
                case RANGE_VALUES._2MM_RANGE: rangeAb = TULApi.RANGE_VALUES.TUL_2MM_RANGE; break;
                case RANGE_VALUES._02MM_RANGE: rangeAb = TULApi.RANGE_VALUES.TUL_02MM_RANGE; break;
                case RANGE_VALUES.PROBE_SUPPLY_OSC: rangeAb = TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_OSC; break;
                case RANGE_VALUES.PROBE_SUPPLY_LESS_OSC: rangeAb = TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_LESS_OSC; break;
            }
            TULApi.RANGE_VALUES rangeCd = TULApi.RANGE_VALUES.TUL_NO_CHANGE;
            switch (staParam.rangecd)
            {
                case RANGE_VALUES._2MM_RANGE: rangeCd = TULApi.RANGE_VALUES.TUL_2MM_RANGE; break;
                case RANGE_VALUES._02MM_RANGE: rangeCd = TULApi.RANGE_VALUES.TUL_02MM_RANGE; break;
                case RANGE_VALUES.PROBE_SUPPLY_OSC: rangeCd = TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_OSC; break;
                case RANGE_VALUES.PROBE_SUPPLY_LESS_OSC: rangeCd = TULApi.RANGE_VALUES.TUL_PROBE_SUPPLY_LESS_OSC; break;
            }
            TULApi.INT_EXT__MODE intExtMode = TULApi.INT_EXT__MODE.TUL_INT;
            switch (staParam.intextmode)
            {
                case INT_EXT__MODE.INT: intExtMode = TULApi.INT_EXT__MODE.TUL_INT; break;
                case INT_EXT__MODE.EXT: intExtMode = TULApi.INT_EXT__MODE.TUL_EXT; break;
            }
            TULApi.MEASURE_MODE measureMode = TULApi.MEASURE_MODE.TUL_STATIC;
            switch (staParam.measuremode)
            {
                case MEASURE_MODE.STATIC: measureMode = TULApi.MEASURE_MODE.TUL_STATIC; break;
                case MEASURE_MODE.DYN_AVG: measureMode = TULApi.MEASURE_MODE.TUL_DYN_AVG; break;
                case MEASURE_MODE.DYN_MAX: measureMode = TULApi.MEASURE_MODE.TUL_DYN_MAX; break;
                case MEASURE_MODE.DYN_MIN: measureMode = TULApi.MEASURE_MODE.TUL_DYN_MIN; break;
                case MEASURE_MODE.DYN_RNG: measureMode = TULApi.MEASURE_MODE.TUL_DYN_RNG; break;
                case MEASURE_MODE.DC_OUTPUT: measureMode = TULApi.MEASURE_MODE.TUL_DC_OUTPUT; break;
            }

            return TULApi.TUL_BPWXSetStandalone(SerialNumber, standaloneMode, staParam.probecoefficient_a, staParam.probecoefficient_b, staParam.probecoefficient_c, staParam.probecoefficient_d,
                staParam.limitplus, staParam.limitminus, staParam.masterdeviation,
                rangeAb, rangeCd, intExtMode, measureMode,
                staParam.interval, staParam.delay);
        }

        public UInt32 GetTimeValue()
        {
            // The call's result is ignored; val stays 0 unless the call writes it.
            UInt32 val = 0;

            TULApi.TUL_BPWXGetTimeValue(SerialNumber, ref val);

            return val;
        }

        public void MeasureStartIdle()
        {
            TULApi.TUL_MeasureStartIdle(SerialNumber);
        }

        public void MeasureStopIdle()
        {
            TULApi.TUL_MeasureStopIdle(SerialNumber);
        }

        public void SetRFChannel(int channel)
        {
            TULApi.TUL_BPWXSetRFChannel(SerialNumber, channel);
        }

        public void SwitchOffAll()
        {
            TULApi.TUL_BPWXSwitchOffAll(SerialNumber);
        }

        #endregion

        #region Internal CallBacks

        internal void AddProbe(SLOTS slot)
        {
            // The Probe is built outside the lock because its constructor makes device queries.
            // Only probes that came back with a non-empty ID are added; an empty ID means the
            // property query failed or the base type has no probe query.
            Probe probe = new Probe(this, slot);
            if (string.IsNullOrEmpty(probe.ID))
                return;

            lock (locker)
            {
                listProbe.Add(probe);
            }
        }

        internal void RemoveProbe(SLOTS slot)
        {
            lock (locker)
            {
                // Removes every entry on the slot, including duplicates left by repeated AddProbe
                // calls.
                listProbe.RemoveAll((probe) => probe.Slot == slot);
            }
        }

        internal void UpdateProperties()
        {
            int rcBaseType = 0;
            int pbuSilabsReleaseNumber = 0;
            // Each buffer's Capacity (32) is passed as its size, so the call is told how many
            // characters it may write.
            StringBuilder strProductId = new StringBuilder(32);
            StringBuilder strRfVersion = new StringBuilder(32);

            // On failure nothing changes: a first call from the constructor leaves BaseType
            // UNKNOWN, ReleaseVersion 0, and ProductCode and RFVersion null.
            if (!TULApi.TUL_BPWXGetProperties(SerialNumber, ref rcBaseType, ref pbuSilabsReleaseNumber, strProductId, strProductId.Capacity, strRfVersion, strRfVersion.Capacity)) return;

            // Only codes 1, 2 and 3 are mapped. Any other code keeps the previous BaseType, which
            // on the first call is UNKNOWN.
            switch (rcBaseType)
            {
                case 1:
                    BaseType = BASE.BPX44;
                    break;
                case 2:
                    BaseType = BASE.TWIN_PROBE;
                    break;
                case 3:
                    BaseType = BASE.TWIN_CAP;
                    break;
            }

            ReleaseVersion = pbuSilabsReleaseNumber;
            ProductCode = strProductId.ToString();
            RFVersion = strRfVersion.ToString();
        }

        #endregion
    }
}
