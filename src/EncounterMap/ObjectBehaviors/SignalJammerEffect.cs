/*
 * Marker component on each jammer effect instance; Enabled records whether the owning jammer
 * currently shows it.
 */
using System;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
	[Serializable]
    public class SignalJammerEffect : MonoBehaviour
    {
        private bool m_enabled = true;
        public bool Enabled { get { return m_enabled; } set { m_enabled = value; } }
    }
}
