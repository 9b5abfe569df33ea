/*
 * Kinds of map object, as GetBehaviorType reports them; the base reports INTERACTABLE_OBJECT.
 */
namespace EncounterMap.ObjectBehaviors
{
	public enum ObjectBehaviorType
	{
		MOB,
		ENV_EFFECT,
		INTERACTABLE_OBJECT,
		PLAYER
	}
}
