/*
 * Tile sound component: on Start it preloads the explosion, deselection and collision groups and
 * every entry of the selection list, and each Play method hands a group's name and its bank, cast
 * to int, to the AudioManager singleton. Selection sounds are chosen by a count, so the list is
 * ordered from the first selected tile upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This Component lets you define special sounds for a given character. 
/// </summary>

namespace SpaceCat.Sound
{
    [Serializable]
    public class TileSoundBehavior : MonoBehaviour
    {
        public SpecificSoundGroup m_explosionSound = new SpecificSoundGroup();
        public SpecificSoundGroup m_deselectionSound = new SpecificSoundGroup();
        public SpecificSoundGroup m_collisionSound = new SpecificSoundGroup();

        /// <summary>
        /// Entry n-1 plays when n tiles are selected; counts past the end of the list reuse the
        /// last entry.
        /// </summary>
        public List<SpecificSoundGroup> m_tileSelectionSounds = new List<SpecificSoundGroup>();

        public void Start()
        {
            DoPreload(m_explosionSound);
            DoPreload(m_deselectionSound);
            DoPreload(m_collisionSound);
            foreach (var sound in m_tileSelectionSounds)
            {
                DoPreload(sound);
            }
        }

        private void DoPreload(SpecificSoundGroup a_group)
        {
            // Only groups with a non-empty name and a nonzero bank are preloaded; any other group
            // is skipped silently.
            if (a_group.m_soundGroup != String.Empty && a_group.m_soundBank != 0)
            {
                a_group.Preload();
            }
        }

        public void PlayDestroySound()
        {
            if (m_explosionSound != null)
            {
                AudioManager.Instance().Play(m_explosionSound.m_soundGroup, (int)m_explosionSound.m_soundBank);
            }
        }

        public void PlaySelectionSound(int a_count)
        {
            if (m_tileSelectionSounds != null && m_tileSelectionSounds.Count > 0)
            {
                // The index is a_count-1 clamped to the list: with three entries, a_count 1 picks
                // 0, a_count 5 picks 2, and a_count 0 or below picks 0.
                SpecificSoundGroup soundGroup = m_tileSelectionSounds[Math.Max(0, Math.Min((a_count-1), m_tileSelectionSounds.Count -1))];
                AudioManager.Instance().Play(soundGroup.m_soundGroup, (int)soundGroup.m_soundBank);
            }
        }

        public void PlayDeselectionSound()
        {
            if (m_deselectionSound != null)
            {
                AudioManager.Instance().Play(m_deselectionSound.m_soundGroup, (int)m_deselectionSound.m_soundBank);
            }
        }

        public void PlayCollisionSound()
        {
            if (m_collisionSound != null)
            {
                AudioManager.Instance().Play(m_collisionSound.m_soundGroup, (int)m_collisionSound.m_soundBank);
            }
        }

    }

}
