/*
 * Wraps a System.Random built from a fixed seed, so the same seed gives the same sequence of
 * numbers and a dice run can be replayed. Each Next overload forwards to the matching
 * System.Random call and advances the one shared sequence. The order of calls therefore decides
 * which values come out.
 */
using System;

/// <summary>
/// Seedable RNG used to debug random dice distributions
/// </summary>
public class RNGDebugger 
{
	System.Random	m_RNG;

	/// <summary>
	/// Initializes a new instance of the <see cref="RNGDebugger"/> class.
	/// </summary>
	/// <param name="a_seed">A seed.</param>
	public RNGDebugger(int a_seed)
	{
		m_RNG = new System.Random(a_seed);
	}

	/// <summary>
	/// Generates a random number.
	/// </summary>
	/// <returns>The random number.</returns>
	public int Next()
	{
		int	randomValue	= m_RNG.Next();
		return	randomValue;
	}

	/// <summary>
	/// Generates a random number.
	/// </summary>
	/// <returns>The random number.</returns>
	/// <param name="a_maxValue">A max value.</param>
	public int Next(int a_maxValue)
	{
		int	randomValue	= m_RNG.Next(a_maxValue);
		return	randomValue;
	}

	/// <summary>
	/// Generates a random number.
	/// </summary>
	/// <returns>The random number.</returns>
	/// <param name="a_minValue">A minimum value.</param>
	/// <param name="a_maxValue">A max value.</param>
	public int Next(int a_minValue, int a_maxValue)
	{
		// The upper bound is exclusive, so Next(1, 7) returns 1 to 6.
		int	randomValue	= m_RNG.Next(a_minValue, a_maxValue);
		return	randomValue;
	}
}
