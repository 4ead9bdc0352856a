/*
 * Loads configuration from the generated Properties.Settings store into fields when constructed,
 * enforcing minimums and fallbacks for some values. It also builds the baud and data-bit choice
 * lists and a VirtualPortConfig from the loaded port values. Callers then read or change
 * properties, and SaveSettings copies them back into the store and persists it. Values that have
 * no setter keep the loaded value, after clamping, and are written back unchanged. Some values are
 * never written back: tracing, trace level, timeouts and the invalid-message string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Core;
using FennoLin.Common.Logger;
using WindowsInput;
using WindowsInput.Events;
using FennoLin.VMux.Infrastructure.Common;

namespace FennoLin.VMux.Desktop
{
    [Serializable]
    public class AppSettings
        : IAppSettings
    {
        /// <summary>
        /// Excluded from serialization, so a serialized AppSettings carries only the values. Every
        /// load and save in this class goes through this one store instance.
        /// </summary>
        [NonSerialized]
        private readonly Properties.Settings _settings = new Properties.Settings();

        private Boolean _isTracerActive;
        private KeyCode _virtualKeyCode;
        private Boolean _isVirtualKeyOutput;
        private Boolean _isVirtualLoadButtonEnabled;
        private Boolean _isSystray;
        private Boolean m_fDoubleChannelAllowed;
        private Boolean m_bExtendedMessage;

        private OutputProtocolType _outputProtocolType;
        private string _languageType;

        public AppSettings()
        {
            // The lists must exist before InitList appends to them further down.
            DataBaudList = new List<int>();
            DataBitList = new List<int>();

            ComportName = _settings.DefaultComPortDeviceName;
            DataBits = _settings.DataBits;
            DataBaud = _settings.DataBaud;
            IsTracerActive = _settings.TraceEnabled;
            InvalidMessageString = _settings.InvalidMessageString;
            ReadTimeOut = _settings.ReadTimeOut;
            WriteTimeOut = _settings.WriteTimeOut;
            IsSystray = _settings.IsSystray;
            // Any Tab/Enter key this setter picks is overwritten by the TabReturnKey block below,
            // which has the final say.
            IsVirtualKeyOutput = _settings.IsVirtualKeyOutput;
            SerializationPath = _settings.SerializationPath;
            IsDoubleChannelAllowed = _settings.IsDoubleChannelAllowed;
            IsMessageExtended = _settings.IsMessageExtended;
            OutputProtocolType = _settings.OutputProtocolType;
            LanguageType = _settings.LanguageType;
            TraceLevel = _settings.TraceLevel;
            // Clamped to at least 100 ms. For example, a stored 50 becomes 100, while 250 stays
            // 250.
            _iSamplingIntervalInMillisec = _settings.SamplingInterval >= 100 ? _settings.SamplingInterval : 100; //mindestens alle 100ms abfragen
            // Clamped to at least 500 ms. For example, a stored 300 becomes 500.
            _iOutOfRangeTimeoutInMillisec = _settings.OutOfRangeTimeout >= 500 ? _settings.OutOfRangeTimeout : 500; //mindestens 500ms
            _iInRangeThresholdInDbm = _settings.InRangeThresholdInDBm;
            _iOutRangeThresholdInDbm = _settings.OutRangeThresholdInDBm;
            _maxBtChannels = _settings.MaxBtChannels;
            IsVirtualLoadButtonEnabled = _settings.IsVirtualLoadButtonEnabled;


            // The stored key decides the output mode. Tab gives IsVirtualKeyOutput true and Enter
            // gives false, and the setter keeps the key because it already matches. Any other
            // stored key falls back to Enter with output off. Because IsVirtualKeyOutput is
            // assigned first in that branch, its setter may briefly set Enter before the explicit
            // assignment.
            if (_settings.TabReturnKey == KeyCode.Enter || _settings.TabReturnKey == KeyCode.Tab)
            {
                VirtualKeyCode = _settings.TabReturnKey;
                IsVirtualKeyOutput = _virtualKeyCode == KeyCode.Tab;

            }
            else
            {
                IsVirtualKeyOutput = false;
                VirtualKeyCode = KeyCode.Enter;
            }

            // Any stored string containing '.' or ',' is accepted as is. Anything else, such as
            // ";", falls back to ",".
            if (_settings.FloatingPoint.Contains(".") || _settings.FloatingPoint.Contains(","))
            {
                FloatingPoint = _settings.FloatingPoint;
            }
            else
            {
                FloatingPoint = ",";
            }

            this.InitList();

            // The port values are copied into the config at this point. Reassigning DataBits,
            // DataBaud, ComportName or the timeouts afterwards does not change VPortConfig.
            VPortConfig = new VirtualPortConfig
            {
                DataBits = DataBits,
                DataBaud = DataBaud,
                PortName = ComportName,
                ReadTimeOut = ReadTimeOut,
                WriteTimeOut = WriteTimeOut
            };

            MessageLogger<AppSettings>.Log("Virtual Comportname : " + ComportName + " ; " + String.Format("DataBits : {0} ; ", DataBits) + String.Format("DataBaud : {0}", DataBaud));
            MessageLogger<AppSettings>.Log("AppSettings initialized!");

        }

        public Boolean IsTracerActive
        {
            get { return _isTracerActive; }
            set { _isTracerActive = value; }
        }
        public KeyCode VirtualKeyCode
        {
            get { return _virtualKeyCode; }
            set { _virtualKeyCode = value; }
        }


        /// <summary>
        /// The setter returns early when the value is unchanged, so an explicitly chosen
        /// VirtualKeyCode survives redundant assignments. When the value changes, true forces Tab
        /// and false forces Enter.
        /// </summary>
        public Boolean IsVirtualKeyOutput
        {
            get { return _isVirtualKeyOutput; }
            set
            {
                if (_isVirtualKeyOutput == value) return;
                _isVirtualKeyOutput = value;
                VirtualKeyCode = (_isVirtualKeyOutput) ? KeyCode.Tab : KeyCode.Enter;
            }
        }

        public Boolean IsVirtualLoadButtonEnabled
        {
            get { return _isVirtualLoadButtonEnabled; }
            set { _isVirtualLoadButtonEnabled = value; }
        }

        /// <summary>
        /// A null or empty path falls back to the user application-data folder, and that result is
        /// cached. Setting an empty value makes the next read recompute the default.
        /// </summary>
        public string SerializationPath
        {
            get
            {
                if (String.IsNullOrEmpty(m_strSerializationPath))
                {
                    m_strSerializationPath = AppDirectorySystemInfo.AppDataPath(AppSpecialFolder.UsersApplicationData);
                }
                return m_strSerializationPath;
            }
            set
            {
                m_strSerializationPath = value;
            }
        }
        string m_strSerializationPath;


        public Boolean IsDoubleChannelAllowed
        {
            get { return m_fDoubleChannelAllowed; }
            set { m_fDoubleChannelAllowed = value; }
        }


        public Boolean IsMessageExtended
        {
            get { return m_bExtendedMessage; }
            set { m_bExtendedMessage = value; }
        }


        public OutputProtocolType OutputProtocolType
        {
            get { return _outputProtocolType; }
            set { _outputProtocolType = value; }
        }


        public string LanguageType
        {
            get { return _languageType; }
            set { _languageType = value; }
        }


        /// <summary>
        /// Read-only after construction. SaveSettings writes the loaded value back unchanged.
        /// </summary>
        public int MaxBtChannels
        {
            get { return _maxBtChannels; }
        }
        private readonly Int32 _maxBtChannels;

        /// <summary>
        /// Filled once by InitList from the store's data-bits entries. Callers can modify the
        /// list's contents, but they cannot replace the list.
        /// </summary>
        public IList<int> DataBitList
        {
            get { return _dataBitList; }
            private set { _dataBitList = value; }
        }
        private IList<int> _dataBitList;

        public IList<int> DataBaudList
        {
            get { return _dataBaudList; }
            private set { _dataBaudList = value; }
        }
        private IList<int> _dataBaudList;


        /// <summary>
        /// Milliseconds, never below 100 because of the constructor clamp. A stored 50 is saved
        /// back as 100.
        /// </summary>
        public int SamplingInterval
        {
            get { return _iSamplingIntervalInMillisec; }
        }
        private readonly int _iSamplingIntervalInMillisec;


        /// <summary>
        /// Milliseconds, never below 500 because of the constructor clamp.
        /// </summary>
        public int OutOfRangeTimeout
        {
            get { return _iOutOfRangeTimeoutInMillisec; }
        }
        private readonly Int32 _iOutOfRangeTimeoutInMillisec;


        public Int16 InRangeThresholdInDBm
        {
            get { return _iInRangeThresholdInDbm; }
        }
        private readonly Int16 _iInRangeThresholdInDbm;


        public Int16 OutRangeThresholdInDBm
        {
            get { return _iOutRangeThresholdInDbm; }
        }
        private readonly Int16 _iOutRangeThresholdInDbm;


        public Boolean IsSystray
        {
            get { return _isSystray; }
            set { _isSystray = value; }
        }

        public String ComportName
        {
            get { return m_sComportName; }
            set { m_sComportName = value; }
        }
        private String m_sComportName;


        public int DataBaud
        {
            get { return _iDataBaud; }
            set { _iDataBaud = value; }
        }
        private int _iDataBaud;


        public int DataBits
        {
            get { return _iDataBits; }
            set { _iDataBits = value; }
        }
        private Int32 _iDataBits;


        public int ReadTimeOut
        {
            get { return _iReadTimeOut; }
            set { _iReadTimeOut = value; }
        }
        private Int32 _iReadTimeOut;


        public int WriteTimeOut
        {
            get { return _iWriteTimeOut; }
            set { _iWriteTimeOut = value; }
        }
        private Int32 _iWriteTimeOut;


         public int TraceLevel
        {
            get { return traceLevel; }
            set { traceLevel = value; }
        }
        private int traceLevel;


        public string FloatingPoint
        {
            get { return floatingPoint; }
            set { floatingPoint = value; }
        }
        private string floatingPoint;

        public string InvalidMessageString
        {
            get { return _invalidMessageString; }
            set { _invalidMessageString = value; }
        }
        private string _invalidMessageString;


        /// <summary>
        /// Holds the port settings used when saving and printing. Its PortName, not ComportName, is
        /// what gets persisted.
        /// </summary>
        public IPortConfig VPortConfig
        {
            get { return _vPortConfig; }
            set { _vPortConfig = value; }
        }
        private IPortConfig _vPortConfig;


        #region IAppSettings Member

        /// <summary>
        /// VPortConfig must be non-null, because its PortName supplies the saved default port name;
        /// changing only ComportName does not alter what is saved. Every assignment happens before
        /// Save, which persists them together.
        /// </summary>
        public void SaveSettings()
        {
            _settings.DataBaud = DataBaud;
            _settings.DataBits = DataBits;
            _settings.DefaultComPortDeviceName = VPortConfig.PortName;
            _settings.IsSystray = IsSystray;
            _settings.TabReturnKey = VirtualKeyCode;
            _settings.FloatingPoint = FloatingPoint;
            _settings.IsVirtualKeyOutput = IsVirtualKeyOutput;
            _settings.SerializationPath = SerializationPath;
            _settings.IsDoubleChannelAllowed = IsDoubleChannelAllowed;
            _settings.IsMessageExtended = IsMessageExtended;
            _settings.OutputProtocolType = OutputProtocolType;
            _settings.LanguageType = LanguageType;
            _settings.SamplingInterval = SamplingInterval;
            _settings.OutOfRangeTimeout = OutOfRangeTimeout;
            _settings.OutRangeThresholdInDBm = OutRangeThresholdInDBm;
            _settings.InRangeThresholdInDBm = InRangeThresholdInDBm;
            _settings.MaxBtChannels = MaxBtChannels;
            _settings.IsVirtualLoadButtonEnabled = IsVirtualLoadButtonEnabled;
            _settings.Save();
        }


        /// <summary>
        /// Each string entry is parsed with Int32.Parse, so a non-numeric entry throws
        /// FormatException out of the constructor. Entries are appended, so each call adds to the
        /// lists rather than replacing them.
        /// </summary>
        private void InitList()
        {
            foreach (var dataBaud in _settings.DataBaudCollection)
            {
                DataBaudList.Add(Int32.Parse(dataBaud));
            }

            foreach (var dataBits in _settings.DataBitsCollection)
            {
                DataBitList.Add(Int32.Parse(dataBits));
            }
        }
        #endregion

        /// <summary>
        /// Builds a multi-line dump with one "Name : value" line per setting, reading the port name
        /// from VPortConfig, so VPortConfig must be non-null. The timeouts and the invalid-message
        /// string are not included.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("APP SETTINGS :");
            sb.AppendLine(string.Format("DataBaud : {0}", DataBaud));
            sb.AppendLine(string.Format("DataBits : {0}", DataBits));
            sb.AppendLine(string.Format("Trace enabled : {0}", _isTracerActive));
            sb.AppendLine(string.Format("Trace level : {0}", TraceLevel));
            sb.AppendLine("Default comport name : " + VPortConfig.PortName);
            sb.AppendLine(string.Format("Systray active : {0}", _isSystray));
            sb.AppendLine("Floating point : " + FloatingPoint);
            sb.AppendLine("Serialization Path : " + SerializationPath);
            sb.AppendLine(string.Format("VirtualKeyCode : {0}", VirtualKeyCode));
            sb.AppendLine(string.Format("IsVirtualKeyOutput : {0}", IsVirtualKeyOutput));
            sb.AppendLine(string.Format("IsDoubleChannelAllowed : {0}", IsDoubleChannelAllowed));
            sb.AppendLine(string.Format("IsMessageExtended : {0}", IsMessageExtended));
            sb.AppendLine(string.Format("OutputProtocolType : {0}", OutputProtocolType));
            sb.AppendLine(string.Format("SamplingInterval : {0}", SamplingInterval));
            sb.AppendLine(string.Format("OutOfRangeTimeout : {0}", OutOfRangeTimeout));
            sb.AppendLine(string.Format("OutRangeThresholdInDBm : {0}", OutRangeThresholdInDBm));
            sb.AppendLine(string.Format("InRangeThresholdInDBm : {0}", InRangeThresholdInDBm));
            sb.AppendLine(string.Format("MaxBtChannels : {0}", MaxBtChannels));
            sb.AppendLine(string.Format("IsVirtualLoadButtonEnabled : {0}", IsVirtualLoadButtonEnabled));
            sb.AppendLine("Language : " + LanguageType);

            return (sb.ToString());
        }
    }

}
