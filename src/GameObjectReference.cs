/*
 * Component that holds the names of the scenes to include in the player and a definition for each
 * bundle, both marked PF_SAVE.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Miscellaneous/Build/GameObjectReference")]
public class GameObjectReference : MonoBehaviour
{
    [PropertyFlags(PropertyFlags.PF_SAVE)]
    [Tooltip("List of scenes to include in the player.")]
    public List<string> m_playerScenes = new List<string>();
        

    [Tooltip("Definitions for each bundle.")]
    [PropertyFlags(PropertyFlags.PF_SAVE)]
    public List<BundleIncludeData> m_bundleBuildData = new List<BundleIncludeData>();
}
