/*
 * True when the FriendManager singleton reports a username, inverted by m_NOT.
 */
using System;
using UnityEngine;
using Platform.Utility;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class HasProfileCondition : PopupCondition
{
    public override bool IsSatisfied()
    {
        bool hasUserName = MonoSingleton<FriendManager>.Instance.HasUsername;
        return m_NOT ^ hasUserName;
    }
}
