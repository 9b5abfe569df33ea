using UnityEngine;

/// <summary>
/// The asset that maps attack types to their data, loaded by GlobalRules.AttackTypeMap.
/// </summary>
public class AttackTypeMappingData : ScriptableObject
{
}
