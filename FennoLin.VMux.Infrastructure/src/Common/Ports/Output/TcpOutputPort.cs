using System;

namespace FennoLin.VMux.Infrastructure.Common.Ports.Output
{
	[Serializable]
	public sealed class TcpOutputPort : PortBase
	{
		#region Ctor

		public TcpOutputPort()
		{
			// Fixed name; connect, send and receive come only from PortBase.
			PortName = "TCP";
		}

		#endregion //Ctor

		#region Methods

		public override void Disconnect()
		{
            
		}

		public override void Dispose()
		{
           
		}
		#endregion //Methods
	}
}
