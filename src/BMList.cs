using System.Collections.Generic;
using System.IO;

/// <summary>
/// The bundle list of a bundle manifest: JSON { "items": [ BMEntry, ... ] }, or bytes holding the
/// count and then each BMEntry as BMEntry.Write writes it.
/// </summary>
public class BMList
{
	public List<BMEntry> items = new List<BMEntry>();

	public static BMList FromByteArray(byte[] a_bytes)
	{
		BMList list = new BMList();
		using (BinaryReader reader = new BinaryReader(new MemoryStream(a_bytes)))
		{
			for (int count = reader.ReadInt32(); count > 0; --count)
			{
				list.items.Add(BMEntry.FromStream(reader));
			}
		}
		return list;
	}
}
