// The program's settings (what Settings.settings and its generated designer file hold).
using System.Collections.Specialized;
using System.Configuration;
using FennoLin.VMux.Core.Enums;
using WindowsInput.Events;

namespace FennoLin.VMux.Desktop.Properties
{
    /// <summary>
    /// The program's user settings, saved in user.config.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [UserScopedSetting, DefaultSettingValue("En")]
        public string LanguageType { get => (string)this[nameof(LanguageType)]; set => this[nameof(LanguageType)] = value; }

        [UserScopedSetting, DefaultSettingValue("COM1")]
        public string DefaultComPortDeviceName { get => (string)this[nameof(DefaultComPortDeviceName)]; set => this[nameof(DefaultComPortDeviceName)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SerializationPath { get => (string)this[nameof(SerializationPath)]; set => this[nameof(SerializationPath)] = value; }

        [UserScopedSetting, DefaultSettingValue(",")]
        public string FloatingPoint { get => (string)this[nameof(FloatingPoint)]; set => this[nameof(FloatingPoint)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsSystray { get => (bool)this[nameof(IsSystray)]; set => this[nameof(IsSystray)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsVirtualKeyOutput { get => (bool)this[nameof(IsVirtualKeyOutput)]; set => this[nameof(IsVirtualKeyOutput)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsDoubleChannelAllowed { get => (bool)this[nameof(IsDoubleChannelAllowed)]; set => this[nameof(IsDoubleChannelAllowed)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsMessageExtended { get => (bool)this[nameof(IsMessageExtended)]; set => this[nameof(IsMessageExtended)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool IsVirtualLoadButtonEnabled { get => (bool)this[nameof(IsVirtualLoadButtonEnabled)]; set => this[nameof(IsVirtualLoadButtonEnabled)] = value; }

        [UserScopedSetting, DefaultSettingValue("8")]
        public int DataBits { get => (int)this[nameof(DataBits)]; set => this[nameof(DataBits)] = value; }

        [UserScopedSetting, DefaultSettingValue("9600")]
        public int DataBaud { get => (int)this[nameof(DataBaud)]; set => this[nameof(DataBaud)] = value; }

        [UserScopedSetting, DefaultSettingValue("100")]
        public int SamplingInterval { get => (int)this[nameof(SamplingInterval)]; set => this[nameof(SamplingInterval)] = value; }

        [UserScopedSetting, DefaultSettingValue("3000")]
        public int OutOfRangeTimeout { get => (int)this[nameof(OutOfRangeTimeout)]; set => this[nameof(OutOfRangeTimeout)] = value; }

        [UserScopedSetting, DefaultSettingValue("8")]
        public int MaxBtChannels { get => (int)this[nameof(MaxBtChannels)]; set => this[nameof(MaxBtChannels)] = value; }

        [UserScopedSetting, DefaultSettingValue("-80")]
        public short InRangeThresholdInDBm { get => (short)this[nameof(InRangeThresholdInDBm)]; set => this[nameof(InRangeThresholdInDBm)] = value; }

        [UserScopedSetting, DefaultSettingValue("-90")]
        public short OutRangeThresholdInDBm { get => (short)this[nameof(OutRangeThresholdInDBm)]; set => this[nameof(OutRangeThresholdInDBm)] = value; }

        [UserScopedSetting, DefaultSettingValue("EuroMux")]
        public OutputProtocolType OutputProtocolType { get => (OutputProtocolType)this[nameof(OutputProtocolType)]; set => this[nameof(OutputProtocolType)] = value; }

        [UserScopedSetting, DefaultSettingValue("Enter")]
        public KeyCode TabReturnKey { get => (KeyCode)this[nameof(TabReturnKey)]; set => this[nameof(TabReturnKey)] = value; }

        [UserScopedSetting, DefaultSettingValue("100")]
        public int WindowTop { get => (int)this[nameof(WindowTop)]; set => this[nameof(WindowTop)] = value; }

        [UserScopedSetting, DefaultSettingValue("100")]
        public int WindowLeft { get => (int)this[nameof(WindowLeft)]; set => this[nameof(WindowLeft)] = value; }

        [UserScopedSetting, DefaultSettingValue("600")]
        public int WindowHeight { get => (int)this[nameof(WindowHeight)]; set => this[nameof(WindowHeight)] = value; }

        [UserScopedSetting, DefaultSettingValue("900")]
        public int WindowWidth { get => (int)this[nameof(WindowWidth)]; set => this[nameof(WindowWidth)] = value; }

        [ApplicationScopedSetting, DefaultSettingValue("True")]
        public bool TraceEnabled => (bool)this[nameof(TraceEnabled)];

        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public int TraceLevel => (int)this[nameof(TraceLevel)];

        [ApplicationScopedSetting, DefaultSettingValue("TO 999999.99 mm")]
        public string InvalidMessageString => (string)this[nameof(InvalidMessageString)];

        [ApplicationScopedSetting, DefaultSettingValue("500")]
        public int ReadTimeOut => (int)this[nameof(ReadTimeOut)];

        [ApplicationScopedSetting, DefaultSettingValue("500")]
        public int WriteTimeOut => (int)this[nameof(WriteTimeOut)];

        [ApplicationScopedSetting, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><string>1200</string><string>2400</string><string>4800</string><string>9600</string><string>19200</string><string>38400</string><string>57600</string><string>115200</string></ArrayOfString>")]
        public StringCollection DataBaudCollection => (StringCollection)this[nameof(DataBaudCollection)];

        [ApplicationScopedSetting, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><string>7</string><string>8</string></ArrayOfString>")]
        public StringCollection DataBitsCollection => (StringCollection)this[nameof(DataBitsCollection)];
    }
}
