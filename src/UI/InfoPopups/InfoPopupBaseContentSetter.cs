using UnityEngine;

namespace UI.InfoPopups
{
	/// <summary>
	/// The title and text that the info popup shows for the object it sits on.
	/// </summary>
	public class InfoPopupBaseContentSetter : MonoBehaviour
	{
		public string TitleString { get; set; }

		public string ContentString { get; set; }
	}
}
