// Every test drives the one engine stand-in, so tests run one at a time, each on a fresh scene.
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
	protected SceneTest()
	{
		Engine.Reset();
		UnityEngine.Random.seed = 1234;
		PlayerPrefs.DeleteAll();
		System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "PlayerData.json"));
		TimerWheel.sm_Instance = null;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
	}

	/// <summary>Runs a_count frames and fails on any exception the game code threw in them.</summary>
	protected static void Frames(int a_count)
	{
		Engine.Run(a_count);
		Assert.Empty(Engine.Exceptions);
	}
}
