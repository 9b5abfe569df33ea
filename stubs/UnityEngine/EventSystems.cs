// Engine stand-in: the UI event system's data and handler interfaces, and ExecuteEvents, which sends
// a pointer event to the handlers on a GameObject as a touch on the screen would.
using System;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_current;

		public static EventSystem current
		{
			// The first EventSystem is found by search on first use and then kept; Unity's getter
			// instead reads a list that each EventSystem joins in OnEnable and leaves in
			// OnDisable, so disabling it changes current there.
			get { return s_current != null ? s_current : (s_current = Object.FindObjectOfType<EventSystem>()); }
			set { s_current = value; }
		}

		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// Unity refuses a selection made from inside a select or deselect handler of a change
		/// already under way and logs an error; this stub runs such a nested call.
		/// </summary>
		public void SetSelectedGameObject(GameObject a_selected)
		{
			GameObject previous = currentSelectedGameObject;
			if (previous == a_selected)
			{
				return;
			}
			BaseEventData data = new BaseEventData(this);
			if (previous != null)
			{
				ExecuteEvents.Execute<IDeselectHandler>(previous, data, (handler, d) => handler.OnDeselect(d));
			}
			currentSelectedGameObject = a_selected;
			if (a_selected != null)
			{
				ExecuteEvents.Execute<ISelectHandler>(a_selected, data, (handler, d) => handler.OnSelect(d));
			}
		}
	}

	public class BaseEventData
	{
		readonly EventSystem m_eventSystem;

		public BaseEventData(EventSystem a_eventSystem)
		{
			m_eventSystem = a_eventSystem;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem a_eventSystem) : base(a_eventSystem)
		{
		}

		public Vector2 delta { get; set; }
		public GameObject pointerEnter { get; set; }
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData a_eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData a_eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData a_eventData);
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData a_eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData a_eventData);
	}

	public interface IBeginDragHandler : IEventSystemHandler
	{
		void OnBeginDrag(PointerEventData a_eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData a_eventData);
	}

	public interface IEndDragHandler : IEventSystemHandler
	{
		void OnEndDrag(PointerEventData a_eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData a_eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData a_eventData);
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 a_handler, BaseEventData a_eventData);

		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);

		/// <summary>Calls a_function on every enabled handler of type T on the object; true when one took it.</summary>
		public static bool Execute<T>(GameObject a_target, BaseEventData a_eventData, EventFunction<T> a_function) where T : IEventSystemHandler
		{
			if (a_target == null || !a_target.activeInHierarchy)
			{
				return false;
			}
			bool handled = false;
			foreach (Component component in a_target.GetComponents<Component>())
			{
				Behaviour behaviour = component as Behaviour;
				if (component is T && (behaviour == null || behaviour.isActiveAndEnabled))
				{
					try
					{
						a_function((T)(object)component, a_eventData);
					}
					catch (Exception e)
					{
						Engine.ReportException(e);
					}
					handled = true;
				}
			}
			return handled;
		}
	}
}
