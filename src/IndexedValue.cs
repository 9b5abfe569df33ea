/*
 * Wraps a single IConvertible, IComparable value so it can go through a BinaryBuffer either inline
 * or, when the buffer's dictionary is an IndexedDictionary, as an index into that dictionary. Save
 * and Load mirror each other bit for bit. The IConvertible members and the implicit conversions
 * let the wrapper stand in for the bare value, as SerializerBinary does with its type and property
 * ids.
 */
using Platform;
using System;

public partial class IndexedValue<T> : IBinarySaveLoad, IConvertible, IComparable where T : IConvertible, IComparable
{
	public T m_Value;
	private static T sm_DefaultValue;
	public IndexedValue()
	{
	}
	public IndexedValue(string a_Value)
	{
		// Parses the text into T with Serializer.CastPropertyToType.
		this.m_Value = (T)((object)Serializer.CastPropertyToType(typeof(T), a_Value));
	}
	public IndexedValue(T a_Value)
	{
		this.m_Value = a_Value;
	}
	public override string ToString()
	{
		// A null value prints as an empty string.
		return (this.m_Value == null) ? string.Empty : this.m_Value.ToString();
	}
	/// <summary>
	/// With a dictionary, the format is one bit saying whether the value follows inline, then a
	/// compact index. An inline value is registered under that index, so later entries that carry
	/// only the index resolve to it. An index that was never registered throws. Without an
	/// IndexedDictionary the value is read raw.
	/// </summary>
	public object Load(BinaryBuffer a_Buffer)
	{
		IndexedDictionary indexedDictionary = a_Buffer.GetDictionary() as IndexedDictionary;
		if (indexedDictionary != null)
		{
			bool isNew = a_Buffer.ReadBit();
			uint index = a_Buffer.ReadCompactNumber();
			if (!isNew)
			{
				if (!indexedDictionary.GetValue<T>(index, ref this.m_Value))
				{
					throw new Exception(string.Format("Index {0} not found.", index));
				}
			}
			else
			{
				this.m_Value = (T)((object)a_Buffer.Read(typeof(T), false));
				if (!indexedDictionary.SetValue<T>(index, this.m_Value))
				{
					throw new Exception(string.Format("Failed to set index {0}.", index));
				}
			}
		}
		else
		{
			this.m_Value = (T)((object)a_Buffer.Read(typeof(T), false));
		}
		return this;
	}
	public void Save(BinaryBuffer a_Buffer)
	{
		IndexedDictionary indexedDictionary = a_Buffer.GetDictionary() as IndexedDictionary;
		if (indexedDictionary != null)
		{
			uint index;
			// GetIndex decides whether this value must be sent in full; the bit and the index are
			// written in the order Load reads them.
			bool isNew = indexedDictionary.GetIndex<T>(this.m_Value, out index);
			a_Buffer.WriteBit(isNew);
			a_Buffer.WriteCompactNumber(index);
			if (isNew)
			{
				a_Buffer.Write(this.m_Value, false);
			}
		}
		else
		{
			a_Buffer.Write(this.m_Value, false);
		}
	}
	public TypeCode GetTypeCode()
	{
		return this.m_Value.GetTypeCode();
	}
	public bool ToBoolean(IFormatProvider provider)
	{
		return this.m_Value.ToBoolean(provider);
	}
	public byte ToByte(IFormatProvider provider)
	{
		return this.m_Value.ToByte(provider);
	}
	public char ToChar(IFormatProvider provider)
	{
		return this.m_Value.ToChar(provider);
	}
	public DateTime ToDateTime(IFormatProvider provider)
	{
		return this.m_Value.ToDateTime(provider);
	}
	public decimal ToDecimal(IFormatProvider provider)
	{
		return this.m_Value.ToDecimal(provider);
	}
	public double ToDouble(IFormatProvider provider)
	{
		return this.m_Value.ToDouble(provider);
	}
	public short ToInt16(IFormatProvider provider)
	{
		return this.m_Value.ToInt16(provider);
	}
	public int ToInt32(IFormatProvider provider)
	{
		return this.m_Value.ToInt32(provider);
	}
	public long ToInt64(IFormatProvider provider)
	{
		return this.m_Value.ToInt64(provider);
	}
	public sbyte ToSByte(IFormatProvider provider)
	{
		return this.m_Value.ToSByte(provider);
	}
	public float ToSingle(IFormatProvider provider)
	{
		return this.m_Value.ToSingle(provider);
	}
	public string ToString(IFormatProvider provider)
	{
		return this.m_Value.ToString(provider);
	}
	public object ToType(Type conversionType, IFormatProvider provider)
	{
		return this.m_Value.ToType(conversionType, provider);
	}
	public ushort ToUInt16(IFormatProvider provider)
	{
		return this.m_Value.ToUInt16(provider);
	}
	public uint ToUInt32(IFormatProvider provider)
	{
		return this.m_Value.ToUInt32(provider);
	}
	public ulong ToUInt64(IFormatProvider provider)
	{
		return this.m_Value.ToUInt64(provider);
	}
	public override bool Equals(object obj)
	{
		// Equality goes through CompareTo, while the hash comes from m_Value alone.
		return this.CompareTo(obj) == 0;
	}
	public override int GetHashCode()
	{
		return this.m_Value.GetHashCode();
	}
	public static implicit operator T(IndexedValue<T> a_Value)
	{
		// A null wrapper converts to sm_DefaultValue instead of throwing.
		return (a_Value == null) ? IndexedValue<T>.sm_DefaultValue : a_Value.m_Value;
	}
	public static implicit operator IndexedValue<T>(T a_Value)
	{
		return new IndexedValue<T>(a_Value);
	}
}
