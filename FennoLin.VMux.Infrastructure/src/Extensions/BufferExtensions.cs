/*
 * Copies an IBuffer's full contents into a new byte array sized to buffer.Length, reading through
 * a DataReader that is disposed afterwards.
 */
using System;
using Windows.Storage.Streams;

namespace FennoLin.VMux.Infrastructure.Extensions
{
	public static class BufferExtensions
	{
		public static byte[] ReadBufferToBytes(this IBuffer buffer)
		{
			var index = (int)buffer.Length;
			using (var reader = DataReader.FromBuffer(buffer))
			{
				var data = new Byte[index];

				reader.ReadBytes(data);
				return data;
			}
		}
	}
}
