using FennoLin.VMux.Core.Enums;

namespace FennoLin.VMux.Infrastructure.Common.Ports.Output
{
    public class UnknownOutputPort : PortBase 
    {
        public UnknownOutputPort()
        {
            // Placeholder for OutputPortType.Unknown. Connect, Disconnect and InitializePort do
            // nothing, so selecting it sends nothing anywhere.
            OutputPortType = OutputPortType.Unknown;
        }

        public override void Connect()
        {
            
        }

        public override void Disconnect()
        {
            
        }

        public override void InitializePort()
        {
            
        }
    }
}
