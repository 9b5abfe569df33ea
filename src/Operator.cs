/// <summary>
/// How a rule joins two conditions (ROP_AND, ROP_OR) or compares a number with its value (the rest).
/// </summary>
public enum Operator
{
	ROP_AND,
	ROP_OR,
	ROP_EQUAL,
	ROP_NOT_EQUAL,
	ROP_LESS,
	ROP_LESS_EQUAL,
	ROP_GREATER,
	ROP_GREATER_EQUAL
}
