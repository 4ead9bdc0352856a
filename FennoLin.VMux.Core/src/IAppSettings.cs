using System.Collections.Generic;
using FennoLin.VMux.Core.Enums;
using WindowsInput.Events;

namespace FennoLin.VMux.Core.Interfaces
{
    /// <summary>
    /// The program's settings as the other parts read and write them.
    /// </summary>
    public interface IAppSettings
    {
        bool IsSystray { get; set; }
        bool IsVirtualLoadButtonEnabled { get; set; }
        bool IsVirtualKeyOutput { get; set; }
        bool IsDoubleChannelAllowed { get; set; }
        bool IsMessageExtended { get; set; }
        string FloatingPoint { get; set; }
        string SerializationPath { get; set; }
        string LanguageType { get; set; }
        OutputProtocolType OutputProtocolType { get; set; }
        int DataBaud { get; set; }
        int DataBits { get; set; }
        IList<int> DataBaudList { get; }
        IList<int> DataBitList { get; }
        int ReadTimeOut { get; }
        int WriteTimeOut { get; }
        int SamplingInterval { get; }
        int OutOfRangeTimeout { get; }
        short InRangeThresholdInDBm { get; }
        short OutRangeThresholdInDBm { get; }
        int MaxBtChannels { get; }
        KeyCode VirtualKeyCode { get; }
        IList<string> PortnamesToUse => null;
        void SaveSettings();
    }
}
