/// <summary>
/// How a tutorial condition compares a value with its amount.
/// </summary>
public enum OPERATOR_TYPE
{
	OPERATOR_EQUALS,
	OPERATOR_GREATER_THAN,
	OPERATOR_LESS_THAN,
	OPERATOR_GREATER_THAN_EQ,
	OPERATOR_LESS_THAN_EQ,
}
