using UnityEngine;

/// <summary>
/// Displays an apperance of the egg
/// </summary>
public class EggApperance : MonoBehaviour{
	
	[TemplateIDField( typeof( GameObject ), "burst prefab", "burst prefab." )] public int m_burstObjectTID;
}
