using UnityEngine;

/// <summary>
/// The base of the game's template assets: data objects that the AssetFactory loads by template ID.
/// </summary>
public abstract class TemplateObject : ScriptableObject
{
}
