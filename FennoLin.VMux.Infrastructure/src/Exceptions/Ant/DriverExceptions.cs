/*
 * Declares three exception types for ANT USB dongle, USB device and channel device failures, each
 * passing its message straight to the base Exception.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Exceptions.Ant
{
	public class AntUsbDongleDoesNotExistException : Exception
	{
		public AntUsbDongleDoesNotExistException(string message) : base(message)
		{
		}
	}

	public class AntUsbDeviceException : Exception
	{
		public AntUsbDeviceException(string message) : base(message)
		{
		}
	}

	public class MahrChannelAntDeviceNotAvailableException : Exception
	{
		public MahrChannelAntDeviceNotAvailableException(string message) : base(message)
		{
		}
	}
}
