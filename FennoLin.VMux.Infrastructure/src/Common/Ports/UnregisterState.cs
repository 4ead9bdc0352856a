/*
 * Outcome codes for unregistering a port; Unknown comes first, so it is the default value.
 */
namespace FennoLin.VMux.Infrastructure.Common.Ports
{
	public enum UnregisterState
	{
		Unknown,
		Successful,
		Fail,
		EmptyList,
		NotInList,
		DeviceNull,
		ComportNull
	}
}
