/*
 * Reads the text resource "AvatarSettings" line by line into a list of non-empty strings, which
 * SortingCategoryRegex exposes read-only; the other IAppSettings members return fixed values. The
 * list stays empty until Load finds the resource.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;

public class AvatarSettings : IAppSettings
{
    private List<string> m_sortingCategories = new List<string>();

    public AvatarSettings()
    {
    }

    public static string Prefix
    {
        get
        {
            return "proj.Avatar";
        }
    }


    public System.Collections.ObjectModel.ReadOnlyCollection<string> SortingCategoryRegex
    {
        get { return m_sortingCategories.AsReadOnly(); }
    }

    public void Load()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("AvatarSettings");
        // When the resource is missing, the list from any earlier Load is kept unchanged.
        if (textAsset != null)
        {
            System.IO.Stream stream = new MemoryStream(textAsset.bytes);
            if (stream != null)
            {
                using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                {
                    // A new list replaces the old one, so a repeat Load adds no duplicates, but
                    // read-only views taken earlier still show the old contents.
                    m_sortingCategories = new List<string>();
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        // Blank lines are dropped, but lines holding only spaces are kept as
                        // entries.
                        if (!string.IsNullOrEmpty(line))
                        {
                            m_sortingCategories.Add(line);
                        }
                    }
                }
            }
        }
    }

    public void PopulateDictionary(Dictionary<string, string> m_dict)
    {
    }

    public string GroupName
    {
        get
        {
            return "Avatar";
        }
    }

    public bool IsValid
    {
        get
        {
            return true;
        }
    }

    public string this[string a_key]
    {
        get
        {
            // Every key gives an empty string.
            return string.Empty;
        }
    }
}
