using UnityEngine;

namespace UI.Crew
{ 
	/// <summary>
	/// Controls the stat display for the crew detail screen
	/// </summary>
	public class StatDisplay : MonoBehaviour
	{
	}
}
