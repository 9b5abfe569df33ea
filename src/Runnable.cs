using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs coroutines under a name on one persistent object, for code that has no MonoBehaviour of
/// its own. All routines of a name can be stopped together.
/// </summary>
public class Runnable : Platform.Utility.MonoSingleton<Runnable>
{
	private class Routine
	{
		public string		m_sName;
		public Coroutine	m_coroutine;
	}

	private List<Routine> m_routines = new List<Routine>();

	/// <summary>
	/// Starts a_routine under a_name. The Coroutine returned ends when a_routine ends.
	/// </summary>
	public static Coroutine Run(IEnumerator a_routine, string a_name)
	{
		Runnable runner = Instance;
		Routine routine = new Routine();
		routine.m_sName = a_name;
		runner.m_routines.Add(routine);
		routine.m_coroutine = runner.StartCoroutine(runner.RunRoutine(a_routine, routine));
		return routine.m_coroutine;
	}

	/// <summary>
	/// Stops every running routine started under a_name.
	/// </summary>
	public static void Stop(string a_name)
	{
		if (!HasInstance)
		{
			return;
		}
		Runnable runner = Instance;
		foreach (Routine routine in runner.m_routines.FindAll(r => r.m_sName == a_name))
		{
			if (routine.m_coroutine != null)
			{
				runner.StopCoroutine(routine.m_coroutine);
			}
			runner.m_routines.Remove(routine);
		}
	}

	private IEnumerator RunRoutine(IEnumerator a_routine, Routine a_entry)
	{
		yield return a_routine;
		m_routines.Remove(a_entry);
	}
}
