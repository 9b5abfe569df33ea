using UnityEngine;

/// <summary>
/// The small fury bot beside the hero in battle.
/// </summary>
public class SmallFuryBotBehavior : MonoBehaviour
{
	/// <summary>
	/// In the tutorial the bot shows that it charged the hero: its Animator gets the "Tutorial" trigger.
	/// </summary>
	public void SetTutorialParameters()
	{
		Animator animator = GetComponentInChildren<Animator>();
		if (animator != null)
		{
			animator.SetTrigger("Tutorial");
		}
	}
}
