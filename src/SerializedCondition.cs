/*
 * Serializable SerializedObject specialization for PopupCondition, used to store the two operands
 * of MultiLogicCondition.
 */
using System;

[Serializable]
public class SerializedCondition : SerializedObject<PopupCondition>
{
}
