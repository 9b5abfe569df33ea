/*
 * Combines two serialized conditions with AND or OR, treats any other operator as AND, and inverts
 * the combined result by m_NOT. Start deserializes both children and starts them with the same
 * parent, and Cleanup forwards to both, so Start must run first.
 */
using System;
using UnityEngine;

[Serializable]
[PropertyFlagsAttribute(PropertyFlags.PF_SAVE)]
public class MultiLogicCondition : PopupCondition
{
    [SerializeField]
    private SerializedCondition m_first = null;

    [SerializeField]
    private SerializedCondition m_second = null;

    [SerializeField]
    private Operator m_operator;

    private PopupCondition m_firstCondition = null;
    private PopupCondition m_secondCondition = null;

    public override void Start(GameObject a_parent)
    {
        base.Start(a_parent);

        // Both serialized entries must hold PopupCondition objects, because the as-cast gives null
        // otherwise.
        m_firstCondition = m_first.GetObject() as PopupCondition;
        m_secondCondition = m_second.GetObject() as PopupCondition;

        m_firstCondition.Start(a_parent);
        m_secondCondition.Start(a_parent);
    }

    public override bool IsSatisfied()
    {
        switch(m_operator)
        {
            case Operator.ROP_AND:
                // && and || short-circuit, so the second child is not evaluated when the first
                // already decides the result.
                return m_NOT ^ (m_firstCondition.IsSatisfied() && m_secondCondition.IsSatisfied());
            case Operator.ROP_OR:
                return m_NOT ^ (m_firstCondition.IsSatisfied() || m_secondCondition.IsSatisfied());
            default :
                return m_NOT ^ (m_firstCondition.IsSatisfied() && m_secondCondition.IsSatisfied());
        }
    }

    public override void Cleanup()
    {
        m_firstCondition.Cleanup();
        m_secondCondition.Cleanup();
    }
}
