using System;
using System.IO;
using System.Text;

/// <summary>
/// A buffer written and read bit by bit: numbers in their full width (in the byte order chosen),
/// bools as one bit, strings and container sizes with a compact length. Positions count bits;
/// GetPosition/Seek move whole bytes, keeping the offset within the byte.
/// </summary>
public class BinaryBuffer
{
	/// <summary>
	/// A table of indexed values that travels with the buffer (see IndexedDictionary).
	/// </summary>
	public interface IDictionary
	{
	}

	private byte[] m_data;
	private readonly uint m_maxSize;
	private readonly bool m_littleEndian;
	private uint m_bitPosition;
	private uint m_bitSize;
	private IDictionary m_dictionary;
	private bool m_compressedIndex;

	/// <summary>
	/// An empty buffer to write, of at most a_maxSize bytes.
	/// </summary>
	public BinaryBuffer(bool a_littleEndian, uint a_maxSize, IDictionary a_dictionary)
	{
		m_littleEndian = a_littleEndian;
		m_maxSize = a_maxSize;
		m_data = new byte[Math.Min(a_maxSize, 256u)];
		m_dictionary = a_dictionary;
	}

	/// <summary>
	/// A buffer to read a_data, written little-endian.
	/// </summary>
	public BinaryBuffer(byte[] a_data, IDictionary a_dictionary)
	{
		m_littleEndian = true;
		m_data = (byte[])a_data.Clone();
		m_maxSize = (uint)m_data.Length;
		m_bitSize = (uint)m_data.Length * 8;
		m_dictionary = a_dictionary;
	}

	public IDictionary GetDictionary()
	{
		return m_dictionary;
	}

	public void SetDictionary(IDictionary a_dictionary)
	{
		m_dictionary = a_dictionary;
	}

	/// <summary>
	/// With a compressed index, IndexedValue&lt;uint&gt;s outside a dictionary take a compact number.
	/// </summary>
	public void SetCompressedIndex(bool a_compressed)
	{
		m_compressedIndex = a_compressed;
	}

	public void SeekStart()
	{
		m_bitPosition = 0;
	}

	/// <summary>
	/// The bytes written, all of them or from the current position on.
	/// </summary>
	public byte[] GetBuffer(bool a_fromPosition)
	{
		uint start = a_fromPosition ? GetPosition() : 0;
		byte[] result = new byte[Math.Max(0, (int)((m_bitSize + 7) / 8) - (int)start)];
		Array.Copy(m_data, start, result, 0, result.Length);
		return result;
	}

	public void Clear()
	{
		m_bitPosition = 0;
		m_bitSize = 0;
		Array.Clear(m_data, 0, m_data.Length);
	}

	public uint GetPosition()
	{
		return m_bitPosition / 8;
	}

	public void Seek(uint a_position)
	{
		SeekBit(a_position * 8 + m_bitPosition % 8);
	}

	public uint GetBitPosition()
	{
		return m_bitPosition;
	}

	public void SeekBit(uint a_bitPosition)
	{
		m_bitPosition = a_bitPosition;
		if (m_bitPosition > m_bitSize)
		{
			Reserve(m_bitPosition);
			m_bitSize = m_bitPosition;
		}
	}

	public uint GetBitSize()
	{
		return m_bitSize;
	}

	public void AlignWrite()
	{
		while (m_bitPosition % 8 != 0)
		{
			WriteBit(false);
		}
	}

	public void AlignRead()
	{
		m_bitPosition = (m_bitPosition + 7) / 8 * 8;
	}

	public void WriteBit(bool a_bit)
	{
		Reserve(m_bitPosition + 1);
		int mask = 1 << (int)(m_bitPosition % 8);
		m_data[m_bitPosition / 8] = (byte)(a_bit ? m_data[m_bitPosition / 8] | mask : m_data[m_bitPosition / 8] & ~mask);
		if (++m_bitPosition > m_bitSize)
		{
			m_bitSize = m_bitPosition;
		}
	}

	public bool ReadBit()
	{
		if (m_bitPosition >= m_bitSize)
		{
			throw new EndOfStreamException("BinaryBuffer read past its end");
		}
		bool bit = (m_data[m_bitPosition / 8] & (1 << (int)(m_bitPosition % 8))) != 0;
		++m_bitPosition;
		return bit;
	}

	/// <summary>
	/// A number in 6, 10, 18 or 34 bits: a 2-bit size class, then 4, 8, 16 or 32 bits.
	/// </summary>
	public void WriteCompactNumber(uint a_value)
	{
		int sizeClass = a_value < 16 ? 0 : a_value < 256 ? 1 : a_value < 65536 ? 2 : 3;
		WriteBits((ulong)sizeClass, 2);
		WriteBits(a_value, 4 << sizeClass);
	}

	public uint ReadCompactNumber()
	{
		int sizeClass = (int)ReadBits(2);
		return (uint)ReadBits(4 << sizeClass);
	}

	public void WriteContainerSize(uint a_size)
	{
		WriteCompactNumber(a_size);
	}

	public uint ReadContainerSize()
	{
		return ReadCompactNumber();
	}

	public void WriteBinaryString(string a_value)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(a_value ?? string.Empty);
		WriteCompactNumber((uint)bytes.Length);
		foreach (byte b in bytes)
		{
			WriteBits(b, 8);
		}
	}

	public string ReadBinaryString()
	{
		byte[] bytes = new byte[ReadCompactNumber()];
		for (int i = 0; i < bytes.Length; ++i)
		{
			bytes[i] = (byte)ReadBits(8);
		}
		return Encoding.UTF8.GetString(bytes);
	}

	public void Write(int a_value)
	{
		WriteNumber((uint)a_value, 4);
	}

	public int ReadInt32()
	{
		return (int)ReadNumber(4);
	}

	public uint ReadUInt32()
	{
		return (uint)ReadNumber(4);
	}

	public long ReadInt64()
	{
		return (long)ReadNumber(8);
	}

	public float ReadFloat()
	{
		return BitConverter.Int32BitsToSingle((int)ReadNumber(4));
	}

	/// <summary>
	/// Writes a value of a type the buffer knows (numbers, bool, char, string, IBinarySaveLoad);
	/// false, writing nothing, for any other type.
	/// </summary>
	public bool Write(object a_value, bool a_align)
	{
		if (a_value == null || a_value is Enum)
		{
			return false;
		}
		if (a_align)
		{
			AlignWrite();
		}
		IndexedValue<uint> index = a_value as IndexedValue<uint>;
		if (index != null && m_compressedIndex && !(m_dictionary is IndexedDictionary))
		{
			WriteCompactNumber(index.m_Value);
			return true;
		}
		switch (Type.GetTypeCode(a_value.GetType()))
		{
			case TypeCode.Boolean: WriteBit((bool)a_value); return true;
			case TypeCode.Byte: WriteNumber((byte)a_value, 1); return true;
			case TypeCode.SByte: WriteNumber((ulong)(sbyte)a_value, 1); return true;
			case TypeCode.Char: WriteNumber((char)a_value, 2); return true;
			case TypeCode.Int16: WriteNumber((ulong)(short)a_value, 2); return true;
			case TypeCode.UInt16: WriteNumber((ushort)a_value, 2); return true;
			case TypeCode.Int32: WriteNumber((ulong)(int)a_value, 4); return true;
			case TypeCode.UInt32: WriteNumber((uint)a_value, 4); return true;
			case TypeCode.Int64: WriteNumber((ulong)(long)a_value, 8); return true;
			case TypeCode.UInt64: WriteNumber((ulong)a_value, 8); return true;
			case TypeCode.Single: WriteNumber((uint)BitConverter.SingleToInt32Bits((float)a_value), 4); return true;
			case TypeCode.Double: WriteNumber((ulong)BitConverter.DoubleToInt64Bits((double)a_value), 8); return true;
			case TypeCode.String: WriteBinaryString((string)a_value); return true;
		}
		IBinarySaveLoad saveLoad = a_value as IBinarySaveLoad;
		if (saveLoad != null)
		{
			saveLoad.Save(this);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads a value of a type the buffer knows; null, reading nothing, for any other type.
	/// </summary>
	public object Read(Type a_type, bool a_align)
	{
		if (a_type.IsEnum)
		{
			return null;
		}
		if (a_align)
		{
			AlignRead();
		}
		if (a_type == typeof(IndexedValue<uint>) && m_compressedIndex && !(m_dictionary is IndexedDictionary))
		{
			return new IndexedValue<uint>(ReadCompactNumber());
		}
		switch (Type.GetTypeCode(a_type))
		{
			case TypeCode.Boolean: return ReadBit();
			case TypeCode.Byte: return (byte)ReadNumber(1);
			case TypeCode.SByte: return (sbyte)ReadNumber(1);
			case TypeCode.Char: return (char)ReadNumber(2);
			case TypeCode.Int16: return (short)ReadNumber(2);
			case TypeCode.UInt16: return (ushort)ReadNumber(2);
			case TypeCode.Int32: return (int)ReadNumber(4);
			case TypeCode.UInt32: return (uint)ReadNumber(4);
			case TypeCode.Int64: return (long)ReadNumber(8);
			case TypeCode.UInt64: return ReadNumber(8);
			case TypeCode.Single: return BitConverter.Int32BitsToSingle((int)ReadNumber(4));
			case TypeCode.Double: return BitConverter.Int64BitsToDouble((long)ReadNumber(8));
			case TypeCode.String: return ReadBinaryString();
		}
		if (typeof(IBinarySaveLoad).IsAssignableFrom(a_type))
		{
			return ((IBinarySaveLoad)Activator.CreateInstance(a_type)).Load(this);
		}
		return null;
	}

	private void WriteNumber(ulong a_value, int a_bytes)
	{
		for (int i = 0; i < a_bytes; ++i)
		{
			WriteBits(a_value >> (8 * (m_littleEndian ? i : a_bytes - 1 - i)), 8);
		}
	}

	private ulong ReadNumber(int a_bytes)
	{
		ulong value = 0;
		for (int i = 0; i < a_bytes; ++i)
		{
			value |= ReadBits(8) << (8 * (m_littleEndian ? i : a_bytes - 1 - i));
		}
		return value;
	}

	private void WriteBits(ulong a_value, int a_count)
	{
		for (int i = 0; i < a_count; ++i)
		{
			WriteBit(((a_value >> i) & 1) != 0);
		}
	}

	private ulong ReadBits(int a_count)
	{
		ulong value = 0;
		for (int i = 0; i < a_count; ++i)
		{
			if (ReadBit())
			{
				value |= 1ul << i;
			}
		}
		return value;
	}

	private void Reserve(uint a_bits)
	{
		uint bytes = (a_bits + 7) / 8;
		if (bytes > m_maxSize)
		{
			throw new InternalBufferOverflowException("BinaryBuffer is full at " + m_maxSize + " bytes");
		}
		if (bytes > m_data.Length)
		{
			Array.Resize(ref m_data, (int)Math.Min(m_maxSize, Math.Max(bytes, (uint)m_data.Length * 2)));
		}
	}
}
