using System;
using System.Collections.Generic;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
	/// <summary>
	/// The settings a map object spawns with. Each kind of object derives its own; CopyNonDefaultSettings
	/// takes over the settings another holds that differ from the defaults.
	/// </summary>
	[Serializable]
	[PropertyFlags(PropertyFlags.PF_SAVE)]
	public class GenericSpawnData
	{
		private const float DEFAULT_TURN_WAIT_TIME = 1.0f;

		[SerializeField]
		private float m_turnWaitTime = DEFAULT_TURN_WAIT_TIME;

		/// <summary>Player moves between two turns of the object.</summary>
		public float TurnWaitTime
		{
			get { return m_turnWaitTime; }
			set { m_turnWaitTime = value; }
		}

		/// <summary>The prefabs handed to the object, from its ObjectInfo.</summary>
		public List<GameObject> GameObjectParameters { get; set; }

		public virtual void CopyNonDefaultSettings(GenericSpawnData a_data)
		{
			if (a_data == null)
			{
				return;
			}
			if (a_data.m_turnWaitTime != DEFAULT_TURN_WAIT_TIME)
			{
				m_turnWaitTime = a_data.m_turnWaitTime;
			}
			if (a_data.GameObjectParameters != null)
			{
				GameObjectParameters = a_data.GameObjectParameters;
			}
		}

		public virtual Type GetSpawnedObjectType()
		{
			return typeof(ObjectBehavior);
		}

		public void InitFromObjectInfo(ObjectInfo a_objectInfo)
		{
			GameObjectParameters = a_objectInfo.GetGameObjectParameterListAsGameObjects();
		}
	}
}
