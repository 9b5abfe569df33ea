/*
 * Defines the base for timed effects on a Character, split into a shared template component (a
 * Buff subclass) and a per-target Instance. A subclass holds the designer-set values and overrides
 * ApplyBuff, UpdateBuff and RevertBuff. AddBuff creates an Instance, which copies the duration,
 * caches the origin's power and registers itself with the target. The Instance then drives the
 * turn cycle: UpdateBuff forwards to the template, DecrementDuration counts down and asks the
 * target to remove it at zero, and GetMadLib collects numbers for description text through the
 * template's GetMadLibBlock overloads.
 */
using System;
using System.Collections.Generic;
using Platform.Logging;
using UnityEngine;

[Serializable]
public abstract class Buff : MonoBehaviour
{
	public enum StackType
	{
		REPLACE = 0,
		EXTEND = 1,
		NONE = 2,
	}

	public enum SpawnTextType
	{
		Apply,
		Update,
		Both
	}

	public class Instance
	{
		public delegate void OnDurationChangedDelegate(Buff.Instance a_object);

		public Character m_pTarget;

		public Buff m_pBuff;

		public Character m_pOrigin;

		/// <summary>
		/// Multiplier that subclasses apply to their computed amounts, such as damage, healing or
		/// missing health.
		/// </summary>
		public float m_fScale = 1f;

		public bool m_bFirstApply = true;

		private int m_nDuration;

		/// <summary>
		/// Set only for self-cast instances, so their first DecrementDuration call clears this flag
		/// instead of counting down.
		/// </summary>
		private bool m_skipDecrementFirstTurn;

		private bool m_skipUpdateFirstTurn;

		public Buff.Instance.OnDurationChangedDelegate OnDurationChanged;

		private bool m_OriginCharPowerSet;

		private float m_OriginCharPower;

		/// <summary>
		/// Assigning through this property raises OnDurationChanged. DecrementDuration writes the
		/// field directly and raises the event itself.
		/// </summary>
		public int Duration
		{
			get
			{
				return m_nDuration;
			}
			set
			{
				m_nDuration = value;
				if (OnDurationChanged != null)
				{
					OnDurationChanged(this);
				}
			}
		}

		public Instance(Buff a_pBuff, Character a_pCharacter, Character a_pOrigin, float a_fScale)
		{
			m_pTarget = a_pCharacter;
			m_pBuff = a_pBuff;
			m_pOrigin = a_pOrigin;
			m_fScale = a_fScale;
			// Example: m_nDuration 2 and m_nDurationAddNotCaster 1 give 3 when cast on another
			// character, and 2 when self-cast.
			m_nDuration = m_pBuff.m_nDuration;
			if (m_pTarget != m_pOrigin)
			{
				m_nDuration += m_pBuff.m_nDurationAddNotCaster;
			}
			// For a self-cast buff with duration 2, the first decrement is skipped, the second
			// goes 2→1 and the third goes 1→0 and removes it. The first update is skipped too.
			m_skipDecrementFirstTurn = (m_pOrigin == m_pTarget);
			m_skipUpdateFirstTurn = (m_pOrigin == m_pTarget);
			// Power is read here, at creation, so later changes to the origin's attributes do not
			// alter this instance's amounts.
			GetOriginCharPower();
			// Runs last, after every field is set, because this call hands the instance to the
			// target.
			m_pTarget.AddBuffInstance(this);
		}

		/// <summary>
		/// Returns the result of RemoveBuff when the count reaches zero, and false otherwise,
		/// including on a skipped first turn.
		/// </summary>
		public bool DecrementDuration()
		{
			if (!m_skipDecrementFirstTurn)
			{
				m_nDuration--;
				// At zero or below the instance is removed and OnDurationChanged is not raised for
				// that last step.
				if (m_nDuration <= 0)
				{
					return RemoveBuff(false);
				}
				if (OnDurationChanged != null)
				{
					OnDurationChanged(this);
				}
			}
			else
			{
				m_skipDecrementFirstTurn = false;
			}
			return false;
		}

		/// <summary>
		/// Forwards to the template's UpdateBuff, except on the first call for a self-cast
		/// instance.
		/// </summary>
		public void UpdateBuff()
		{
			if (!m_skipUpdateFirstTurn)
			{
				m_pBuff.UpdateBuff(this);
			}
			else
			{
				m_skipUpdateFirstTurn = false;
			}
		}

		/// <summary>
		/// Returns false without acting when the buff or target is null; otherwise the target
		/// decides and reports the removal.
		/// </summary>
		public bool RemoveBuff(bool a_forceOff)
		{
			if (m_pBuff == null || m_pTarget == null)
			{
				return false;
			}
			return m_pTarget.RemoveBuffInstance(this, a_forceOff);
		}

		/// <summary>
		/// Values are truncated to int when added, so 12.7 becomes 12. If the template opts out of
		/// the calculation, the block is empty.
		/// </summary>
		public L10N.MadlibBlock GetMadLib()
		{
			L10N.MadlibBlock madlibBlock = new L10N.MadlibBlock();
			Dictionary<string, float> dictionary = new Dictionary<string, float>();
			if (m_pBuff.m_includeInMadLibCalculation)
			{
				m_pBuff.GetMadLibBlock(ref dictionary, m_pOrigin, this);
			}
			foreach (string key in dictionary.Keys)
			{
				madlibBlock.AddArg(key, (int)dictionary[key]);
			}
			return madlibBlock;
		}

		/// <summary>
		/// Caches the origin's POWER on the first successful call. With no origin it logs and
		/// returns 0 without caching, so each later call logs again.
		/// </summary>
		public float GetOriginCharPower()
		{
			if (!m_OriginCharPowerSet)
			{
				if (m_pOrigin == null)
				{
					Platform.Logging.Logger.LogError("SoTBuff", "ShieldOverTime requires an origin character.");
					return 0f;
				}
				m_OriginCharPower = m_pOrigin.GetAttribute(AttributeType.POWER, true);
				m_OriginCharPowerSet = true;
			}
			return m_OriginCharPower;
		}
	}

	public StackType m_eStack;

	public int m_nDurationAddNotCaster;

	public Sprite m_SpriteIcon;

	[TemplateIDField(typeof(GameObject), "attacked effect prefab", "attacked effect prefab")]
	public int m_attackedEffectTID;

	public SpawnTextType m_reoccuringTextSpawnRule = SpawnTextType.Both;

	public int m_nDuration = 1;

	public LocalizationText m_sName = new LocalizationText("Buffs", "BuffName");

	public LocalizationText m_sDesc = new LocalizationText("Buffs", "BuffDesc");

	public bool m_includeInMadLibCalculation = true;

	/// <summary>
	/// Read by IsAppliedImmediately unless a subclass overrides that method. Subclasses check it
	/// before applying their effect in ApplyBuff.
	/// </summary>
	protected bool m_bAppliedImmediately = true;

	public Color m_reaccuringTextColor = Color.white;

	private Sprite m_reoccuringSprite;

	/// <summary>
	/// Searches m_Debuffs or m_Buffs depending on IsDebuff and returns the first instance created
	/// from this template, or null.
	/// </summary>
	public Instance FindInstance(Character a_pTarget)
	{
		List<Instance> list = (!IsDebuff()) ? a_pTarget.m_Buffs : a_pTarget.m_Debuffs;
		foreach (Instance item in list)
		{
			if (item.m_pBuff == this)
			{
				return item;
			}
		}
		return null;
	}

	public abstract bool IsDebuff();

	/// <summary>
	/// Subclasses override this to create an Instance subtype. The constructor registers the
	/// instance with the target.
	/// </summary>
	public virtual Instance AddBuff(Character a_pTarget, Character a_pOrigin, float a_fScale)
	{
		return new Instance(this, a_pTarget, a_pOrigin, a_fScale);
	}

	public virtual bool RemoveBuff(Character a_pTarget, bool a_forceOff)
	{
		Instance instance = FindInstance(a_pTarget);
		return instance != null && instance.RemoveBuff(a_forceOff);
	}

	public virtual void ApplyBuff(Instance a_pInstance)
	{
	}

	public virtual void UpdateBuff(Instance a_pInstance)
	{
	}

	public virtual void RevertBuff(Instance a_pInstance, bool a_forceOff)
	{
	}

	/// <summary>
	/// Fetches the prefab through AssetCacher, then creates and at once destroys one copy; nothing
	/// is kept.
	/// </summary>
	public virtual void CacheGameObjects()
	{
		GameObject effect = GetAttackedEffect();
		if (effect != null)
		{
			GameObject instance = UnityEngine.Object.Instantiate(effect) as GameObject;
			if (instance != null)
			{
				UnityEngine.Object.DestroyImmediate(instance);
			}
		}
	}

	public virtual void GetMadLibBlock(ref Dictionary<string, float> a_dict, Character a_char, Instance a_Instance)
	{
		AddToDict(a_dict, "Duration", m_nDuration);
	}

	public virtual void GetMadLibBlock(ref Dictionary<string, float> a_dict, CoreAttributes a_attributes, Instance a_Instance)
	{
		AddToDict(a_dict, "Duration", m_nDuration);
	}

	public virtual bool IsAppliedImmediately()
	{
		return m_bAppliedImmediately;
	}

	/// <summary>
	/// Sums repeated keys. Adding "Duration" 2 and then 3 leaves 5.
	/// </summary>
	protected static void AddToDict(Dictionary<string, float> a_dict, string a_str, float a_num)
	{
		if (a_dict.ContainsKey(a_str))
		{
			a_dict[a_str] += a_num;
		}
		else
		{
			a_dict.Add(a_str, a_num);
		}
	}

	/// <summary>
	/// An Apply request passes when the rule is Apply or Both, and an Update request passes when it
	/// is Update or Both. A Both request returns true whatever the rule is.
	/// </summary>
	protected bool ShouldSpawnText(SpawnTextType a_textType)
	{
		switch (a_textType)
		{
		case SpawnTextType.Apply:
			if (m_reoccuringTextSpawnRule == SpawnTextType.Apply || m_reoccuringTextSpawnRule == SpawnTextType.Both)
			{
				return true;
			}
			break;
		case SpawnTextType.Update:
			if (m_reoccuringTextSpawnRule == SpawnTextType.Update || m_reoccuringTextSpawnRule == SpawnTextType.Both)
			{
				return true;
			}
			break;
		case SpawnTextType.Both:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Copies m_SpriteIcon on first use. If the icon is null, the field stays null and is read
	/// again on every call.
	/// </summary>
	protected Sprite GetReoccuringSprite()
	{
		if (m_reoccuringSprite == null)
		{
			m_reoccuringSprite = m_SpriteIcon;
		}
		return m_reoccuringSprite;
	}

	/// <summary>
	/// Shows the buff name as BuffOn text on apply and BuffOff text otherwise. It is skipped when
	/// the name's text or key is empty, or when the key is the no-localization placeholder.
	/// </summary>
	protected virtual void SpawnReoccuringText(Instance a_pInstance, bool a_isApply)
	{
		if (a_pInstance != null && m_sName != null && !string.IsNullOrEmpty(m_sName.Text) && !string.IsNullOrEmpty(m_sName.Key) && m_sName.Key.CompareTo("??NO_LOCALIZATION_KEY??") != 0)
		{
			a_pInstance.m_pTarget.CreateFloatText((!a_isApply) ? FloatText.FloatTextType.BuffOff : FloatText.FloatTextType.BuffOn, m_sName.Text, m_reaccuringTextColor, FloatText.FloatTextAnchor.UpperCenter, false, GetReoccuringSprite(), false);
		}
	}

	/// <summary>
	/// A template ID of 0 means no effect is configured.
	/// </summary>
	public GameObject GetAttackedEffect()
	{
		if (m_attackedEffectTID == 0)
		{
			return null;
		}
		return AssetCacher.Instance().CacheAsset(m_attackedEffectTID, 1, AssetCacher.FlushMethod.Remove);
	}

	/// <summary>
	/// Moves the effect to the start or end of its parent's children according to its
	/// AbilityEffectOrdering. Null effects or effects without the component are left as they are.
	/// </summary>
	protected void CheckEffectOrdering(GameObject a_effect)
	{
		if (a_effect == null)
		{
			return;
		}
		AbilityEffectOrdering component = a_effect.GetComponent<AbilityEffectOrdering>();
		if (component == null)
		{
			return;
		}
		switch (component.EffectOrdering)
		{
		case AbilityEffectOrdering.Ordering.OrderDontCare:
			break;
		case AbilityEffectOrdering.Ordering.OrderFirst:
			a_effect.transform.SetAsFirstSibling();
			break;
		case AbilityEffectOrdering.Ordering.OrderLast:
			a_effect.transform.SetAsLastSibling();
			break;
		}
	}
}
