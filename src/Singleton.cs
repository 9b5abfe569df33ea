using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One instance of T, made on first use: a MonoBehaviour on a GameObject of its own that survives
/// scene loads, any other class with its parameterless constructor. A private OnCreateInstance()
/// on T runs once the instance is made.
/// </summary>
public abstract class Singleton<T> where T : class
{
	private static T s_instance;

	public static bool HasInstance
	{
		get
		{
			UnityEngine.Object engineObject = s_instance as UnityEngine.Object;
			return s_instance != null && (ReferenceEquals(engineObject, null) || engineObject != null);
		}
	}

	public static T Instance()
	{
		if (!HasInstance)
		{
			if (typeof(Component).IsAssignableFrom(typeof(T)))
			{
				s_instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
				if (s_instance == null)
				{
					GameObject owner = new GameObject(typeof(T).Name);
					owner.SetActive(false);
					s_instance = owner.AddComponent(typeof(T)) as T;
					UnityEngine.Object.DontDestroyOnLoad(owner);
					owner.SetActive(true);
				}
			}
			else
			{
				s_instance = (T)Activator.CreateInstance(typeof(T), true);
			}

			MethodInfo onCreate = typeof(T).GetMethod("OnCreateInstance", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (onCreate != null)
			{
				onCreate.Invoke(s_instance, null);
			}
		}
		return s_instance;
	}
}
