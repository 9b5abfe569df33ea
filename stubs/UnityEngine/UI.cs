// Engine stand-in: the UI components as state (Text, Image, Button, Toggle, Slider, InputField,
// ScrollRect, the grid layout group, Shadow). Pointer handlers act as a touch would.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector4 tangent;

		public static UIVertex simpleVert
		{
			get
			{
				UIVertex vertex = new UIVertex();
				vertex.normal = Vector3.back;
				vertex.tangent = new Vector4(1, 0, 0, -1);
				vertex.color = new Color32(255, 255, 255, 255);
				return vertex;
			}
		}
	}

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		protected Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public enum HorizontalWrapMode
	{
		Overflow = 1
	}

	public enum VerticalWrapMode
	{
		Overflow = 1
	}

	public class Text : MaskableGraphic
	{
		[SerializeField]
		protected string m_Text = "";

		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		/// <summary>The width the longest line needs, at half the font size a character.</summary>
		public float preferredWidth
		{
			get
			{
				// Unity measures preferred width by laying the text out with the font's glyph
				// metrics; this stub ignores font, wrap modes and character widths, so a
				// four-character line at size 14 gives 4 × 14 × 0.5 = 28.
				int longest = 0;
				foreach (string line in m_Text.Split('\n'))
				{
					longest = Math.Max(longest, line.Length);
				}
				return longest * fontSize * 0.5f;
			}
		}
	}

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		public enum OriginHorizontal
		{
			Right = 1
		}

		[SerializeField]
		Sprite m_Sprite;

		[SerializeField]
		float m_FillAmount = 1.0f;

		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod = FillMethod.Radial360;
		public int fillOrigin;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
		public Sprite disabledSprite;
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock block = new ColorBlock();
				block.normalColor = Color.white;
				block.highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f);
				block.pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
				block.disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f);
				block.colorMultiplier = 1f;
				block.fadeDuration = 0.1f;
				return block;
			}
		}
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			ColorTint = 1,
			SpriteSwap = 2
		}

		protected enum SelectionState
		{
			Normal = 0,
			Highlighted = 1,
			Pressed = 2,
			Disabled = 3
		}

		[SerializeField]
		bool m_Interactable = true;

		public Transition transition = Transition.ColorTint;
		public Graphic targetGraphic;
		public SpriteState spriteState;
		public ColorBlock colors = ColorBlock.defaultColorBlock;

		bool m_pointerInside;
		bool m_pointerDown;
		bool m_selected;

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				m_Interactable = value;
				UpdateState(false);
			}
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}

		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		void UpdateState(bool a_instant)
		{
			SelectionState state = !IsInteractable() ? SelectionState.Disabled
				: (m_pointerDown ? SelectionState.Pressed : (m_pointerInside || m_selected ? SelectionState.Highlighted : SelectionState.Normal));
			DoStateTransition(state, a_instant);
		}

		/// <summary>Tints the target graphic, or swaps its sprite, for the state.</summary>
		protected virtual void DoStateTransition(SelectionState a_state, bool a_instant)
		{
			if (transition == Transition.ColorTint && targetGraphic != null)
			{
				Color[] tints = { colors.normalColor, colors.highlightedColor, colors.pressedColor, colors.disabledColor };
				// The tint is written straight into Graphic.color here, and fadeDuration and
				// a_instant are ignored; Unity instead cross-fades the canvas renderer's colour
				// over fadeDuration and leaves the color property as it was set.
				targetGraphic.color = tints[(int)a_state] * colors.colorMultiplier;
			}
			else if (transition == Transition.SpriteSwap && image != null)
			{
				Sprite[] sprites = { null, spriteState.highlightedSprite, spriteState.pressedSprite, spriteState.disabledSprite };
				image.overrideSprite = sprites[(int)a_state];
			}
		}

		public virtual void OnPointerDown(PointerEventData a_eventData)
		{
			// The event's button is not checked here; Unity's Selectable returns at once for any
			// button but the left one.
			m_pointerDown = true;
			if (IsInteractable() && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject);
			}
			UpdateState(false);
		}

		public virtual void OnPointerUp(PointerEventData a_eventData)
		{
			m_pointerDown = false;
			UpdateState(false);
		}

		public virtual void OnPointerEnter(PointerEventData a_eventData)
		{
			m_pointerInside = true;
			UpdateState(false);
		}

		public virtual void OnPointerExit(PointerEventData a_eventData)
		{
			m_pointerInside = false;
			UpdateState(false);
		}

		public virtual void OnSelect(BaseEventData a_eventData)
		{
			m_selected = true;
			UpdateState(false);
		}

		public virtual void OnDeselect(BaseEventData a_eventData)
		{
			m_selected = false;
			UpdateState(false);
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		/// <summary>A click on an active, interactable button invokes onClick.</summary>
		public virtual void OnPointerClick(PointerEventData a_eventData)
		{
			// Unity's Button also returns early unless the left button was used; this stub accepts
			// any button.
			if (IsActive() && IsInteractable())
			{
				m_OnClick.Invoke();
			}
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField]
		bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
				{
					return;
				}
				m_IsOn = value;
				if (graphic != null)
				{
					// This stub toggles the checkmark graphic's enabled flag; Unity leaves it
					// enabled and fades its canvas renderer's alpha to 1 or 0 instead.
					graphic.enabled = value;
				}
				onValueChanged.Invoke(value);
			}
		}

		public virtual void OnPointerClick(PointerEventData a_eventData)
		{
			if (IsActive() && IsInteractable())
			{
				isOn = !isOn;
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField]
		float m_Value;

		public float minValue;
		public float maxValue = 1.0f;
		public bool wholeNumbers;
		public SliderEvent onValueChanged = new SliderEvent();

		public float value
		{
			get { return m_Value; }
			set
			{
				float clamped = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers)
				{
					clamped = Mathf.Round(clamped);
				}
				if (clamped == m_Value)
				{
					return;
				}
				m_Value = clamped;
				onValueChanged.Invoke(clamped);
			}
		}
	}

	public class InputField : Selectable, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField]
		protected string m_Text = "";

		public Text textComponent;
		public int characterLimit;
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChange = new OnChangeEvent();

		bool m_focused;

		public string text
		{
			get { return m_Text; }
			set
			{
				string limited = value ?? "";
				if (characterLimit > 0 && limited.Length > characterLimit)
				{
					limited = limited.Substring(0, characterLimit);
				}
				if (limited == m_Text)
				{
					return;
				}
				m_Text = limited;
				if (textComponent != null)
				{
					textComponent.text = m_Text;
				}
				onValueChange.Invoke(m_Text);
			}
		}

		public void ActivateInputField()
		{
			m_focused = IsActive() && IsInteractable();
		}

		public void DeactivateInputField()
		{
			if (m_focused)
			{
				m_focused = false;
				onEndEdit.Invoke(m_Text);
			}
		}

		public override void OnSelect(BaseEventData a_eventData)
		{
			base.OnSelect(a_eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData a_eventData)
		{
			DeactivateInputField();
			base.OnDeselect(a_eventData);
		}

		public virtual void OnPointerClick(PointerEventData a_eventData)
		{
			ActivateInputField();
		}

		public virtual void OnBeginDrag(PointerEventData a_eventData)
		{
		}

		public virtual void OnDrag(PointerEventData a_eventData)
		{
		}

		public virtual void OnEndDrag(PointerEventData a_eventData)
		{
		}
	}

	/// <summary>Drags move the content; the normalized positions read and set the content's place in the view.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public Vector2 velocity;

		bool m_dragging;

		RectTransform View
		{
			get { return viewport != null ? viewport : transform as RectTransform; }
		}

		float NormalizedPosition(int a_axis)
		{
			if (content == null || View == null)
			{
				return 0;
			}
			float hidden = content.rect.size[a_axis] - View.rect.size[a_axis];
			if (hidden <= 0)
			{
				return 0;
			}
			// Content moves up (vertical) or left (horizontal) as the view scrolls towards the end.
			float offset = a_axis == 1 ? content.anchoredPosition.y : -content.anchoredPosition.x;
			float normalized = Mathf.Clamp01(offset / hidden);
			return a_axis == 1 ? 1 - normalized : normalized;
		}

		void SetNormalizedPosition(float a_value, int a_axis)
		{
			if (content == null || View == null)
			{
				return;
			}
			float hidden = Mathf.Max(0, content.rect.size[a_axis] - View.rect.size[a_axis]);
			float value = Mathf.Clamp01(a_value);
			Vector2 position = content.anchoredPosition;
			if (a_axis == 1)
			{
				position.y = (1 - value) * hidden;
			}
			else
			{
				position.x = -value * hidden;
			}
			content.anchoredPosition = position;
		}

		public float verticalNormalizedPosition
		{
			get { return NormalizedPosition(1); }
			set { SetNormalizedPosition(value, 1); }
		}

		public void StopMovement()
		{
			velocity = Vector2.zero;
		}

		public virtual void OnBeginDrag(PointerEventData a_eventData)
		{
			m_dragging = IsActive();
			velocity = Vector2.zero;
		}

		public virtual void OnDrag(PointerEventData a_eventData)
		{
			if (!m_dragging || content == null)
			{
				return;
			}
			Vector2 delta = a_eventData.delta;
			// The raw screen delta is added to anchoredPosition here, with no elasticity or
			// bounds; Unity's ScrollRect converts the pointer position into the view's local space
			// and clamps or stretches the content against its bounds.
			content.anchoredPosition += new Vector2(horizontal ? delta.x : 0, vertical ? delta.y : 0);
			velocity = delta / Mathf.Max(Time.deltaTime, 1e-5f);
		}

		public virtual void OnEndDrag(PointerEventData a_eventData)
		{
			m_dragging = false;
		}
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public TextAnchor childAlignment = TextAnchor.UpperLeft;
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Corner
		{
			UpperLeft = 0
		}

		public enum Axis
		{
			Horizontal = 0
		}

		public enum Constraint
		{
			FixedColumnCount = 1
		}

		public Corner startCorner;
		public Axis startAxis;
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing;
		public Constraint constraint;
		public int constraintCount = 2;
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}

	public abstract class BaseVertexEffect : UIBehaviour
	{
		public abstract void ModifyVertices(List<UIVertex> a_verts);
	}

	public class Shadow : BaseVertexEffect
	{
		[SerializeField]
		Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

		[SerializeField]
		Vector2 m_EffectDistance = new Vector2(1f, -1f);

		[SerializeField]
		bool m_UseGraphicAlpha = true;

		protected Shadow()
		{
		}

		public Color effectColor
		{
			get { return m_EffectColor; }
			set { m_EffectColor = value; }
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set { m_EffectDistance = value; }
		}

		/// <summary>For each vertex in [a_start, a_end): a copy of it is appended, and the vertex itself becomes the shadow, moved by (a_x, a_y) and tinted.</summary>
		protected void ApplyShadow(List<UIVertex> a_verts, Color32 a_color, int a_start, int a_end, float a_x, float a_y)
		{
			for (int i = a_start; i < a_end; ++i)
			{
				UIVertex vertex = a_verts[i];
				a_verts.Add(vertex);
				Vector3 position = vertex.position;
				position.x += a_x;
				position.y += a_y;
				vertex.position = position;
				Color32 tint = a_color;
				if (m_UseGraphicAlpha)
				{
					tint.a = (byte)(tint.a * a_verts[i].color.a / 255);
				}
				vertex.color = tint;
				a_verts[i] = vertex;
			}
		}

		public override void ModifyVertices(List<UIVertex> a_verts)
		{
			if (!IsActive())
			{
				return;
			}
			ApplyShadow(a_verts, effectColor, 0, a_verts.Count, effectDistance.x, effectDistance.y);
		}
	}
}

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		MiddleCenter = 4
	}
}
