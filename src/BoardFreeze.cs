/*
 * Has the turn manager's board behaviour freeze m_numToFreeze tiles for m_duration, and skips this
 * when no board behaviour exists. Both GetMadLibBlock overloads report only m_duration under the
 * "Duration" key and ignore their second argument.
 */
using UnityEngine;
using System.Collections.Generic;

[PropertyFlags(PropertyFlags.PF_SAVE)]
public class BoardFreeze : AbilityAction
{
    public int m_numToFreeze = 1;
    public int m_duration = 1;

    public override void OnExecute( AbilityContext a_pContext )
    {
        BoardBehavior pBoardBehavior = TurnManager.sm_Instance.BoardBehaviorScript;
        if (pBoardBehavior != null)
        {
            pBoardBehavior.FreezeTiles(m_numToFreeze, m_duration);
        }
    }

    /// <summary>
    /// Takes the dictionary by ref only to pass it on to the three-argument AddToDict overload.
    /// </summary>
    private void AddToDict(ref Dictionary< string, float > a_dict, float a_amount)
    {
        AddToDict(a_dict, "Duration", a_amount);
    }

    override public void GetMadLibBlock(ref Dictionary< string, float > a_dict, Character a_char)
    {
        AddToDict(ref a_dict, m_duration);
    }
    
    override public void GetMadLibBlock(ref Dictionary< string, float > a_dict, CoreAttributes a_attributes)
    {
        AddToDict(ref a_dict, m_duration);
    }
}
