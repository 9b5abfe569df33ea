using UnityEngine;

namespace UI.InspectionPanel
{
	/// <summary>
	/// The panel of the battle scene that shows a character's details.
	/// </summary>
	public class CharacterInspectionUI : MonoBehaviour
	{
	}
}
