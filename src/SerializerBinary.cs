/*
 * Turns object graphs into a BinaryBuffer and back by reflection. SaveObject writes a type id,
 * then each field from the type's PropertyList whose flags include all the requested flags,
 * recursing through SaveProperty for arrays, lists and nested classes. LoadObject and LoadProperty
 * read the same sequence in the same order, so writer and reader must agree on options, flags,
 * versionable mode and property lists. In versionable mode every object and property carries a
 * bit-size header, which lets the reader skip properties it does not recognise. Save and Load are
 * the entry points, and Load reads whatever the buffer holds, for example after SetData.
 */
using Platform;
using Platform.Logging;
using Platform.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class SerializerBinary : Serializer
{
    /// <summary>
    /// Bit flags: 0x1 stores the options word at the start of the data, 0x2 turns on the buffer's
    /// compressed index, 0x4 saves enums by name, and 0x8 is zlib compression, which Save and Load
    /// reject. The combined names are sums of these bits, e.g. CURRENT_BIO 0x7 = 0x1 + 0x2 + 0x4
    /// and COMPACT_BIO 0xA = 0x2 + 0x8.
    /// </summary>
    public enum Options
    {
        BIO_ENCODE_OPTIONS = 0x1,
        BIO_COMPRESSED_INDEX = 0x2,
        BIO_VERSIONED_ENUM = 0x4,
        BIO_ZLIB_COMPRESS = 0x8,
        DEFAULT_BIO = 0x2,
        COMPACT_BIO = 0xA,
        ROBUST_BIO = 0x5,
        CURRENT_BIO = 0x7,
        BIO_DEFAULT = 0x2,
        BIO_CURRENT = 0x7
    }

    public const bool LITTLE_ENDIAN = true;
    /// <summary>
    /// When true, objects and properties get size headers (see SaveObject); the writer and the
    /// reader must use the same setting.
    /// </summary>
    private bool m_bVersionable;
    /// <summary>
    /// Bits from Options; the default 2 turns on only the compressed index.
    /// </summary>
    private int m_nOptions = 2;
    /// <summary>
    /// Handed to every buffer this class creates; when it is an IndexedDictionary, IndexedValue
    /// fields such as type ids are written as indices into it.
    /// </summary>
    private BinaryBuffer.IDictionary m_pDictionary;
    private BinaryBuffer m_Buffer;

    /// <summary>
    /// m_pDictionary is still null at this point, so this buffer starts without a dictionary.
    /// </summary>
    public SerializerBinary()
    {
        this.m_nOptions = 2;
        this.m_Buffer = new BinaryBuffer(true, MAX_BINARY_SIZE, this.m_pDictionary);
        this.m_Buffer.SetCompressedIndex((this.m_nOptions & 2) != 0);
    }

    public SerializerBinary(BinaryBuffer.IDictionary a_pDictionary = null)
    {
        this.m_nOptions = 2;
        this.m_pDictionary = a_pDictionary;
        this.m_Buffer = new BinaryBuffer(true, MAX_BINARY_SIZE, this.m_pDictionary);
        this.m_Buffer.SetCompressedIndex((this.m_nOptions & 2) != 0);
    }

    public SerializerBinary(bool a_bVersionable, BinaryBuffer.IDictionary a_pDictionary = null)
    {
        this.m_nOptions = 2;
        this.m_pDictionary = a_pDictionary;
        this.m_Buffer = new BinaryBuffer(true, MAX_BINARY_SIZE, this.m_pDictionary);
        this.m_Buffer.SetCompressedIndex((this.m_nOptions & 2) != 0);
        this.m_bVersionable = a_bVersionable;
    }

    public SerializerBinary(bool a_bVersionable, int a_nOptions, BinaryBuffer.IDictionary a_pDictionary = null)
    {
        this.m_pDictionary = a_pDictionary;
        this.m_Buffer = new BinaryBuffer(true, MAX_BINARY_SIZE, this.m_pDictionary);
        // The compressed index follows bit 0x2 of a_nOptions, the same value stored in m_nOptions
        // below.
        this.m_Buffer.SetCompressedIndex((a_nOptions & 2) != 0);
        this.m_bVersionable = a_bVersionable;
        this.m_nOptions = a_nOptions;
    }

    public SerializerBinary(bool a_bVersionable, uint a_bufferSize, int a_nOptions, BinaryBuffer.IDictionary a_pDictionary = null)
    {
        this.m_nOptions = a_nOptions;
        this.m_pDictionary = a_pDictionary;
        this.m_Buffer = new BinaryBuffer(true, a_bufferSize, this.m_pDictionary);
        this.m_Buffer.SetCompressedIndex((this.m_nOptions & 2) != 0);
        this.m_bVersionable = a_bVersionable;
    }

    /// <summary>
    /// Adopts the dictionary the given buffer already has instead of taking one as a parameter.
    /// </summary>
    public SerializerBinary(BinaryBuffer a_Buffer, bool a_bVersionable, int a_nOptions = 2)
    {
        this.m_nOptions = a_nOptions;
        this.m_pDictionary = a_Buffer.GetDictionary();
        this.m_Buffer = a_Buffer;
        this.m_Buffer.SetCompressedIndex((this.m_nOptions & 2) != 0);
        this.m_Buffer.SetDictionary(this.m_pDictionary);
        this.m_bVersionable = a_bVersionable;
    }

    public SerializerBinary(BinaryBuffer a_Buffer)
    {
        this.m_nOptions = 2;
        this.m_pDictionary = a_Buffer.GetDictionary();
        this.m_Buffer = a_Buffer;
        this.m_Buffer.SetDictionary(this.m_pDictionary);
        this.m_Buffer.SetCompressedIndex((this.m_nOptions & 2) != 0);
        this.m_bVersionable = false;
    }

    public override byte[] GetData()
    {
        // Rewinds to the start before taking the bytes, so a following Load reads from the
        // beginning.
        this.m_Buffer.SeekStart();
        return this.m_Buffer.GetBuffer(false);
    }

    public override void SetData(byte[] a_Data)
    {
        // Input that SecureFile reports as encrypted is decoded first; the bytes then replace the
        // buffer, which keeps the current dictionary and compressed-index setting.
        if (SecureFile.IsEncrypted(a_Data))
        {
            a_Data = SecureFile.Decode(a_Data);
        }
        this.m_Buffer = new BinaryBuffer(a_Data, this.m_pDictionary);
        this.m_Buffer.SetCompressedIndex((this.m_nOptions & 2) != 0);
    }

    public override void Save(object a_pObject, PropertyFlags a_nFlags)
    {
        // Writing always restarts from an empty buffer: the options word first when bit 0x1 is
        // set, then the root object. Bit 0x8 throws only after the object has been written.
        this.m_Buffer.Clear();
        if ((this.m_nOptions & 1) != 0)
        {
            this.m_Buffer.Write(this.m_nOptions);
        }
        this.SaveObject(a_pObject, a_nFlags);
        if ((this.m_nOptions & 8) != 0)
        {
            throw new Exception("BIO_ZLIB_COMPRESS option not currently supported!");
        }
    }

    public override object Load(PropertyFlags a_nFlags)
    {
        // With bit 0x1 set, the stored options word replaces m_nOptions, so later enum decoding
        // follows the writer's options rather than this instance's.
        if ((this.m_nOptions & 1) != 0)
        {
            this.m_nOptions = this.m_Buffer.ReadInt32();
        }
        if ((this.m_nOptions & 8) != 0)
        {
            throw new Exception("BIO_ZLIB_COMPRESS option not currently supported!");
        }
        return this.LoadObject(a_nFlags);
    }

    public bool IsVersionable()
    {
        return this.m_bVersionable;
    }

    public int GetOptions()
    {
        return this.m_nOptions;
    }

	public BinaryBuffer.IDictionary GetDictionary()
	{
		return this.m_pDictionary;
	}

    public void SetDictionary(BinaryBuffer.IDictionary a_pDictionary)
    {
        this.m_pDictionary = a_pDictionary;
        this.m_Buffer.SetDictionary(this.m_pDictionary);
    }

    public BinaryBuffer GetBuffer()
    {
        return this.m_Buffer;
    }

    public void SetVersionable(bool a_bVersionable)
    {
        this.m_bVersionable = a_bVersionable;
    }

    public void SetOptions(int a_nOptions)
    {
        this.m_nOptions = a_nOptions;
    }

    public void SetBuffer(BinaryBuffer a_Buffer)
    {
        this.m_Buffer = a_Buffer;
    }

    public void Clear()
    {
        this.m_Buffer.Clear();
    }

	protected virtual void PreSaveObject(object a_pObject, PropertyFlags a_nFlags)
	{
		if (a_pObject != null)
		{
			// The id comes from ClassAlias.ResolveParent of the runtime type and is written as an
			// IndexedValue<uint>, so with an IndexedDictionary a repeated type costs only an
			// index. A null object writes 0, which PreLoadObject reads back as null.
			IndexedValue<uint> val = Serializer.GetTypeID(ClassAlias.ResolveParent(a_pObject.GetType()));
			this.m_Buffer.Write(val, false);
		}
		else
		{
			this.m_Buffer.Write(0u, false);
		}
	}

    protected virtual void SaveObject(object a_pObject, PropertyFlags a_nFlags)
    {
        this.PreSaveObject(a_pObject, a_nFlags);
        if (a_pObject != null)
        {
            // The OnPreSave and OnPostSave hooks run only for non-null objects, around the field
            // writes.
            Serializer.InvokeObjectFunction(a_pObject, "OnPreSave");
            Type type = a_pObject.GetType();
            Serializer.PropertyList propertyList = Serializer.PropertyList.GetOrCreate(type);
            if (propertyList == null)
            {
                object[] args = new object[] {type.Name };
                throw new Exception(string.Format("null PropertyList on type {0}", args));
            }
            if (this.m_bVersionable)
            {
                // Layout: 4 bytes reserved for the object's size, then for each property 4 bytes
                // for its size, its id and its value padded to alignment. Each size is filled in
                // afterwards and counts bits from the start of its own size field.
                uint objectStart = this.m_Buffer.GetBitPosition();
                this.m_Buffer.Seek(this.m_Buffer.GetPosition() + 4);
                foreach (Serializer.Property property in propertyList.m_Properties)
                {
                    // A property is written only if its flags contain every bit of a_nFlags;
                    // LoadObject applies the same test.
                    if ((property.m_eFlags & a_nFlags) == a_nFlags)
                    {
                        uint propertyStart = this.m_Buffer.GetBitPosition();
                        this.m_Buffer.Seek(this.m_Buffer.GetPosition() + 4);
                        IndexedValue<uint> val = new IndexedValue<uint>(property.m_nID);
                        this.m_Buffer.Write(val, false);
                        FieldInfo field = property.m_pField;
                        this.SaveProperty(a_pObject, field.Name, field.FieldType, field.GetValue(a_pObject), a_nFlags);
                        // Aligning before measuring keeps the stored size equal to the point
                        // LoadObject reaches after its own AlignRead.
                        this.m_Buffer.AlignWrite();
                        uint propertyEnd = this.m_Buffer.GetBitPosition();
                        // Back-patch, for example: a property starting at bit 64 and ending at bit
                        // 160 gets 96 written at bit 64, and writing then resumes at bit 160.
                        this.m_Buffer.SeekBit(propertyStart);
                        this.m_Buffer.Write(propertyEnd - propertyStart, false);
                        this.m_Buffer.SeekBit(propertyEnd);
                    }
                }
                uint objectEnd = this.m_Buffer.GetBitPosition();
                this.m_Buffer.SeekBit(objectStart);
                this.m_Buffer.Write(objectEnd - objectStart, false);
                this.m_Buffer.SeekBit(objectEnd);
            }
            else
            {
                // Without headers, fields follow each other in PropertyList order, and the reader
                // can neither skip nor reorder them.
                foreach (Serializer.Property property in propertyList.m_Properties)
                {
                    if ((property.m_eFlags & a_nFlags) == a_nFlags)
                    {
                        FieldInfo field = property.m_pField;
                        this.SaveProperty(a_pObject, field.Name, field.FieldType, field.GetValue(a_pObject), a_nFlags);
                    }
                }
            }
            Serializer.InvokeObjectFunction(a_pObject, "OnPostSave");
        }
    }

    /// <summary>
    /// Tries the buffer's own Write first. The type branches below run only when Write reports it
    /// could not handle the value. Any exception is rethrown wrapped with the property name and
    /// type, so a nested failure produces a message wrapped once per level.
    /// </summary>
    protected virtual void SaveProperty(object a_pObject, string a_sPropertyName, Type a_pType, object a_pData, PropertyFlags a_nFlags)
    {
        try
        {
            if ((a_pData == null) && (a_pType == typeof(string)))
            {
                a_pData = string.Empty;
            }
            // A null value of another type becomes a default instance of the declared type. If the
            // type has no parameterless constructor, the value stays null and is handled below;
            // for example, a null class field is saved as type id 0 through SaveObject.
            if (a_pData == null)
            {
                try
                {
                    a_pData = Activator.CreateInstance(a_pType);
                }
                catch (MissingMethodException)
                {
                    Platform.Logging.Logger.LogWarning("SerializerBinary", "Failed to make default type " + a_pType.Name);
                }
            }
            if ((a_pData == null) || !this.m_Buffer.Write(a_pData, false))
            {
                if (a_pType.IsArray)
                {
                    if (a_pData != null)
                    {
                        Array array = (Array)a_pData;
                        this.m_Buffer.WriteContainerSize((uint)array.Length);
                        foreach (object element in array)
                        {
                            // Each element is saved using its runtime type (a null one as the array's
                            // element type). LoadProperty reads using the declared element type, so
                            // the two must match.
                            this.SaveProperty(a_pObject, a_sPropertyName, element != null ? element.GetType() : a_pType.GetElementType(), element, a_nFlags);
                        }
                    }
                    else
                    {
                        // A null array arrives here after the failed default instance above and is
                        // saved as length 0, so it loads back as an empty array, not null.
                        this.m_Buffer.WriteContainerSize(0);
                    }
                    return;
                }
                if (a_pData is IList)
                {
                    IList list = (IList)a_pData;
                    this.m_Buffer.WriteContainerSize((uint)list.Count);
                    foreach (object item in list)
                    {
                        if (item == null)
                        {
                            // A null list item is passed as the list's item type, which falls into
                            // the default-instance path above.
                            this.SaveProperty(a_pObject, a_sPropertyName, Serializer.GetContainedType(a_pType), item, a_nFlags);
                        }
                        else
                        {
                            this.SaveProperty(a_pObject, a_sPropertyName, item.GetType(), item, a_nFlags);
                        }
                    }
                    return;
                }
                if (a_pType.IsEnum)
                {
                    // With bit 0x4 the enum's name is stored, so loading does not depend on its
                    // numeric value; otherwise its int value is stored. LoadProperty must see the
                    // same bit.
                    if ((this.m_nOptions & 4) != 0)
                    {
                        string a_Value = a_pData.ToString();
                        this.m_Buffer.WriteBinaryString(a_Value);
                    }
                    else
                    {
                        this.m_Buffer.Write((int)a_pData);
                    }
                    return;
                }
                if (typeof(UnityEngine.Object).IsAssignableFrom(a_pType))
                {
                    // Unity objects are stored as an id. LoadProperty treats 0 as no object and
                    // otherwise asks AssetFactory for the asset.
                    int unityObjectID = Serializer.GetUnityObjectID(a_pData as UnityEngine.Object);
                    this.m_Buffer.Write(unityObjectID, false);
                    return;
                }
                if (a_pType == typeof(UnityEngine.Vector2))
                {
                    this.m_Buffer.Write(((Vector2) a_pData).x, false);
                    this.m_Buffer.Write(((Vector2) a_pData).y, false);
                    return;
                }
                if (a_pType == typeof(UnityEngine.Vector3))
                {
                    this.m_Buffer.Write(((Vector3) a_pData).x, false);
                    this.m_Buffer.Write(((Vector3) a_pData).y, false);
                    this.m_Buffer.Write(((Vector3) a_pData).z, false);
                    return;
                }
                if (a_pType == typeof(UnityEngine.Vector4))
                {
                    this.m_Buffer.Write(((Vector4)a_pData).x, false);
                    this.m_Buffer.Write(((Vector4)a_pData).y, false);
                    this.m_Buffer.Write(((Vector4)a_pData).z, false);
                    this.m_Buffer.Write(((Vector4)a_pData).w, false);
                    return;
                }
                if (a_pType == typeof(UnityEngine.Quaternion))
                {
                    this.m_Buffer.Write(((Quaternion)a_pData).x, false);
                    this.m_Buffer.Write(((Quaternion)a_pData).y, false);
                    this.m_Buffer.Write(((Quaternion)a_pData).z, false);
                    this.m_Buffer.Write(((Quaternion)a_pData).w, false);
                    return;
                }
                if (a_pType == typeof(UnityEngine.Bounds))
                {
                    // Stores the center and the extents (half the size). LoadProperty doubles the
                    // extents because the Bounds constructor takes the full size: extents (1,2,3)
                    // load as size (2,4,6), giving extents (1,2,3) again.
                    this.m_Buffer.Write(((UnityEngine.Bounds) a_pData).center.x, false);
                    this.m_Buffer.Write(((UnityEngine.Bounds) a_pData).center.y, false);
                    this.m_Buffer.Write(((UnityEngine.Bounds) a_pData).center.z, false);
                    this.m_Buffer.Write(((UnityEngine.Bounds) a_pData).extents.x, false);
                    this.m_Buffer.Write(((UnityEngine.Bounds) a_pData).extents.y, false);
                    this.m_Buffer.Write(((UnityEngine.Bounds) a_pData).extents.z, false);
                    return;
                }
                if (a_pType == typeof(DateTime))
                {
                    // Only the ticks are kept, so a loaded DateTime has Kind Unspecified.
                    this.m_Buffer.Write(((DateTime) a_pData).Ticks, false);
                    return;
                }
                if (a_pType.IsClass)
                {
                    // Any other class recurses into SaveObject, which writes the class's own type
                    // id, so the loader can rebuild the runtime type (after ClassAlias mapping)
                    // rather than the declared one.
                    this.SaveObject(a_pData, a_nFlags);
                    return;
                }
                throw new Exception("SerializerBinary -- SaveProperty() - Unsupported type:" + a_pType.Name);
            }
        }
        catch (Exception exception)
        {
            object[] args = new object[] { a_sPropertyName, a_pType.Name, exception.ToString() };
            throw new Exception(string.Format("Exception caught during save property {0} of type {1}, Exception: {2}.", args));
        }
    }

    protected virtual object PreLoadObject()
    {
        // Reverses PreSaveObject: id 0 gives null, and an unknown id throws. Otherwise
        // ClassAlias.ResolveChild picks the type to build, MakeObject creates it with
        // m_pGameObject, and then OnPreLoad runs.
        uint typeId = this.m_Buffer.Read(typeof(IndexedValue<uint>), false) as IndexedValue<uint>;
        if (typeId == 0)
        {
            return null;
        }
        Type typeFromID = Serializer.GetTypeFromID(typeId);
        if (typeFromID == null)
        {
            throw new Exception("SerializerBinary - Failed to find type by ID:" + typeId);
        }
        typeFromID = ClassAlias.ResolveChild(typeFromID);
        object obj = Serializer.MakeObject(typeFromID, this.m_pGameObject);
        if (obj == null)
        {
            return null;
        }
        Serializer.InvokeObjectFunction(obj, "OnPreLoad");
        return obj;
    }

    protected virtual object LoadObject(PropertyFlags a_nFlags)
    {
        // When PreLoadObject gives null, this returns null without calling OnPostLoad.
        object a_pObject = this.PreLoadObject();
        if (a_pObject == null)
        {
            return null;
        }
        Type type = a_pObject.GetType();
        Serializer.PropertyList propertyList = Serializer.PropertyList.GetOrCreate(type);
        if (this.m_bVersionable)
        {
            // objectEnd is measured from the bit position before the size field, matching how
            // SaveObject measured it.
            uint objectEnd = this.m_Buffer.GetBitPosition();
            uint objectSize = this.m_Buffer.ReadUInt32();
            objectEnd += objectSize;
            if (objectEnd > this.m_Buffer.GetBitSize())
            {
                throw new Exception("SerializerBinary - nObjectEnd past the end of the buffer");
            }
            while (this.m_Buffer.GetBitPosition() < objectEnd)
            {
                uint propertyEnd = this.m_Buffer.GetBitPosition();
                uint propertySize = this.m_Buffer.ReadUInt32();
                uint propertyId = this.m_Buffer.Read(typeof(IndexedValue<uint>), false) as IndexedValue<uint>;
                propertyEnd += propertySize;
                // Properties whose id this type no longer has are skipped by their stored size.
                // Properties whose flags do not match are skipped too, so data written with other
                // properties still loads.
                Serializer.Property propertyByID = Serializer.GetPropertyByID(propertyList, propertyId);
                if (propertyByID == null)
                {
                    this.m_Buffer.SeekBit(propertyEnd);
                }
                else
                {
                    if (propertyEnd > objectEnd)
                    {
                        object[] args = new object[] {propertyEnd, objectEnd};
                        throw new Exception(string.Format("SerializerBinary - nPropertyEnd {0} past the end of nObjectEnd {1}", args));
                    }
                    if ((propertyByID.m_eFlags & a_nFlags) != a_nFlags)
                    {
                        this.m_Buffer.SeekBit(propertyEnd);
                    }
                    else
                    {
                        FieldInfo field = propertyByID.m_pField;
                        try
                        {
                            field.SetValue(a_pObject, this.LoadProperty(field.FieldType, a_nFlags));
                        }
                        catch (Exception exception)
                        {
                            object[] args = new object[] {field.Name, type.Name, exception.ToString()};
                            throw new Exception(string.Format("Exception on property {0} ({1}): {2}", args));
                        }
                        // After each property the reader aligns and must land exactly on the
                        // stored end; any difference means the property was read with a layout
                        // different from the one it was written with.
                        this.m_Buffer.AlignRead();
                        if (this.m_Buffer.GetBitPosition() != propertyEnd)
                        {
                            object[] mismatchArgs = new object[] { field.Name, type.Name };
                            throw new Exception(string.Format("Size mismatch on property {0} ({1})", mismatchArgs));
                        }
                    }
                }
            }
            if (this.m_Buffer.GetBitPosition() != objectEnd)
            {
                object[] objectArgs = new object[] { type.Name };
                throw new Exception(string.Format("Object size mismatch on {0}", objectArgs));
            }
        }
        else
        {
            // Uses the same PropertyList order and flag test as SaveObject, reading each field
            // straight after the previous one.
            foreach (Serializer.Property property in propertyList.m_Properties)
            {
                FieldInfo fieldInfo = property.m_pField;
                if ((property.m_eFlags & a_nFlags) != a_nFlags)
                {
                    continue;
                }
                try
                {
                    fieldInfo.SetValue(a_pObject, this.LoadProperty(fieldInfo.FieldType, a_nFlags));
                }
                catch (Exception exception)
                {
                    object[] args = new object[] { fieldInfo.Name, type.Name, exception.ToString() };
                    throw new Exception(string.Format("Exception on property {0} ({1}): {2}", args));
                }
            }
        }
        Serializer.InvokeObjectFunction(a_pObject, "OnPostLoad");
        return a_pObject;
    }

    protected virtual object LoadProperty(Type a_pType, PropertyFlags a_nFlags)
    {
        // Mirrors SaveProperty: the buffer's own Read is tried first, and a null result sends the
        // type to the branches below, checked in the same order as when saving.
        object result = this.m_Buffer.Read(a_pType, false);

	    if (result != null) { 
		    return result;
	    }

        if (a_pType.IsArray)
        {
            uint length = this.m_Buffer.ReadContainerSize();
            // Rejects a length larger than the number of bits left, so a corrupt length cannot
            // allocate a huge array; e.g. with 800 bits remaining, a length of 1000 throws before
            // the array is created.
            if ((long) length > (long) this.m_Buffer.GetBitSize() - (long) this.m_Buffer.GetBitPosition())
            {
                throw new Exception("SerializerBinary - array length past the end of the buffer");
            }
            result = Array.CreateInstance(a_pType.GetElementType(), new long[] { (long) length });
            Array array = (Array) result;
            for (uint i = 0; i < length; i++)
            {
                array.SetValue(this.LoadProperty(a_pType.GetElementType(), a_nFlags), (long) i);
            }
            return result;
        }
        if (typeof(IList).IsAssignableFrom(a_pType))
        {
            // The list type needs a parameterless constructor, and items are read as the list's
            // declared contained type.
            result = Activator.CreateInstance(a_pType);
            IList list = (IList) result;
            Type containedType = Serializer.GetContainedType(a_pType);
            uint count = this.m_Buffer.ReadContainerSize();
            if ((long) count > (long) this.m_Buffer.GetBitSize() - (long) this.m_Buffer.GetBitPosition())
            {
                throw new Exception("SerializerBinary - list count past the end of the buffer");
            }
            for (uint j = 0; j < count; j++)
            {
                list.Add(this.LoadProperty(containedType, a_nFlags));
            }
            return result;
        }
        if (a_pType.IsEnum)
        {
            if ((this.m_nOptions & 4) != 0)
            {
                string a_Value = this.m_Buffer.ReadBinaryString();
                result = Enum.Parse(a_pType, a_Value);
                return result;
            }
            result = Enum.ToObject(a_pType, this.m_Buffer.ReadInt32());
            return result;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(a_pType))
        {
            int assetId = this.m_Buffer.ReadInt32();
            // An id of 0 stands for no object and leaves result null.
            if (assetId != 0)
            {
                result = AssetFactory.Instance().LoadAsset<UnityEngine.Object>(assetId);
            }
            return result;
        }
        if (a_pType == typeof(Vector2))
        {
            return new Vector2(this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat());
        }
        if (a_pType == typeof(Vector3))
        {
            return new Vector3(this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat());
        }
        if (a_pType == typeof(Vector4))
        {
            return new Vector4(this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat());
        }
        if (a_pType == typeof(Quaternion))
        {
            return new Quaternion(this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat(),
                this.m_Buffer.ReadFloat());
        }
        if (a_pType == typeof(UnityEngine.Bounds))
        {
            return new Bounds(new Vector3(this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat()),
                2f * new Vector3(this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat(), this.m_Buffer.ReadFloat()));
        }
        if (a_pType == typeof(DateTime))
        {
            return new DateTime(this.m_Buffer.ReadInt64());
        }
        if (a_pType.IsClass)
        {
            // A nested class reads its own type id through LoadObject, so a null field (id 0)
            // comes back as null.
            result = this.LoadObject(a_nFlags);
            return result;
        }
        throw new Exception("SerializerBinary -- LoadProperty() - Unsupported type:" + a_pType.Name);
    }
}
