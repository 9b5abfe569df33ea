/*
 * Drives one section of a loot wheel. It shows one of two rarity tiers through paired dark, light
 * and unselected objects, displays an item icon and tests whether a wheel angle falls inside the
 * section. SetRarityTierDark sets CurrentRarity, which the light and unselected toggles then read,
 * so it has to be called before them.
 */
using UI;

using Platform.Logging;
using Platform.Utility;
using Platform;

using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LootWheelSection : MonoBehaviour
{
    [SerializeField]
    private GameObject m_darkRarity1;
    [SerializeField]
    private GameObject m_lightRarity1;
    [SerializeField]
    private GameObject m_unselectedRarity1;
    [SerializeField]
    private GameObject m_darkRarity2;
    [SerializeField]
    private GameObject m_lightRarity2;
    [SerializeField]
    private GameObject m_unselectedRarity2;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private RarityTier m_rarity1;
    [SerializeField]
    private RarityTier m_rarity2;

    public RarityTier CurrentRarity;

    /// <summary>
    /// Angles are on a 0 to 360 scale. The section spans from the smallest to the largest entry,
    /// padded on both sides.
    /// </summary>
    [SerializeField]
    private float[] m_possibleEndingAngles = new float[1];

    public float[] EndingAngles { get { return m_possibleEndingAngles; } }

    public void SetRarityTierDark(RarityTier a_tier)
    {
        // A tier that matches neither configured rarity is logged and ignored. CurrentRarity and
        // the dark objects stay unchanged.
        if (a_tier != m_rarity1 && a_tier != m_rarity2)
        {
            Platform.Logging.Logger.LogError("LootWheelSection", base.name + " Item rarity: " + a_tier + " does not match loot wheel section rarities: " + m_rarity1 + " " + m_rarity2);
            return;
        }

        m_darkRarity1.SetActive(a_tier == m_rarity1);
        m_darkRarity2.SetActive(a_tier == m_rarity2);
        CurrentRarity = a_tier;
    }

    public void SetRarityTierLight(bool a_val)
    {
        m_lightRarity1.SetActive(a_val && CurrentRarity == m_rarity1);
        m_lightRarity2.SetActive(a_val && CurrentRarity == m_rarity2);
    }

    public void SetRarityTierUnselected(bool a_val)
    {
        m_unselectedRarity1.SetActive(a_val && CurrentRarity == m_rarity1);
        m_unselectedRarity2.SetActive(a_val && CurrentRarity == m_rarity2);
    }

    public void SetIcon(Sprite a_sprite)
    {
        m_icon.sprite = a_sprite;
        m_icon.enabled = true;
    }

    public bool IsInSection(float a_angle)
    {
        float lowerAngle = Mathf.Min(m_possibleEndingAngles);
        float upperAngle = Mathf.Max(m_possibleEndingAngles);

        float endingAngleOffset = 0;
        if (m_possibleEndingAngles.Length > 1)
        {
            // The padding is half the gap between the first two angles and is applied to both
            // ends. With a single angle it is zero.
            endingAngleOffset = Mathf.Abs(m_possibleEndingAngles[0] - m_possibleEndingAngles[1]) / 2f;
        }

        float min = lowerAngle - endingAngleOffset;
        if (min < 0)
        {
            min += 360;
        }

        float max = upperAngle + endingAngleOffset;
        if (max > 360)
        {
            max -= 360;
        }

        // When wrapping puts max below min, the range crosses 0. For example, angles 5 and 25 give
        // an offset of 10, min 355 and max 35, so 358 and 20 are inside but 180 is not. Min and
        // max are themselves excluded.
        if (max >= min)
        {
            if (a_angle > min && a_angle < max)
            {
                return true;
            }
        }
        else
        {
            if (a_angle > min && a_angle <= 360)
            {
                return true;
            }
            else if (a_angle < max && a_angle >= 0)
            {
                return true;
            }
        }

        return false;
    }
}
