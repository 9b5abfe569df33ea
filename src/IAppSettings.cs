using System.Collections.Generic;

/// <summary>A named group of the app's settings.</summary>
public interface IAppSettings
{
	void Load();
	void PopulateDictionary(Dictionary<string, string> a_dict);
	string GroupName { get; }
	bool IsValid { get; }
	string this[string a_key] { get; }
}
