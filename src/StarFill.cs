/*
 * Shows one star sprite from a set of sixteen inspector-assigned GameObjects: four colours, each
 * in four sizes. The character class picks the colour and StarFillSize picks the size.
 * SetStarActive first hides all sixteen stars and then turns on the one that matches, so each call
 * leaves at most one of them active. A class with no case of its own leaves every star hidden.
 * Every field must be assigned in the inspector, because a missing reference makes SetActive throw
 * partway through and can leave stars in a mixed state.
 */
using UnityEngine;

/// <summary>
/// Controls which white space stars are filled for stat displays
/// </summary>
public class StarFill : MonoBehaviour
{
	#region Enums
	/// <summary>
	/// Picks which of the four sprites of the chosen colour is shown; the values are only compared
	/// in switch cases, never used as numbers.
	/// </summary>
	public enum StarFillSize
	{
		Tiny,
		Small,
		Medium,
		Large
	}
	#endregion

	#region Private Variables
	/// <summary>
	/// Red variants, turned on only by the first class case in SetStarActive.
	/// </summary>
	[SerializeField]
	private GameObject m_RedStarLarge;
	[SerializeField]
	private GameObject m_RedStarMedium;
	[SerializeField]
	private GameObject m_RedStarSmall;
	[SerializeField]
	private GameObject m_RedStarTiny;

	/// <summary>
	/// Green variants, turned on only for CharacterType.HEALER.
	/// </summary>
	[SerializeField]
	private GameObject m_GreenStarLarge;
	[SerializeField]
	private GameObject m_GreenStarMedium;
	[SerializeField]
	private GameObject m_GreenStarSmall;
	[SerializeField]
	private GameObject m_GreenStarTiny;

	/// <summary>
	/// Blue variants, turned on only for CharacterType.DEFENDER.
	/// </summary>
	[SerializeField]
	private GameObject m_BlueStarLarge;
	[SerializeField]
	private GameObject m_BlueStarMedium;
	[SerializeField]
	private GameObject m_BlueStarSmall;
	[SerializeField]
	private GameObject m_BlueStarTiny;

	/// <summary>
	/// Purple variants, turned on only for CharacterType.SUPPORT.
	/// </summary>
	[SerializeField]
	private GameObject m_PurpleStarLarge;
	[SerializeField]
	private GameObject m_PurpleStarMedium;
	[SerializeField]
	private GameObject m_PurpleStarSmall;
	[SerializeField]
	private GameObject m_PurpleStarTiny;

	#endregion
	#region Class Methods

	/// <summary>
	/// Sets which sprite should be enabled based on the character's class
	/// </summary>
	/// <param name="a_type"> The character's class</param>
	/// <param name="a_size"> The size of the sprite to enable </param>
	public void SetStarActive(CharacterType a_type, StarFillSize a_size)
	{
		// Every branch hides the same sixteen stars before choosing one, so a class change between
		// calls also switches the colour cleanly.
		switch (a_type)
		{
			case CharacterType.ATTACKER:
				// Hiding every colour, not just red, matters because the previous call may have
				// shown a star of another colour or size; without this, two stars could be visible
				// at once.
				m_RedStarLarge.SetActive(false);
				m_RedStarMedium.SetActive(false);
				m_RedStarSmall.SetActive(false);
				m_RedStarTiny.SetActive(false);

				m_GreenStarLarge.SetActive(false);
				m_GreenStarMedium.SetActive(false);
				m_GreenStarSmall.SetActive(false);
				m_GreenStarTiny.SetActive(false);

				m_BlueStarLarge.SetActive(false);
				m_BlueStarMedium.SetActive(false);
				m_BlueStarSmall.SetActive(false);
				m_BlueStarTiny.SetActive(false);

				m_PurpleStarLarge.SetActive(false);
				m_PurpleStarMedium.SetActive(false);
				m_PurpleStarSmall.SetActive(false);
				m_PurpleStarTiny.SetActive(false);

				// This inner switch has no default, so a size value outside the four named ones
				// leaves every star hidden after the reset above.
				switch (a_size)
				{
					case (StarFillSize.Tiny):
						m_RedStarTiny.SetActive(true);
						break;

					case (StarFillSize.Small):
						m_RedStarSmall.SetActive(true);
						break;

					case (StarFillSize.Medium):
						m_RedStarMedium.SetActive(true);
						break;

					case (StarFillSize.Large):
						m_RedStarLarge.SetActive(true);
						break;
				}

				break;

			// Same reset-then-enable pattern, mapped to the blue sprites; for example, DEFENDER
			// with Large leaves only m_BlueStarLarge active.
			case CharacterType.DEFENDER:
				m_RedStarLarge.SetActive(false);
				m_RedStarMedium.SetActive(false);
				m_RedStarSmall.SetActive(false);
				m_RedStarTiny.SetActive(false);

				m_GreenStarLarge.SetActive(false);
				m_GreenStarMedium.SetActive(false);
				m_GreenStarSmall.SetActive(false);
				m_GreenStarTiny.SetActive(false);

				m_BlueStarLarge.SetActive(false);
				m_BlueStarMedium.SetActive(false);
				m_BlueStarSmall.SetActive(false);
				m_BlueStarTiny.SetActive(false);

				m_PurpleStarLarge.SetActive(false);
				m_PurpleStarMedium.SetActive(false);
				m_PurpleStarSmall.SetActive(false);
				m_PurpleStarTiny.SetActive(false);

				switch (a_size)
				{
					case (StarFillSize.Tiny):
						m_BlueStarTiny.SetActive(true);
						break;

					case (StarFillSize.Small):
						m_BlueStarSmall.SetActive(true);
						break;

					case (StarFillSize.Medium):
						m_BlueStarMedium.SetActive(true);
						break;

					case (StarFillSize.Large):
						m_BlueStarLarge.SetActive(true);
						break;
				}

				break;

			// HEALER maps to green; for example, HEALER with Tiny turns off all sixteen stars and
			// then activates m_GreenStarTiny alone.
			case CharacterType.HEALER:
				m_RedStarLarge.SetActive(false);
				m_RedStarMedium.SetActive(false);
				m_RedStarSmall.SetActive(false);
				m_RedStarTiny.SetActive(false);

				m_GreenStarLarge.SetActive(false);
				m_GreenStarMedium.SetActive(false);
				m_GreenStarSmall.SetActive(false);
				m_GreenStarTiny.SetActive(false);

				m_BlueStarLarge.SetActive(false);
				m_BlueStarMedium.SetActive(false);
				m_BlueStarSmall.SetActive(false);
				m_BlueStarTiny.SetActive(false);

				m_PurpleStarLarge.SetActive(false);
				m_PurpleStarMedium.SetActive(false);
				m_PurpleStarSmall.SetActive(false);
				m_PurpleStarTiny.SetActive(false);

				switch (a_size)
				{
					case (StarFillSize.Tiny):
						m_GreenStarTiny.SetActive(true);
						break;

					case (StarFillSize.Small):
						m_GreenStarSmall.SetActive(true);
						break;

					case (StarFillSize.Medium):
						m_GreenStarMedium.SetActive(true);
						break;

					case (StarFillSize.Large):
						m_GreenStarLarge.SetActive(true);
						break;
				}

				break;

			// SUPPORT maps to purple, with the same one-star result per size.
			case CharacterType.SUPPORT:
				m_RedStarLarge.SetActive(false);
				m_RedStarMedium.SetActive(false);
				m_RedStarSmall.SetActive(false);
				m_RedStarTiny.SetActive(false);

				m_GreenStarLarge.SetActive(false);
				m_GreenStarMedium.SetActive(false);
				m_GreenStarSmall.SetActive(false);
				m_GreenStarTiny.SetActive(false);

				m_BlueStarLarge.SetActive(false);
				m_BlueStarMedium.SetActive(false);
				m_BlueStarSmall.SetActive(false);
				m_BlueStarTiny.SetActive(false);

				m_PurpleStarLarge.SetActive(false);
				m_PurpleStarMedium.SetActive(false);
				m_PurpleStarSmall.SetActive(false);
				m_PurpleStarTiny.SetActive(false);

				switch (a_size)
				{
					case (StarFillSize.Tiny):
						m_PurpleStarTiny.SetActive(true);
						break;

					case (StarFillSize.Small):
						m_PurpleStarSmall.SetActive(true);
						break;

					case (StarFillSize.Medium):
						m_PurpleStarMedium.SetActive(true);
						break;

					case (StarFillSize.Large):
						m_PurpleStarLarge.SetActive(true);
						break;
				}
				break;

			// Any other class value only runs the reset, so the display shows no star at all
			// rather than keeping the previous one.
			default:
				m_RedStarLarge.SetActive(false);
				m_RedStarMedium.SetActive(false);
				m_RedStarSmall.SetActive(false);
				m_RedStarTiny.SetActive(false);

				m_GreenStarLarge.SetActive(false);
				m_GreenStarMedium.SetActive(false);
				m_GreenStarSmall.SetActive(false);
				m_GreenStarTiny.SetActive(false);

				m_BlueStarLarge.SetActive(false);
				m_BlueStarMedium.SetActive(false);
				m_BlueStarSmall.SetActive(false);
				m_BlueStarTiny.SetActive(false);

				m_PurpleStarLarge.SetActive(false);
				m_PurpleStarMedium.SetActive(false);
				m_PurpleStarSmall.SetActive(false);
				m_PurpleStarTiny.SetActive(false);
				break;
		}
	}
	#endregion
}
