/*
 * Declares exception types for BLE USB devices, repeated Bluetooth devices and virtual channels.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Exceptions
{
	public class BleUsbDeviceException : Exception
	{
		public BleUsbDeviceException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Raised when a second Bluetooth device is added.
	/// </summary>
	public class BluetoothDeviceAlreadyInUseException : Exception
	{
		/// <summary>
		/// Takes no message, so every instance carries the same text from the resource entry.
		/// </summary>
		public BluetoothDeviceAlreadyInUseException() : base(Properties.Resources.BtDeviceAlreadyInUse)
		{
		}
	}

	public class VirtualChannelException : Exception
	{
		public VirtualChannelException(string message) : base(message)
		{
		}
	}
}
