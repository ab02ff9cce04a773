// Part of the replacement for the missing part of the game's modified LiteNetLib copy;
// the transport is handed to the LiteNetLib 2.1.5 package (alias LNL).
using System;
using System.Buffers.Binary;
using System.Text;

namespace LiteNetLib.Utils
{
	//Little-endian; strings are an int byte count then UTF-8; arrays an int count then the items
	public class NetDataWriter
	{
		private byte[] buffer;
		private int position;
		private readonly bool autoResize;

		public byte[] Data { get { return buffer; } }
		public int Length { get { return position; } }

		public NetDataWriter() : this(64, true)
		{
		}

		public NetDataWriter(int initialSize, bool autoResize)
		{
			buffer = new byte[initialSize];
			this.autoResize = autoResize;
		}

		public static NetDataWriter FromBytes(byte[] bytes, bool copy)
		{
			NetDataWriter writer = new NetDataWriter(0, true);
			writer.buffer = copy ? (byte[])bytes.Clone() : bytes;
			writer.position = bytes.Length;
			return writer;
		}

		public void Reset()
		{
			position = 0;
		}

		private Span<byte> Take(int size)
		{
			int needed = position + size;
			if (autoResize && needed > buffer.Length)
			{
				Array.Resize(ref buffer, Math.Max(needed, buffer.Length * 2));
			}
			Span<byte> span = buffer.AsSpan(position, size);
			position = needed;
			return span;
		}

		public void Put(byte value)
		{
			Take(1)[0] = value;
		}

		public void Put(short value)
		{
			BinaryPrimitives.WriteInt16LittleEndian(Take(2), value);
		}

		public void Put(int value)
		{
			BinaryPrimitives.WriteInt32LittleEndian(Take(4), value);
		}

		public void Put(long value)
		{
			BinaryPrimitives.WriteInt64LittleEndian(Take(8), value);
		}

		public void Put(uint value)
		{
			BinaryPrimitives.WriteUInt32LittleEndian(Take(4), value);
		}

		public void Put(float value)
		{
			BinaryPrimitives.WriteSingleLittleEndian(Take(4), value);
		}

		public void Put(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			Put(bytes.Length);
			Put(bytes);
		}

		public void Put(byte[] data, int offset, int length)
		{
			data.AsSpan(offset, length).CopyTo(Take(length));
		}

		public void Put(byte[] data)
		{
			Put(data, 0, data.Length);
		}

		public void Put(UnityEngine.Vector3 value)
		{
			Put(value.x);
			Put(value.y);
			Put(value.z);
		}

		public void PutArray(long[] values)
		{
			Put(values.Length);
			foreach (long value in values)
			{
				Put(value);
			}
		}
	}
}
