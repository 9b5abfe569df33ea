// Every test drives the one engine stand-in, so tests run one at a time, each on a fresh scene.
using System;
using System.Collections.Generic;
using System.Reflection;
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

	/// <summary>Sets a field of the object or of one of its base classes, as a scene's saved values would.</summary>
	protected static void Set(object a_target, string a_field, object a_value)
	{
		for (Type type = a_target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(a_field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			if (field != null)
			{
				field.SetValue(a_target, a_value);
				return;
			}
		}
		throw new MissingFieldException(a_field);
	}

	/// <summary>The loaded asset manifest's template ID to path map, where a test adds its own prefabs.</summary>
	protected static Dictionary<int, AssetPath> Manifest()
	{
		return (Dictionary<int, AssetPath>)typeof(AssetManifest).GetField("m_assetPaths", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AssetFactory.Instance().Assets);
	}
}
