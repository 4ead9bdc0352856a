/*
 * Wraps the native TULApi library. It registers one callback at construction and turns each native
 * event into a managed Communication event. It also keeps the list of known bases and a cache of
 * caps current from those events. Callers run Init first and Closing last. In between they search
 * for bases, read or write the stored base configuration and start or stop measurements on chosen
 * bases. The base list is shared between the callback and the public lookups and is guarded by
 * locker. IsInitialized and IsInSearchMode raise their change events only when the value actually
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using ZalroLio;

namespace ZalroLio.CM
{
    public class ManageCommunication
    {
        /// <summary>
        /// Kept in a field for the object's lifetime so the delegate handed to TUL_Init stays
        /// reachable. If the garbage collector reclaimed a delegate that native code still holds,
        /// the library's later callbacks would fail.
        /// </summary>
        private readonly TULApi.CommunicationEventDelegate communicationEvent;

        /// <summary>
        /// The payload type depends on the event. It is usually a List&lt;string&gt; of the raw
        /// values, a List&lt;MeasureTable.TableRow&gt; for MEASURED_VALUE, or a Cap object for cap
        /// events when one is known.
        /// </summary>
        public delegate void CommunicationEvent(EVENT_ID eventId, Object parameters);
        public event CommunicationEvent Communication;

        public event Action<bool> SearchModeChanged;
        public event Action<bool> InitModeChanged;

        bool _isInSearchMode;
        public bool IsInSearchMode
        {
            get => _isInSearchMode;
            // Raises SearchModeChanged only on a real change, so two successful resumes in a row
            // fire it once.
            private set
            {
                if (_isInSearchMode == value)
                    return;
                _isInSearchMode = value;
                SearchModeChanged?.Invoke(_isInSearchMode);
            }
        }

        bool _isInitialized;
        public bool IsInitialized
        {
            get => _isInitialized;
            // Same change-only rule as IsInSearchMode; Init and Closing are the only writers.
            private set
            {
                if (_isInitialized == value)
                    return;

                _isInitialized = value;
                InitModeChanged?.Invoke(_isInitialized);
            }
        }
        public ManageCommunication()
        {
            communicationEvent = new TULApi.CommunicationEventDelegate(OnCommunicationEvent);           
        }

        /// <summary>
        /// Passes the stored callback to the native library and stores the boolean result as
        /// IsInitialized. A failed init leaves it false and raises nothing if it was already false.
        /// </summary>
        public void Init()
        {            
            IsInitialized = TULApi.TUL_Init(communicationEvent, null);
        }

        public void InitDefaultTwinMode(TULApi.BaseType baseType)
        {
            TULApi.TUL_BPWXSetDefaultTwinMode(baseType);
        }

        /// <summary>
        /// Filled and emptied only by BOX_ADDED and BOX_REMOVED events in OnCommunicationEvent,
        /// each time under locker.
        /// </summary>
        private readonly List<BPWX> listBPWX = new List<BPWX>();
        /// <summary>
        /// Returns a new list built under the lock, so callers can enumerate it while the callback
        /// adds or removes bases. The BPWX objects inside are still the shared instances.
        /// </summary>
        public List<BPWX> ListBPWX
        {
            get
            {
                lock (locker)
                {
                    return new List<BPWX>(listBPWX);
                }
            }
        }
        /// <summary>
        /// Builds a fresh array of channel numbers 1 through 40 on each read: index 0 holds 1 and
        /// index 39 holds 40.
        /// </summary>
        public int[] BaseChannels
        {
            get
            {
                int NBMAX_CHANNEL = 40;
                int[] channels = new int[NBMAX_CHANNEL];
                for (int i = 0; i < NBMAX_CHANNEL; i++)
                {
                    channels[i] = i + 1;
                }
                return channels;
            }
        }

        public cSave SavedParameters
        {
            // Queries the native store for the number of saved entries and reads each by index
            // into a 32-character serial buffer plus eight DMSS bytes. Entries whose read fails
            // are skipped, and a failed count query yields an empty cSave. The base type is cast
            // by its numeric value from TULApi.BaseType to BASE.
            get
            {
                cSave saveParams = new cSave();
                
                int NbConfigured = 0;
                if (TULApi.TUL_ConfigGetCount(ref NbConfigured))
                {
                    for (int i = 0; i < NbConfigured; i++)
                    {
                        StringBuilder Serial = new StringBuilder(32);
                        int idNumber = 0;
                        int channelNumber = 0;
                        TULApi.BaseType baseType = TULApi.BaseType.TUL_BASE_UNKNOWN;
                        byte kDMSS0 = 0;
                        byte kDMSS1 = 0;
                        byte kDMSS2 = 0;
                        byte kDMSS3 = 0;
                        byte kDMSS4 = 0;
                        byte kDMSS5 = 0;
                        byte kDMSS6 = 0;
                        byte kDMSS7 = 0;
                        if (TULApi.TUL_ConfigGet(i, Serial, Serial.Capacity, ref idNumber, ref channelNumber, ref baseType, ref kDMSS0, ref kDMSS1, ref kDMSS2, ref kDMSS3, ref kDMSS4, ref kDMSS5, ref kDMSS6, ref kDMSS7))
                        {
                            saveParams.ListBaseParams.Add(new cSave.BaseParams(Serial.ToString(), idNumber, channelNumber, (BASE)baseType, new byte[] { kDMSS0, kDMSS1, kDMSS2, kDMSS3, kDMSS4, kDMSS5, kDMSS6, kDMSS7 }));
                        }
                    }
                }
                return saveParams;
            }

            // Writes each entry in turn. DMSSID must hold at least eight bytes because indices 0
            // through 7 are read. A false return from TUL_ConfigSet does not stop the loop.
            set
            {
                foreach (cSave.BaseParams param in value.ListBaseParams)
                {
                    if (!TULApi.TUL_ConfigSet(param.Serial, param.IDNumber, param.ChannelNumber, (TULApi.BaseType)param.BaseType, param.DMSSID[0], param.DMSSID[1], param.DMSSID[2], param.DMSSID[3], param.DMSSID[4], param.DMSSID[5], param.DMSSID[6], param.DMSSID[7]))
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Matches on BaseType under the lock and returns a new list, which is empty when no base
        /// has that type.
        /// </summary>
        public List<BPWX> GetBPWXbyType( BASE baseType )
        {
            List<BPWX> bases = new List<BPWX>();
            lock (locker)
            {
                foreach (BPWX bpwx in listBPWX)
                    if (bpwx.BaseType == baseType)
                        bases.Add(bpwx);
            }
            return bases;
        }


        /// <summary>
        /// Returns the first base with that ID, or null when none matches.
        /// </summary>
        public BPWX GetBPWXByID( int id )
        {
            lock(locker)
            {
                foreach (BPWX bpwx in listBPWX)
                    if (bpwx.BaseID == id)
                        return bpwx;
            }
            return null;
        }

        /// <summary>
        /// Uses exact, case-sensitive string comparison. The callback also calls this to find bases
        /// by the serial in an event.
        /// </summary>
        public BPWX GetBPWXBySerial(string serialNumber)
        {
            lock(locker)
            {
                foreach (BPWX bpwx in listBPWX)
                    if (bpwx.SerialNumber == serialNumber)
                        return bpwx;
            }
            return null;
        }


        /// <summary>
        /// IsInitialized is cleared after TUL_Close whatever the native call did, so
        /// InitModeChanged fires with false if the wrapper had been initialized.
        /// </summary>
        public void Closing()
        {
            TULApi.TUL_Close();
            IsInitialized = false;
        }

        public void AcceptDisassociatedProbes(bool bAccept)
        {
            TULApi.TUL_AcceptDisassociatedProbes(bAccept);
        }
        
        /// <summary>
        /// Search mode follows the native result directly: it is true when resuming succeeded.
        /// </summary>
        public void SearchBase_Resume()
        {
            IsInSearchMode = TULApi.TUL_SearchBaseResume();
        }

        /// <summary>
        /// The native call reports whether pausing succeeded, so the mode is its negation. A
        /// successful pause sets IsInSearchMode to false; a failed one sets it to true.
        /// </summary>
        public void SearchBase_Pause()
        {
            IsInSearchMode = !TULApi.TUL_SearchBasePause();
        }
       
        /// <summary>
        /// Only the serial numbers are passed, in the order of usedBases, together with their
        /// count. An empty list sends a count of zero.
        /// </summary>
        public void MeasureAllocTable(List<BPWX> usedBases)
        {
            List<string> listSerialNumbers = new List<string>();
            foreach (BPWX bpwx in usedBases)
                listSerialNumbers.Add(bpwx.SerialNumber);
            TULApi.TUL_MeasureAllocTable(listSerialNumbers.Count, listSerialNumbers.ToArray());
        }
            
        public void MeasureFreeTable(List<BPWX> usedBases)
        {
            List<string> listSerialNumbers = new List<string>();
            foreach (BPWX bpwx in usedBases)
                listSerialNumbers.Add (bpwx.SerialNumber);
            TULApi.TUL_MeasureFreeTable(listSerialNumbers.Count, listSerialNumbers.ToArray());
        }

        /// <summary>
        /// Each of the three known MEASURE_SPECIAL_VALUES maps to its TULApi counterpart. Any other
        /// value matches no case, and nothing is sent.
        /// </summary>
        public void MeasureSynchronous(List<BPWX> usedBases, MEASURE_SPECIAL_VALUES SpecialValues, UInt32 period, UInt32 delay, bool bWaitAck)
        {
            List<string> listSerialNumbers = new List<string>();
            foreach (BPWX bpwx in usedBases)
                listSerialNumbers.Add(bpwx.SerialNumber);

            switch ( SpecialValues )
            {
                case MEASURE_SPECIAL_VALUES.STOP_MEASURING:
                    TULApi.TUL_MeasureSynchronous(listSerialNumbers.Count, listSerialNumbers.ToArray(), TULApi.MeasureSpecialValue.TUL_STOP_MEASURING, period, delay, bWaitAck);
                    break;

                case MEASURE_SPECIAL_VALUES.DO_MEASURE_ONCE:
                    TULApi.TUL_MeasureSynchronous(listSerialNumbers.Count, listSerialNumbers.ToArray(), TULApi.MeasureSpecialValue.TUL_DO_MEASURE_ONCE, period, delay, bWaitAck);
                    break;

                case MEASURE_SPECIAL_VALUES.DO_MEASURES_FOREVER:
                    TULApi.TUL_MeasureSynchronous(listSerialNumbers.Count, listSerialNumbers.ToArray(), TULApi.MeasureSpecialValue.TUL_DO_MEASURES_FOREVER, period, delay, bWaitAck);
                    break;
            }
        }

        /// <summary>
        /// nzValues points to an array of nCount pointers to UTF-16 strings. Each pointer is read
        /// at offset i * IntPtr.Size (the third sits 16 bytes in on a 64-bit process) and copied
        /// with PtrToStringUni.
        /// </summary>
        private void OnCommunicationEvent(int nEvent, int nCount, IntPtr nzValues)
        {
            var valuesList = new List<string>(nCount);
            for (int i = 0; i < nCount; i++)
            {
                IntPtr ptrStr = Marshal.ReadIntPtr(nzValues + (i * IntPtr.Size));
                valuesList.Add(Marshal.PtrToStringUni(ptrStr));
            }

            // With no subscriber the event is dropped entirely, including the base-list and
            // cap-cache updates the cases below perform.
            if (Communication == null)
                return;

            BPWX bpwx;
            MeasureTable.TableRow row;

            switch ((TULApi.EventId)nEvent)
            {
                case TULApi.EventId.TUL_EVENT_BOX_ADDED:
                    lock(locker)
                    {
                        // on supprime une base avec le meme numero serie si trouvée pour ne pas dupliquer les bases.
                        listBPWX.RemoveAll(x => x.SerialNumber == valuesList[0]);
                        // A new BPWX replaces any earlier instance, so references obtained from
                        // earlier lookups still point to the removed object.
                        listBPWX.Add(new BPWX(valuesList[0]));
                        Communication(EVENT_ID.BOX_ADDED, new List<string>() { valuesList[0] });                      
                    }
                    break;
                
                case TULApi.EventId.TUL_EVENT_BOX_REMOVED:
                    lock(locker)
                    {
                        listBPWX.RemoveAll(x => x.SerialNumber == valuesList[0]);
                        Communication(EVENT_ID.BOX_REMOVED, new List<string>() { valuesList[0] });
                    }
                    break;
              
                case TULApi.EventId.TUL_EVENT_SYNC_START:
                    Communication(EVENT_ID.SYNC_START, new List<string>() { valuesList[0] });                    
                    break;

                case TULApi.EventId.TUL_EVENT_SYNC_END:
                    // Refreshes the base and starts its idle measurement before subscribers hear
                    // SYNC_END. An unknown serial still raises the event.
                    bpwx = GetBPWXBySerial(valuesList[0]);
                    if (bpwx != null)
                    {
                        bpwx.UpdateProperties();
                        bpwx.MeasureStartIdle();
                    }
                    Communication(EVENT_ID.SYNC_END, new List<string>() { valuesList[0] });
                    break;

                case TULApi.EventId.TUL_EVENT_SYNC_FAILED:
                    Communication(EVENT_ID.SYNC_FAILED, new List<string>() { valuesList[0] });
                    break;

                case TULApi.EventId.TUL_EVENT_IND_INPUT:
                    Communication(EVENT_ID.IND_INPUT, new List<string>() { valuesList[0], valuesList[1], valuesList[2] });
                    break;

                case TULApi.EventId.TUL_EVENT_MEASURED_VALUE:
                    row = new MeasureTable.TableRow();

                    row.timeStamp = 1;
                    row.timeStampEXA = valuesList[0];

                    string szBase = string.Empty;
                    // After the timestamp, values come in triples of serial, slot and value.
                    // nCount 7 gives two triples at indices 1-3 and 4-6. A count that leaves a
                    // remainder, such as 6, leaves the trailing strings unread.
                    int localCount = (nCount - 1) / 3;
                    for (int i = 0; i < localCount; i++)
                    {
                        string szSerialNumber = valuesList[i * 3 + 1];
                        string szSlot = valuesList[i * 3 + 2];
                        string szValue = valuesList[i * 3 + 3];

                        // A new BaseInTable starts whenever the serial differs from the previous
                        // triple's, so consecutive triples for one base share an entry. A serial
                        // that reappears after another base gets a second entry.
                        if ( szBase != szSerialNumber )
                        {
                            szBase = szSerialNumber;
                            row.baseInTable.Add(new MeasureTable.BaseInTable());
                        }

                        MeasureTable.BaseInTable baseTable = row.baseInTable[row.baseInTable.Count -1];
                        baseTable.serial = szSerialNumber;
                        baseTable.slots.Add(Conversions.StringToSlot(szSlot));
                        baseTable.values.Add(szValue);
                    }
                    Communication(EVENT_ID.MEASURED_VALUE, new List<MeasureTable.TableRow>() { row });
                    break;

                case TULApi.EventId.TUL_EVENT_BATTERY_LOW:
                    Communication(EVENT_ID.BATTERY_LOW, new List<string>() { valuesList[0], valuesList[1], valuesList[2] });                   
                    break;

                case TULApi.EventId.TUL_EVENT_TIMEOUT:
                    Communication(EVENT_ID.TIMEOUT, new List<string>() { valuesList[0] });                    
                    break;
                    
                case TULApi.EventId.TUL_EVENT_ERROR:
                    Communication(EVENT_ID.ERROR, new List<string>() { valuesList[0], valuesList[1], valuesList[2] });
                    break;
                    
                case TULApi.EventId.TUL_EVENT_PROBE_ADDED:
                    bpwx = GetBPWXBySerial(valuesList[0]);
                    if (bpwx != null)
                    {
                        // The slot is removed before it is added, so a base that already lists
                        // this slot goes through remove-then-add rather than a plain second add.
                        bpwx.RemoveProbe(Conversions.StringToSlot(valuesList[1]));
                        bpwx.AddProbe(Conversions.StringToSlot(valuesList[1]));
                    }
                    Communication(EVENT_ID.SLOT_ATTACHED, new List<string>() { valuesList[0], valuesList[1] });                    
                    break;

                case TULApi.EventId.TUL_EVENT_PROBE_REMOVED:
                    bpwx = GetBPWXBySerial(valuesList[0]);
                    if (bpwx != null)
                        bpwx.RemoveProbe(Conversions.StringToSlot(valuesList[1]));
                    Communication(EVENT_ID.SLOT_DETACHED, new List<string>() { valuesList[0], valuesList[1] });
                    break;

                case TULApi.EventId.TUL_EVENT_CAP_ADDED:
                    // For a cap seen for the first time, GetCap caches it but returns null. The
                    // first CAP_ADDED for a cap therefore carries the raw serial and slot strings.
                    var addResult = GetCap(valuesList);
                    if (addResult != null)
                    {
                        Communication(EVENT_ID.CAP_ADDED, addResult);
                    }
                    else
                    {
                        Communication(EVENT_ID.CAP_ADDED, new List<string>() { valuesList[0], valuesList[1] });
                    }
                    // The SN? request goes to the serial and slot from the event whether or not a
                    // Cap object was found.
                    TULApi.TUL_WirelessCapSendData(valuesList[0], valuesList[1], "SN?");
                    break;

                case TULApi.EventId.TUL_EVENT_CAP_REMOVED:
                    // Matched by parent serial and slot rather than by cap ID, since no property
                    // query is made here. The found Cap leaves the cache before subscribers see
                    // it.
                    var removeResult = _caps.FirstOrDefault(x => x.ParentSerialNumber == valuesList[0] && x.Slot == Conversions.StringToSlot(valuesList[1]));
                    if (removeResult != null)
                    {
                        _caps.Remove(removeResult);
                        Communication(EVENT_ID.CAP_REMOVED, removeResult);
                    }
                    else
                    {
                        Communication(EVENT_ID.CAP_REMOVED, new List<string>() { valuesList[0], valuesList[1] });
                    }
                    break;

                case TULApi.EventId.TUL_EVENT_CAP_DATA:
                    // A cap not yet cached is added by GetCap here too. Its data event then
                    // carries raw strings, and later events get the Cap.
                    var getResult = GetCap(valuesList);
                    if (getResult != null)
                    {
                        getResult.SetMessage(valuesList[2]);
                        Communication(EVENT_ID.CAP_DATA, getResult);
                    }
                    else
                        Communication(EVENT_ID.CAP_DATA, new List<string>() { valuesList[0], valuesList[1], valuesList[2] });
                    break;
            }
        }

        /// <summary>
        /// Cache of caps matched by trimmed ID, filled by GetCap and emptied by CAP_REMOVED events.
        /// </summary>
        private readonly List<Cap> _caps = new List<Cap>();
        /// <summary>
        /// Guards listBPWX in every reader and writer in this class.
        /// </summary>
        readonly object locker = new object();

        /// <summary>
        /// Asks the native library for the ID and address of the cap at serial values[0] and slot
        /// values[1], using 32-character buffers. It then looks for a cached Cap with the trimmed
        /// ID; if several match, the last one wins. When none matches, a new Cap is cached but null
        /// is returned. Any exception returns whatever match had been found so far, usually null.
        /// </summary>
        private Cap GetCap(IList<string> values)
        {
            Cap cap = null;
            StringBuilder szId = new StringBuilder(32);
            StringBuilder szAddress = new StringBuilder(32);
            try
            {
                if (TULApi.TUL_WirelessCapGetProperties(values[0], values[1], szId, szId.Capacity, szAddress, szAddress.Capacity))
                {
                    foreach(var x in _caps.Where(x => x.Id == szId.ToString().Trim()))
                    {
                        cap = x;
                    }

                    if(cap == null)
                        _caps.Add(new Cap(szId.ToString().Trim(), Conversions.StringToSlot(values[1]), values[0]));
                }                   
            }
            catch (Exception)
            {
                return cap;
            }

            return cap;
        }
    }
}
