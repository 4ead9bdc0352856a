using System.Reflection;
using FennoLin.VMux.Protocols.VMux.Enums;

namespace FennoLin.VMux.Protocols.VMux.Events {
    /// <summary>
    /// Reports the minor version taken from this assembly's own version number.
    /// </summary>
    public class VmuxMinorInformationEventArgs : VmuxMainEventArgs {
        public VmuxMinorInformationEventArgs(MessageType messageType) : base(messageType) {
            Message = $"VMUX V{Assembly.GetExecutingAssembly().GetName().Version}";
        }

        public readonly string Message;
    }
}
