using System;

/// <summary>
/// The salvage research settings that GlobalRules holds.
/// </summary>
[Serializable]
public class SalvageSettings
{
}
