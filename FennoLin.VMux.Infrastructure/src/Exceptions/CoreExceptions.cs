/*
 * Declares three exception types for port opening, port conflicts and single-instance devices;
 * each only forwards its message to Exception and adds no state.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Exceptions
{
	public class CannotOpenPortException : Exception
	{
		public CannotOpenPortException(string message) : base(message)
		{
		}
	}

	public class PortIsAlreadyInUseException : Exception
	{
		public PortIsAlreadyInUseException(string message) : base(message)
		{
		}
	}

	public class OneDeviceInstanceOnlyException : Exception
	{
		public OneDeviceInstanceOnlyException(string message) : base(message)
		{
		}
	}
}
