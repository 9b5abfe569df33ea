/*
 * On Start, restarts the animator's current base-layer state at a random point in its cycle, so
 * copies of the same object don't animate in step.
 */
using UnityEngine;
using Platform.Logging;

namespace Utilities
{

	/// <summary>
	/// Random starting animation frame. Used to randomise a animator's starting frame
	/// </summary>
	public class RandomStartingAnimationFrame : MonoBehaviour 
	{

		/// <summary>
		/// At start.
		/// </summary>
		protected void Start() 
		{
			// the desired animation to run
			Animator	animator	= GetComponent<Animator>();
			if (animator != null)
			{
				AnimatorStateInfo	oAnimationState	= animator.GetCurrentAnimatorStateInfo(0);

				float	normalizedTime	= Random.Range(0.0f, 1.0f);

				// A normalizedTime of 0.5 starts the state halfway through its cycle.
				animator.Play(oAnimationState.nameHash, -1, normalizedTime);
			}
			else
			{
				Logger.LogError("RandomStartingAnimationFrame", "Start: failed to locate animator on object " + this.name + ", cant adjust starting frame");
			}
		}
	}
}
