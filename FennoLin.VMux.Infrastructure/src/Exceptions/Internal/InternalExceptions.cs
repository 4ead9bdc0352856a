/*
 * Declares ten internal exception types, eight in a core group and two in a device group, each
 * only forwarding its message to Exception. Because they are internal, code outside this assembly
 * can name them only through a base type such as Exception.
 */
using System;

namespace FennoLin.VMux.Infrastructure.Exceptions.Internal
{
	/// <summary>
	/// The core group runs from One to Eight; none adds members, so a catch block can tell them
	/// apart only by type.
	/// </summary>
	internal class InternalCoreExceptionOne : Exception
	{
		public InternalCoreExceptionOne(string message) : base(message)
		{
		}
	}

	internal class InternalCoreExceptionTwo : Exception
	{
		public InternalCoreExceptionTwo(string message) : base(message)
		{
		}
	}

	internal class InternalCoreExceptionThree : Exception
	{
		public InternalCoreExceptionThree(string message) : base(message)
		{
		}
	}

	internal class InternalCoreExceptionFour : Exception
	{
		public InternalCoreExceptionFour(string message) : base(message)
		{
		}
	}

	internal class InternalCoreExceptionFive : Exception
	{
		public InternalCoreExceptionFive(string message) : base(message)
		{
		}
	}

	internal class InternalCoreExceptionSix : Exception
	{
		public InternalCoreExceptionSix(string message) : base(message)
		{
		}
	}

	internal class InternalCoreExceptionSeven : Exception
	{
		public InternalCoreExceptionSeven(string message) : base(message)
		{
		}
	}

	internal class InternalCoreExceptionEight : Exception
	{
		public InternalCoreExceptionEight(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// The device group has two types, also told apart only by type.
	/// </summary>
	internal class InternalDeviceExceptionOne : Exception
	{
		public InternalDeviceExceptionOne(string message) : base(message)
		{
		}
	}

	internal class InternalDeviceExceptionTwo : Exception
	{
		public InternalDeviceExceptionTwo(string message) : base(message)
		{
		}
	}
}
