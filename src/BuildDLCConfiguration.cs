/*
 * Serializable settings for one DLC build: its flags, unlock codes, excluded template numbers,
 * required DLC names and the scenes, objects, assets and paths it holds, with a one-line summary
 * from ToString.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildDLCConfiguration
{
    /// <summary>
    /// Each constructed instance gets a new Guid, and the inspector does not show it.
    /// </summary>
    [HideInInspector]
    public Guid Id = Guid.NewGuid();
    public string Name;
    public string Description;
    public bool IncludeInPlayer;
    public bool AllowDuplicateAssets;
    public bool ExcludeDependencies;
    public bool AlwaysDownload;
    public bool AlwaysLoaded;
    public List<string> UnlockCodes = new List<string>();
    public List<int> TemplatesToExclude = new List<int>();
    public PatcherBuildLevel BuildLevel = PatcherBuildLevel.Minimal;
    public List<string> RequiredDLCs = new List<string>();
    public AssetPath[] Scenes = new AssetPath[0];
    public GameObject[] Objects = new GameObject[0];
    public ScriptableObject[] Assets = new ScriptableObject[0];
    public AssetPath[] Paths = new AssetPath[0];

    public override string ToString()
    {
        // Name (argument 4) prints first, left-aligned in 25 columns, and each count is
        // right-aligned in 7.
        return string.Format(
            "DLC: {4,-25} {0,7} Scene(s), {1,7} Object(s), {2,7} Data, {3,7} Path(s)", Scenes.Length,
            Objects.Length,
            Assets.Length, Paths.Length, Name);
    }
}
