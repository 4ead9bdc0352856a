namespace FennoLin.VMux.Infrastructure.Common
{
	/// <summary>
	/// Insertion and removal of a serial device.
	/// </summary>
	public enum ComportMonitorEventType
	{
		Insertion,
		Removal,
		None,
	}
}
