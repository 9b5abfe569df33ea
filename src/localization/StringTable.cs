using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace localization
{
	/// <summary>
	/// The game's string tables: resources/Localization/&lt;table&gt;.json holds { "key": "text", ... }.
	/// </summary>
	public static class StringTable
	{
		public const string RESOURCE_FOLDER = "Localization/";

		private static readonly Dictionary<TextAsset, Dictionary<string, string>> sm_tables = new Dictionary<TextAsset, Dictionary<string, string>>();

		/// <summary>The text of a_key in table a_table, or null when the table or the key is missing.</summary>
		public static string Lookup(string a_table, string a_key)
		{
			if (string.IsNullOrEmpty(a_table) || a_key == null)
			{
				return null;
			}
			TextAsset asset = Resources.Load<TextAsset>(RESOURCE_FOLDER + a_table);
			if (asset == null)
			{
				return null;
			}
			Dictionary<string, string> table;
			if (!sm_tables.TryGetValue(asset, out table))
			{
				table = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
				sm_tables[asset] = table;
			}
			string text;
			return table.TryGetValue(a_key, out text) ? text : null;
		}
	}
}
