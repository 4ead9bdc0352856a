/*
 * A channel that does nothing: every override only writes a verbose log entry naming its method,
 * with no port traffic, timer, data event or Measurement change. ChannelCreator leaves Dummy
 * devices without any new channel or view model.
 */
using FennoLin.Common.Logger;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Properties;
using FennoLin.VMux.Infrastructure.Services.UserDialogServices;

namespace FennoLin.VMux.Infrastructure.Models.Channels
{
    public sealed class DummyChannel : ChannelBase
    {
        /// <summary>
        /// No telegram string is set, so this channel has nothing to send.
        /// </summary>
        protected override void SetVirtualChannelAsTelegramString()
        {
            MessageLogger<DummyChannel>.LogVerbose("SetVirtualChannelAsTelegramString", "DUMMY", "It's just an dummy channel!");
        }

	    public override void Dispose()
	    {
		    MessageLogger<DummyChannel>.LogVerbose("Dispose", "DUMMY", "It's just an dummy channel!");
	    }

	    public override void InitializeChannel()
	    {
			MessageLogger<DummyChannel>.LogVerbose("InitializeChannel", "DUMMY", "It's just an dummy channel!");
		}

	    /// <summary>
	    /// The baseID argument is ignored and no measurement is produced.
	    /// </summary>
	    public override void GetMeasurement(string baseID = null)
	    {
			MessageLogger<DummyChannel>.LogVerbose("GetMeasurement", "DUMMY", "It's just an dummy channel!");
		}

	    public override void Connect()
	    {
			MessageLogger<DummyChannel>.LogVerbose("Connect", "DUMMY",  "It's just an dummy channel!");
		}

	    public override void Disconnect()
	    {
		    MessageLogger<DummyChannel>.LogVerbose("Disconnect", "DUMMY",  "It's just an dummy channel!");
		}

	    public override void Enable()
	    {
		    MessageLogger<DummyChannel>.LogVerbose("Enable", "DUMMY",  "It's just an dummy channel!");
		}

	    public override void Disable()
	    {
		    MessageLogger<DummyChannel>.LogVerbose("Disable", "DUMMY", "It's just an dummy channel!");
		}
    }
}
