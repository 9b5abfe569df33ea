/*
 * A ScrollRect that ignores a whole drag gesture if an info popup is open when the gesture begins,
 * and halts any scroll momentum instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

class BlockingScrollRect : ScrollRect
{
	bool m_AllowDragOps = true;

	public override void OnBeginDrag(PointerEventData eventData)
	{
		if (UI.InfoPopups.InfoPopupManager.Instance != null && UI.InfoPopups.InfoPopupManager.Instance.IsPopupActive())
		{
			// This flag holds until the next OnBeginDrag, so the gesture's later drag and end
			// events are also dropped.
			m_AllowDragOps = false;
			StopMovement();
			return;
		}

		m_AllowDragOps = true;
		base.OnBeginDrag (eventData);
	}

	public override void OnDrag(PointerEventData eventData)
	{
		if (m_AllowDragOps == false)
		{
			StopMovement();
			return;
		}

		base.OnDrag (eventData);
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		if (m_AllowDragOps == false)
		{
			StopMovement();
			return;
		}

		base.OnEndDrag (eventData);
	}
}
