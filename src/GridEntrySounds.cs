/*
 * Button sound behavior for grid entries whose Start and click handling both defer to
 * ButtonSoundsBehavior unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GridEntrySounds : ButtonSoundsBehavior {

    [SerializeField]
    private SpecificSoundGroup m_onClickWhileGridIsEmpty;

    void Start()
    {
        base.Start();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
    }
}
