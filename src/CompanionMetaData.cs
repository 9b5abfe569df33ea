/*
 * Serializes a list of companion template IDs and a list of fixed descriptions, both hidden from
 * the Inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class CompanionMetaData : MonoBehaviour {
    [HideInInspector] public List<int> m_sortedCompanionTIDs = new List<int>();
    [HideInInspector] public List<CharacterHelper.FixedDescription> m_sortedCompanionDescriptions = new List<CharacterHelper.FixedDescription>();
}
