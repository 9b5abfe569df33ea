/// <summary>
/// Hash functions for strings.
/// </summary>
public static class HashAlgorithms
{
	/// <summary>
	/// Daniel J. Bernstein's hash: start at 5381, then hash * 33 + character for each character.
	/// </summary>
	public static uint DJBHash(string a_str)
	{
		uint hash = 5381;
		for (int i = 0; i < a_str.Length; ++i)
		{
			hash = ((hash << 5) + hash) + a_str[i];
		}
		return hash;
	}
}
