/// <summary>
/// A pair of values.
/// </summary>
public class Tuple<T1, T2>
{
	public T1 First		{ get; private set; }
	public T2 Second	{ get; private set; }

	public Tuple(T1 a_first, T2 a_second)
	{
		First	= a_first;
		Second	= a_second;
	}
}
