/*
 * Extends the UI input field in three ways. Selecting it clears its stored text. It keeps the last
 * visual state reported by DoStateTransition. On pointer release it uses that state to re-activate
 * the field. Drag events are swallowed by empty overrides, so dragging across the box never
 * reaches the base input field's drag handling, such as drag-selecting text. OnDeselect and
 * OnPointerClick only pass through to the base class.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This class extends UnityEngine.UI.InputField
/// Is used to create the input text boxes used for entering the name of players
/// </summary>
public	class	SpaceCatsInputField	: InputField
{
	/// <summary>
	/// This is the last state passed to DoStateTransition, and it is read by OnPointerUp to decide
	/// whether to re-activate the field.
	/// </summary>
	private	SelectionState	m_selectionState;

	/// <summary>
	/// Raises the select event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public override void OnSelect(BaseEventData eventData)
	{
		// The base selection runs first, then m_Text is emptied, so whatever the field held is
		// cleared every time it is selected.
		base.OnSelect (eventData);

		// remove our placeholder text
		m_Text	= string.Empty;
	}

	/// <summary>
	/// Raises the pointer up event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
    public override void OnPointerUp(PointerEventData eventData) 
    {
    	bool wasPressed = m_selectionState == SelectionState.Pressed;
    	base.OnPointerUp(eventData);

    	// this is to re-enable the string deleted when we select the inputfield
    	if (wasPressed)
    	{
	        ActivateInputField();
	    }
    }

    /// <summary>
    /// Raises the deselect event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect (eventData);
	}

	/// <summary>
	/// Raises the pointer click event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick (eventData);
	}

	/// <summary>
	/// Do the state transition.
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="instant">If set to <c>true</c> instant.</param>
	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		base.DoStateTransition(state, instant);
		// Recording the state after the base call keeps m_selectionState matching the transition
		// the base class just applied.
		m_selectionState = state;
	}

	/// <summary>
	/// Raises the begin drag event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	/// <remarks>
	/// we want an empty override for this as we don't want these events introducing ghost interactions.
	/// </remarks>
	public override void OnBeginDrag(PointerEventData eventData)
	{

	}

	/// <summary>
	/// Raises the drag event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	/// <remarks>
	/// we want an empty override for this as we don't want these events introducing ghost interactions.
	/// </remarks>
	public override void OnDrag(PointerEventData eventData)
	{

	}

	/// <summary>
	/// Raises the end drag event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	/// <remarks>
	/// we want an empty override for this as we don't want these events introducing ghost interactions.
	/// </remarks>
	public override void OnEndDrag(PointerEventData eventData)
	{

	}
}
