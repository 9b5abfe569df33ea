using System;
using System.Collections.Generic;

/// <summary>
/// A requirement on a number that the subclass reads from the participant: it passes when that number
/// is valid and compares with m_value as m_operator says.
/// </summary>
[Serializable]
public abstract class ReqNumericT<T> : Requirement
{
	public Operator m_operator = Operator.ROP_GREATER_EQUAL;
	public T m_value;

	/// <summary>The number to compare; a_valid comes in true and is set false when there is none.</summary>
	protected abstract T GetNumericArgument(EventParticipant a_participant, ref bool a_valid);

	public override bool TestRequirement(EventParticipant a_participant)
	{
		bool valid = true;
		T argument = GetNumericArgument(a_participant, ref valid);
		if (!valid)
		{
			return false;
		}
		int order = Comparer<T>.Default.Compare(argument, m_value);
		switch (m_operator)
		{
			case Operator.ROP_EQUAL:
				return order == 0;
			case Operator.ROP_NOT_EQUAL:
				return order != 0;
			case Operator.ROP_LESS:
				return order < 0;
			case Operator.ROP_LESS_EQUAL:
				return order <= 0;
			case Operator.ROP_GREATER:
				return order > 0;
			case Operator.ROP_GREATER_EQUAL:
				return order >= 0;
			default:
				return false;
		}
	}
}
