// Part of the replacement for the missing part of the game's modified LiteNetLib copy;
// the transport is handed to the LiteNetLib 2.1.5 package (alias LNL).
using System;
using System.Buffers.Binary;
using System.Text;

namespace LiteNetLib.Utils
{
	//Reads what NetDataWriter writes
	public class NetDataReader
	{
		private byte[] data;
		private int position;

		public byte[] Data { get { return data; } }
		public int Position { get { return position; } }
		public int Length { get { return data.Length; } }
		public int AvailableBytes { get { return data.Length - position; } }

		public NetDataReader(byte[] source)
		{
			data = source;
		}

		//The bytes from Position on (length -1: all of them) become the whole data, read from 0
		public void SetPositionAsStart(int length)
		{
			data = data.AsSpan(position, length == -1 ? AvailableBytes : length).ToArray();
			position = 0;
		}

		private ReadOnlySpan<byte> Take(int size)
		{
			ReadOnlySpan<byte> span = data.AsSpan(position, size);
			position += size;
			return span;
		}

		public byte GetByte()
		{
			return Take(1)[0];
		}

		public short GetShort()
		{
			return BinaryPrimitives.ReadInt16LittleEndian(Take(2));
		}

		public int GetInt()
		{
			return BinaryPrimitives.ReadInt32LittleEndian(Take(4));
		}

		public long GetLong()
		{
			return BinaryPrimitives.ReadInt64LittleEndian(Take(8));
		}

		public uint GetUInt()
		{
			return BinaryPrimitives.ReadUInt32LittleEndian(Take(4));
		}

		public float GetFloat()
		{
			return BinaryPrimitives.ReadSingleLittleEndian(Take(4));
		}

		public string GetString()
		{
			int count = GetInt();
			return Encoding.UTF8.GetString(Take(count));
		}

		public UnityEngine.Vector3 GetVector3()
		{
			float x = GetFloat();
			float y = GetFloat();
			float z = GetFloat();
			return new UnityEngine.Vector3(x, y, z);
		}

		public long[] GetLongArray()
		{
			long[] values = new long[GetInt()];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = GetLong();
			}
			return values;
		}

		public void GetBytes(byte[] destination, int count)
		{
			Take(count).CopyTo(destination);
		}
	}
}
