// Engine stand-in: Animator as state. It keeps the parameters and the current state that Play and
// SetTrigger set (a trigger moves the layer to the state of the same name), so code that reads them
// back sees them; no animation is computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		/// <summary>The layer names of the controller; the first is the base layer.</summary>
		public string[] layers = { "Base Layer" };

		/// <summary>States that loop, as AnimatorStateInfo.loop reports them.</summary>
		public string[] loopingStates = new string[0];
	}

	public struct AnimatorStateInfo
	{
		internal string m_name;
		internal bool m_loop;

		public bool IsName(string a_name)
		{
			return m_name == a_name || (m_name != null && a_name != null && a_name.EndsWith("." + m_name));
		}

		public int nameHash { get { return Animator.StringToHash(m_name ?? ""); } }
		public bool loop { get { return m_loop; } }
		/// <summary>
		/// Always 1 second in this stub, whatever the state; Unity gives the length of the current
		/// state's clip.
		/// </summary>
		public float length { get { return 1.0f; } }
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1.0f;

		readonly HashSet<string> m_triggers = new HashSet<string>();
		readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
		readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
		readonly Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();
		readonly Dictionary<int, AnimatorStateInfo> m_states = new Dictionary<int, AnimatorStateInfo>();

		public static int StringToHash(string a_name)
		{
			int hash = (int)HashName(a_name);
			s_names[hash] = a_name;
			return hash;
		}

		static uint HashName(string a_name)
		{
			uint hash = 2166136261;
			foreach (char c in a_name)
			{
				hash = (hash ^ c) * 16777619;
			}
			return hash;
		}

		public int layerCount
		{
			get { return runtimeAnimatorController == null ? 1 : runtimeAnimatorController.layers.Length; }
		}

		public string GetLayerName(int a_layerIndex)
		{
			return runtimeAnimatorController == null ? "Base Layer" : runtimeAnimatorController.layers[a_layerIndex];
		}

		public void SetLayerWeight(int a_layerIndex, float a_weight)
		{
			m_layerWeights[a_layerIndex] = a_weight;
		}

		public float GetLayerWeight(int a_layerIndex)
		{
			float weight;
			return m_layerWeights.TryGetValue(a_layerIndex, out weight) ? weight : (a_layerIndex == 0 ? 1.0f : 0.0f);
		}

		public void SetTrigger(string a_name)
		{
			m_triggers.Add(a_name);
			// Layer 0 jumps straight into the state named like the trigger. In Unity, a trigger
			// only fires transitions the controller defines.
			EnterState(0, a_name);
		}

		public void ResetTrigger(string a_name)
		{
			m_triggers.Remove(a_name);
		}

		public bool IsTriggerSet(string a_name)
		{
			return m_triggers.Contains(a_name);
		}

		public void SetBool(string a_name, bool a_value) { m_bools[a_name] = a_value; }
		public bool GetBool(string a_name) { bool value; return m_bools.TryGetValue(a_name, out value) && value; }
		public void SetInteger(string a_name, int a_value) { m_ints[a_name] = a_value; }
		public int GetInteger(string a_name) { int value; return m_ints.TryGetValue(a_name, out value) ? value : 0; }
		public void SetFloat(string a_name, float a_value) { m_floats[a_name] = a_value; }
		public float GetFloat(string a_name) { float value; return m_floats.TryGetValue(a_name, out value) ? value : 0.0f; }

		public void Play(string a_stateName, int a_layer = -1, float a_normalizedTime = 0.0f)
		{
			// Here layer -1 means layer 0 and a_normalizedTime is ignored. In Unity, -1 plays the
			// first state of that name on any layer, from the given time.
			EnterState(a_layer < 0 ? 0 : a_layer, a_stateName);
		}

		public void Play(int a_stateNameHash, int a_layer = -1, float a_normalizedTime = 0.0f)
		{
			Play(NameOf(a_stateNameHash), a_layer, a_normalizedTime);
		}

		void EnterState(int a_layer, string a_name)
		{
			AnimatorStateInfo state = new AnimatorStateInfo();
			state.m_name = a_name;
			state.m_loop = runtimeAnimatorController != null && Array.IndexOf(runtimeAnimatorController.loopingStates, a_name) >= 0;
			m_states[a_layer] = state;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int a_layerIndex)
		{
			AnimatorStateInfo state;
			return m_states.TryGetValue(a_layerIndex, out state) ? state : new AnimatorStateInfo();
		}

		static string NameOf(int a_hash)
		{
			string name;
			return s_names.TryGetValue(a_hash, out name) ? name : a_hash.ToString();
		}
	}
}
