/*
 * Converts an object graph to a flat list of text lines and back. SaveProperty walks a value
 * recursively and writes, for each entry, a line-count line, a numeric type code and a payload.
 * Instantiate reads the same list through a CacheFeed cursor and rebuilds objects, components,
 * assets and collections. Each entry's first line gives the number of lines it spans, so the
 * reader can skip leftover or unknown lines and stay aligned. GetData and SetData wrap the list as
 * UTF-8 text headed by the root type name, which Load then uses as the type to rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Platform.Logging;
using UnityEngine;

[Serializable]
public class SerializerArray : Serializer
{
	/// <summary>
	/// Saving writes this as the first line, and Instantiate compares it with the same literal
	/// before reading any entry.
	/// </summary>
	public const string CURRENT_VERSION = "V1";

	public static readonly string[] EMPTY_CACHE_LIST = new string[0];

	/// <summary>
	/// Holds the version line followed by the nested entries, without the type-name header that
	/// GetData adds.
	/// </summary>
	private string[] m_pDataArray;

	private Type m_pType;

	/// <summary>
	/// Save writes these values as decimal numbers. Instantiate also accepts the member name in
	/// place of the number.
	/// </summary>
	public enum CacheType
	{
		Null = 0,
		Class = 201,
		String = 203,
		Template = 204,
		Transform = 205,
		Array = 206,
		List = 207
	}

	/// <summary>
	/// Reflection data for a serialized class name, cached so that repeated objects of one class
	/// resolve their type only once.
	/// </summary>
	private class ClassInfo
	{
		public bool IsValid;

		public Type ClassType;

		public bool IsMonoBehaviour;

		public bool IsScriptableObject;

		public Serializer.PropertyList Properties;

		private static readonly Dictionary<string, ClassInfo> sm_classLayouts = new Dictionary<string, ClassInfo>();

		public static ClassInfo FindOrCreate(string a_sClassName)
		{
			ClassInfo classLayout;
			if (sm_classLayouts.TryGetValue(a_sClassName, out classLayout))
			{
				return classLayout;
			}
			classLayout = new ClassInfo();
			classLayout.ClassType = GetTypeFromName(a_sClassName);
			// Unresolved names return a result whose IsValid stays false and are not cached, so
			// each later lookup resolves the name again.
			if (classLayout.ClassType == null)
			{
				return classLayout;
			}
			classLayout.Properties = Serializer.PropertyList.GetOrCreate(classLayout.ClassType);
			if (classLayout.ClassType.IsSubclassOf(typeof(MonoBehaviour)))
			{
				classLayout.IsMonoBehaviour = true;
			}
			else if (classLayout.ClassType.IsSubclassOf(typeof(ScriptableObject)))
			{
				classLayout.IsScriptableObject = true;
			}
			classLayout.IsValid = true;
			sm_classLayouts[a_sClassName] = classLayout;
			return classLayout;
		}
	}

	/// <summary>
	/// A read cursor over the line list. Reads take the start and length of the current entry so
	/// they cannot run past its end.
	/// </summary>
	public class CacheFeed
	{
		public string[] Data;

		public int At;

		public bool IsEndOfFeed
		{
			get
			{
				return Data.Length <= At;
			}
		}

		public string Peek(int ahead = 0)
		{
			int index = At + ahead;
			if (index >= Data.Length)
			{
				return null;
			}
			return Data[index];
		}

		/// <summary>
		/// Past the entry's last line this returns an empty string and does not advance, e.g. start
		/// 4 and length 3 allow reads only while At is below 7.
		/// </summary>
		public string Pop(int start, int length)
		{
			if (At >= start + length)
			{
				return string.Empty;
			}
			return Data[At++];
		}

		/// <summary>
		/// Gives 0 at the end of data or when the line is not a number. Callers treat a count of 0
		/// or 1 as a null entry.
		/// </summary>
		public int PopInt()
		{
			if (At >= Data.Length)
			{
				return 0;
			}
			int result;
			int.TryParse(Data[At++], out result);
			return result;
		}

		/// <summary>
		/// Moves the cursor to the entry's end so lines the reader did not consume are skipped. A
		/// cursor already past the end is left as it is.
		/// </summary>
		public void SkipUnusedLines(int start, int length)
		{
			if (At < start + length)
			{
				At = start + length;
			}
		}
	}

	/// <summary>
	/// Output is the root type name, then each line, every one ended by CRLF. It is null until a
	/// type and data are present.
	/// </summary>
	override public byte[] GetData()
	{
		if (m_pType == null || m_pDataArray == null)
		{
			return null;
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(GetSerializedName(m_pType, false) + "\r\n");
		string[] pDataArray = m_pDataArray;
		foreach (string value in pDataArray)
		{
			stringBuilder.Append(value + "\r\n");
		}
		return Encoding.UTF8.GetBytes(stringBuilder.ToString());
	}

	public string[] GetDataArray()
	{
		return m_pDataArray;
	}

	/// <summary>
	/// Encrypted input is decoded first. The first line must name a resolvable type, and the
	/// remaining lines become the data array.
	/// </summary>
	public override void SetData(byte[] a_Data)
	{
		if (Platform.Security.SecureFile.IsEncrypted(a_Data))
		{
			a_Data = Platform.Security.SecureFile.Decode(a_Data);
		}
		List<string> list = new List<string>();
		// CRLF is normalized so that LF-only text splits into the same lines.
		list.AddRange(Encoding.UTF8.GetString(a_Data).Replace("\r\n", "\n").Split('\n'));
		Type typeFromName = GetTypeFromName(list[0]);
		if (typeFromName == null)
		{
			throw new Exception("Type not found: " + list[0]);
		}
		list.RemoveAt(0);
		SetDataArray(list.ToArray(), typeFromName);
	}

	public void SetDataArray(string[] a_pData, Type a_pType)
	{
		m_pDataArray = a_pData;
		m_pType = a_pType;
	}

	[Obsolete("Sep. 19, 2016: Passing PropertyFlags is deprecated, use Save(object) instead.")]
	public override void Save(object a_pObject, PropertyFlags a_nFlags)
	{
		Save(a_pObject);
	}

	override public void Save(object a_pObject)
	{
		m_pType = a_pObject.GetType();
		SerializerArray.Save(a_pObject, ref m_pDataArray);
	}

	[Obsolete("Sep. 19, 2016: Passing PropertyFlags is deprecated, use Load() instead.")]
	public override object Load(PropertyFlags a_nFlags)
	{
		return Load();
	}

	/// <summary>
	/// The GameObject held by the base class becomes the owner that MonoBehaviour and Transform
	/// entries are looked up on.
	/// </summary>
	override public object Load()
	{
		return Instantiate(m_pGameObject, m_pType, null, m_pDataArray);
	}

	public static object Instantiate(GameObject a_pListOwner, Type a_pType, Type a_serializedListType, string[] a_pCacheList)
	{
		CacheFeed cacheFeed = new CacheFeed();
		try
		{
			cacheFeed.Data = a_pCacheList;
			// With At at 0 and a one-line range, this reads exactly the first line, the version.
			string text = cacheFeed.Pop(0, 1);
			if (text != "V1")
			{
				throw new Exception("SerializedArray cache version " + text + " not recognized.");
			}
			return SerializerArray.Instantiate(a_pListOwner, a_pType, a_serializedListType, cacheFeed);
		}
		catch (Exception ex)
		{
			// The message gains the cursor position and the line at it, to point at the entry that
			// failed.
			throw new Exception(ex.Message + " thrown @ line " + cacheFeed.At + " = " + cacheFeed.Peek(), ex);
		}
	}

	/// <summary>
	/// Reads one entry starting at its count line. 'type' is the declared target type, and
	/// serializedListType overrides element types for SerializedList fields.
	/// </summary>
	private static object Instantiate(GameObject go, Type type, Type serializedListType, CacheFeed feed)
	{
		int at = feed.At;
		// For example, a saved Transform is ["3","205","name"]: lineCount 3 bounds every Pop below
		// to lines at, at+1 and at+2.
		int lineCount = feed.PopInt();
		if (lineCount <= 1)
		{
			return null;
		}
		CacheType cacheType;
		int typeNumber;
		string typeName = feed.Pop(at, lineCount);
		if (int.TryParse(typeName, out typeNumber))
		{
			cacheType = (CacheType)typeNumber;
		}
		else
		{
			cacheType = (CacheType)Enum.Parse(typeof(CacheType), typeName);
		}
		switch (cacheType)
		{
		case CacheType.String:
		{
			// CastPropertyToType converts the payload text to the declared target type.
			object converted = CastPropertyToType(type, feed.Pop(at, lineCount));
			feed.SkipUnusedLines(at, lineCount);
			return converted;
		}
		case CacheType.Class:
		{
			ClassInfo classInfo = ClassInfo.FindOrCreate(feed.Pop(at, lineCount));
			if (classInfo.ClassType == null)
			{
				feed.SkipUnusedLines(at, lineCount);
				return null;
			}
			object obj;
			// A MonoBehaviour is not created with new. An existing component of that type on the
			// owner or its children is reused, or else one is added.
			if (classInfo.IsMonoBehaviour)
			{
				if (go == null)
				{
					throw new Exception("No GameObject to add new MonoBehaviour!");
				}
				obj = go.GetComponentInChildren(classInfo.ClassType);
				if (obj == null)
				{
					obj = go.AddComponent(classInfo.ClassType);
				}
			}
			else if (classInfo.IsScriptableObject)
			{
				obj = ScriptableObject.CreateInstance(classInfo.ClassType);
			}
			else
			{
				obj = Activator.CreateInstance(classInfo.ClassType);
			}
			// Primitive types skip the OnPreLoad and OnPostLoad callbacks.
			bool isPrimitive = classInfo.ClassType.IsPrimitive;
			if (!isPrimitive)
			{
				Serializer.InvokeObjectFunction(obj, "OnPreLoad");
			}
			string countText = feed.Pop(at, lineCount);
			int propertyCount = 0;
			if (!int.TryParse(countText, out propertyCount))
			{
				throw new Exception("Unexpected " + cacheType + " count value " + countText);
			}
			for (int i = 0; i < propertyCount; i++)
			{
				string name = feed.Pop(at, lineCount);
				Serializer.Property propertyByName = Serializer.GetPropertyByName(classInfo.Properties, name);
				if (propertyByName != null)
				{
					Type fieldListType = null;
					object fieldValue = propertyByName.m_pField.GetValue(obj);
					if (fieldValue is SerializedList)
					{
						SerializedList serializedList = (SerializedList)fieldValue;
						fieldListType = serializedList.GetListType();
					}
					// When the field already holds a SerializedList, its list type is passed down
					// so the elements load as that type.
					object loaded = Instantiate(go, propertyByName.m_pField.FieldType, fieldListType, feed);
					propertyByName.m_pField.SetValue(obj, loaded);
				}
				else
				{
					Platform.Logging.Logger.LogWarning("SerializerArray", string.Format("Instantiate: Property {1} was discarded from {0}", classInfo.Properties.m_sName, name));
					// The arguments are evaluated in order: At is read before PopInt advances past
					// the count line, so the skip covers the whole nested entry of the unknown
					// property.
					feed.SkipUnusedLines(feed.At, feed.PopInt());
				}
			}
			if (!isPrimitive)
			{
				Serializer.InvokeObjectFunction(obj, "OnPostLoad");
			}
			feed.SkipUnusedLines(at, lineCount);
			return obj;
		}
		case CacheType.Template:
		{
			string templateText = feed.Pop(at, lineCount);
			if (templateText.StartsWith(Serializer.TID_PREFIX))
			{
				templateText = templateText.Remove(0, Serializer.TID_PREFIX.Length);
			}
			UnityEngine.Object asset = null;
			int templateID = 0;
			// A text of 0, or text that does not parse, gives a null asset.
			if (int.TryParse(templateText, out templateID) && templateID != 0)
			{
				asset = AssetFactory.Instance().LoadAsset<UnityEngine.Object>(templateID);
			}
			feed.SkipUnusedLines(at, lineCount);
			return asset;
		}
		case CacheType.Array:
		{
			int elementCount = 0;
			string countText = feed.Pop(at, lineCount);
			if (!int.TryParse(countText, out elementCount))
			{
				throw new Exception("Unexpected " + cacheType + " count value " + countText);
			}
			Type containedType = GetContainedType(type);
			IList list = Array.CreateInstance(containedType, elementCount);
			for (int j = 0; j < elementCount; j++)
			{
				list[j] = Instantiate(go, containedType, null, feed);
			}
			feed.SkipUnusedLines(at, lineCount);
			return list;
		}
		case CacheType.List:
		{
			int elementCount = 0;
			string countText = feed.Pop(at, lineCount);
			if (!int.TryParse(countText, out elementCount))
			{
				throw new Exception("Unexpected " + cacheType + " count value " + countText);
			}
			// A List entry loaded into an array-typed target is built as an array.
			if (type.IsArray)
			{
				Type containedType = GetContainedType(type);
				Array array = Array.CreateInstance(containedType, elementCount);
				for (int k = 0; k < elementCount; k++)
				{
					array.SetValue(Instantiate(go, containedType, null, feed), k);
				}
				feed.SkipUnusedLines(at, lineCount);
				return array;
			}
			IList list = (IList)Activator.CreateInstance(type);
			Type elementType = GetContainedType(type);
			if (serializedListType != null && list is SerializedList)
			{
				elementType = serializedListType;
				((SerializedList)list).SetListType(serializedListType);
			}
			for (int l = 0; l < elementCount; l++)
			{
				list.Add(Instantiate(go, elementType, null, feed));
			}
			feed.SkipUnusedLines(at, lineCount);
			return list;
		}
		case CacheType.Transform:
		{
			// Matches the first Transform under the owner, inactive ones included, whose name
			// equals the saved name. This needs a non-null owner.
			Transform[] componentsInChildren = go.GetComponentsInChildren<Transform>(true);
			string transformName = feed.Pop(at, lineCount);
			Transform transform = null;
			foreach (Transform child in componentsInChildren)
			{
				if (child.name == transformName)
				{
					transform = child;
					break;
				}
			}
			feed.SkipUnusedLines(at, lineCount);
			return transform;
		}
		}
		// Null falls through the switch and is checked after it. Any other code throws.
		if (cacheType == CacheType.Null)
		{
			feed.SkipUnusedLines(at, lineCount);
			return null;
		}
		throw new Exception("SerializedArray CacheType of " + (int)cacheType + " " + cacheType + " not recognized.");
	}

	[Obsolete("Sep. 19, 2016: Passing PropertyFlags is deprecated, use Save(object, ref string[]) instead.")]
	public static void Save(object a_pObject, ref string[] a_pCacheList, PropertyFlags a_nFlags)
	{
		SerializerArray.Save(a_pObject, ref a_pCacheList);
	}

	/// <summary>
	/// A null object leaves the caller's array unchanged.
	/// </summary>
	public static void Save(object a_pObject, ref string[] a_pCacheList)
	{
		if (a_pObject == null)
		{
			return;
		}
		List<string> cacheList = new List<string>
		{
			"V1"
		};
		SaveProperty(a_pObject, cacheList, a_pObject.GetType());
		a_pCacheList = cacheList.ToArray();
	}

	/// <summary>
	/// Returns false only for a null array or Transform. The caller then drops that field's name
	/// and lines, or keeps a lone count line, which reads back as null.
	/// </summary>
	private static bool SaveProperty(object data, List<string> cacheList, Type type)
	{
		int count = cacheList.Count;
		// This placeholder is overwritten in the finally block with the entry's line count, even
		// when a nested call throws.
		cacheList.Add("??");
		try
		{
			if (type.IsArray)
			{
				if (data == null)
				{
					return false;
				}
				cacheList.Add(((int)CacheType.Array).ToString());
				Array array = (Array)data;
				cacheList.Add(array.Length.ToString());
				foreach (object obj in array)
				{
					// Array elements are saved by their runtime type, and null elements as object,
					// which reaches the Class branch and writes a Null entry.
					SaveProperty(obj, cacheList, obj != null ? obj.GetType() : typeof(object));
				}
			}
			else if (data is IList)
			{
				cacheList.Add(((int)CacheType.List).ToString());
				IList list = (IList)data;
				cacheList.Add(list.Count.ToString());
				foreach (object item in list)
				{
					SaveProperty(item, cacheList, item != null ? item.GetType() : typeof(object));
				}
			}
			else if (type == typeof(Transform))
			{
				if (data == null)
				{
					return false;
				}
				Transform transform = (Transform)data;
				cacheList.Add(((int)CacheType.Transform).ToString());
				cacheList.Add(transform.name);
			}
			else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				cacheList.Add(((int)CacheType.Template).ToString());
				int unityObjectID = GetUnityObjectID(data as UnityEngine.Object);
				string text = (unityObjectID != 0) ? (TID_PREFIX + unityObjectID) : "0";
				cacheList.Add(text);
			}
			else if (CanCastToString(type))
			{
				cacheList.Add(((int)CacheType.String).ToString());
				cacheList.Add(CastPropertyToString(data));
			}
			else
			{
				// Value types that CanCastToString rejects cannot be saved and throw here.
				if (!type.IsClass)
				{
					throw new Exception("SerializerXML -- SaveProperty() - Unsupported type:" + type.Name);
				}
				if (data == null)
				{
					cacheList.Add(((int)CacheType.Null).ToString());
				}
				else
				{
					Type dataType = data.GetType();
					Serializer.PropertyList propertyList = Serializer.PropertyList.GetOrCreate(dataType);
					cacheList.Add(((int)CacheType.Class).ToString());
					cacheList.Add(GetSerializedName(dataType, false));
					InvokeObjectFunction(data, "OnPreSave");
					// The property-count slot is filled once the loop knows how many fields it
					// actually wrote.
					int countIndex = cacheList.Count;
					cacheList.Add("??");
					int savedCount = 0;
					if (propertyList != null)
					{
						for (int j = 0; j < propertyList.m_Properties.Length; j++)
						{
							Serializer.Property property = propertyList.m_Properties[j];
							// Only fields whose flags equal PF_SAVE exactly are written.
							if (property.m_eFlags == PropertyFlags.PF_SAVE)
							{
								FieldInfo pField = property.m_pField;
								int nameIndex = cacheList.Count;
								cacheList.Add(pField.Name);
								if (SaveProperty(pField.GetValue(data), cacheList, pField.FieldType))
								{
									savedCount++;
								}
								else if (nameIndex < cacheList.Count)
								{
									cacheList.RemoveRange(nameIndex, cacheList.Count - nameIndex);
								}
							}
						}
					}
					cacheList[countIndex] = savedCount.ToString();
					InvokeObjectFunction(data, "OnPostSave");
				}
			}
			return true;
		}
		finally
		{
			// The count includes this line itself, e.g. a slot at index 5 with the list grown to 8
			// entries stores 3.
			cacheList[count] = (cacheList.Count - count).ToString();
		}
	}
}
