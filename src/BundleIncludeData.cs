/*
 * Serializable definition of one bundle: its name, flags and build level, the scenes, objects,
 * scriptable assets, files and searched folders it collects, and its unlock codes and required
 * bundle names. Every field carries PF_SAVE so the property system saves it. CompareTo lets a list
 * of bundles be sorted by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BundleIncludeData : IComparable<BundleIncludeData>
{
    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public string m_name;

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public bool m_includeInPlayer;

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    [Tooltip("If checked, any assets referenced in this bundle that are also referenced by another bundle will be included in BOTH bundles.")]
    public bool m_allowDuplicateAssets;

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    [Tooltip("If checked, this bundle will not automatically be scanned for dependencies.")]
    public bool m_excludeDependencies;

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public List<string> m_scenes = new List<string>();

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public List<GameObject> m_objects = new List<GameObject>();

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public List<ScriptableObject> m_assets = new List<ScriptableObject>();

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public List<string> m_files = new List<string>();

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public List<SearchPath> m_paths = new List<SearchPath>();
        
    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public List<string> m_unlockCodes = new List<string>();

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public List<string> m_requiredBundles = new List<string>();

    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public PatcherBuildLevel m_buildLevel = PatcherBuildLevel.Minimal;
        
    /// <summary>
    /// A folder path paired with a flag that marks it as recursive.
    /// </summary>
    [Serializable]
    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public class SearchPath
    {
        public string m_path;
        public bool m_recursive;
    }

    #region IComparable<BundleIncludeData> Members

    /// <summary>
    /// Orders by m_name with string.Compare, which is culture-sensitive and puts a null name before
    /// any non-null one; for example, "Alpha" sorts before "Beta".
    /// </summary>
    public int CompareTo(BundleIncludeData other)
    {
        return string.Compare(m_name, other.m_name);
    }
    #endregion
}
