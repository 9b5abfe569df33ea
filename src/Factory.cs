using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Platform.Logging;
using Store;

/// <summary>
/// The store's item factory: the catalog's creators, by SKU.
/// </summary>
public class Factory
{
	public enum ValidateStatus
	{
		OK,
		Disabled
	}

	private Dictionary<string, Creator> m_creators = new Dictionary<string, Creator>();

	/// <summary>Adds a creator for each item of a catalog, a JSON list of StoreData.</summary>
	public void LoadCatalog(string a_json)
	{
		foreach (StoreData item in JsonConvert.DeserializeObject<List<StoreData>>(a_json))
		{
			Type type = Type.GetType(item.Creator);
			if (type == null || !typeof(Creator).IsAssignableFrom(type))
			{
				Logger.LogError("Factory", "SKU " + item.Sku + " names no creator class: " + item.Creator);
				continue;
			}
			Creator creator = (Creator)(item.Fields == null ? Activator.CreateInstance(type) : item.Fields.ToObject(type));
			creator.Name = item.Sku;
			m_creators[item.Sku] = creator;
		}
	}

	/// <summary>The creator of a_sku, or null when the catalog has none of type T.</summary>
	public T GetCreator<T>(string a_sku) where T : Creator
	{
		Creator creator;
		m_creators.TryGetValue(a_sku, out creator);
		return creator as T;
	}
}
