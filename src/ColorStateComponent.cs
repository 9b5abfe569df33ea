/*
 * Recolors a UI Graphic and every Graphic below it to one of a list of named colors, and can put
 * back the colors they had before. SetState by name gets an index from FindStateIndex and passes
 * it to SetState by index. That method saves the current colors once into m_originalColors, then
 * paints each Graphic with the state's color, and ClearState reads the saved colors back. Start
 * applies m_initialState if it isn't empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorStateComponent : MonoBehaviour
{
    [Serializable]
    public class ColorState
    {
        public string m_stateName;
        public Color m_stateColor;
    }

    public ColorStateComponent.ColorState[] m_colorStates;
    public string m_initialState = string.Empty;
    /// <summary>
    /// Keyed by instance ID and null until the first SetState call, so ClearState does nothing
    /// before then.
    /// </summary>
    private Dictionary<int, Color> m_originalColors;

    public void Start()
    {
        if (!this.m_initialState.Equals(string.Empty))
        {
            this.SetState(this.m_initialState);
        }
    }

    public void ClearState()
    {
        if (this.m_originalColors != null)
        {
            // The root Graphic is looked up under this component's own ID, as SaveOriginalColors
            // stored it. Each Graphic found now must have been present at save time, or the
            // dictionary lookup throws KeyNotFoundException.
            base.GetComponent<Graphic>().color = this.m_originalColors[base.GetInstanceID()];
            Graphic[] componentsInChildren = base.GetComponentsInChildren<Graphic>();
            foreach (Graphic grpc in componentsInChildren)
            {
                grpc.color = this.m_originalColors[grpc.GetInstanceID()];
            }
        }
    }

    public void SetState(int a_stateIndex)
    {
        // Only the first call saves, so after SetState("A") then SetState("B"), ClearState brings
        // back the colors from before A, not A's color.
        if (this.m_originalColors == null)
        {
            this.SaveOriginalColors();
        }
        base.GetComponent<Graphic>().color = this.m_colorStates[a_stateIndex].m_stateColor;
        Graphic[] componentsInChildren = base.GetComponentsInChildren<Graphic>();
        foreach (Graphic grpc in componentsInChildren)
        {
            grpc.color = this.m_colorStates[a_stateIndex].m_stateColor;
        }
    }

    public void SetState(string a_stateName)
    {
        int stateIndex = this.FindStateIndex(a_stateName);
        if (stateIndex >= 0)
        {
            this.SetState(stateIndex);
        }
    }

    /// <summary>
    /// Linear search with case-sensitive string equality. The first matching entry wins if names
    /// repeat, and a return of -1 means no match, which SetState(string) ignores.
    /// </summary>
    private int FindStateIndex(string a_sateName)
    {
        for (int index = 0; index < this.m_colorStates.Length; ++index)
        {
            if (this.m_colorStates[index].m_stateName.Equals(a_sateName))
            {
                return index;
            }
        }
        return -1;
    }

    private void SaveOriginalColors()
    {
        this.m_originalColors = new Dictionary<int, Color>();
        this.m_originalColors.Add(base.GetInstanceID(), base.GetComponent<Graphic>().color);
        // Unity's GetComponentsInChildren also returns the Graphic on this object, so that color
        // is stored a second time under the Graphic's own ID.
        Graphic[] componentsInChildren = base.GetComponentsInChildren<Graphic>();
        foreach (Graphic grpc in componentsInChildren)
        {
            this.m_originalColors.Add(grpc.GetInstanceID(), grpc.color);
        }
    }
}
