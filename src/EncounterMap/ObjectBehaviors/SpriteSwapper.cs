/*
 * Animates an Image by cycling through a sprite list at a fixed interval, either on its own
 * countdown or locked to the time since level load so swappers with equal settings stay in step.
 * Start runs Init, which fetches the Image and picks the first frame, and Init must run before
 * Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EncounterMap.ObjectBehaviors
{
	[Serializable]
    public class SpriteSwapper : MonoBehaviour
    {
        [SerializeField]
        private List<Sprite> m_sprites = new List<Sprite>();
        [SerializeField]
        private float m_swapTime = 0.1f;
        [SerializeField]
        private bool m_randomStartingFrame = true;
        [SerializeField]
        private int m_advanceFrameBy = 1;
        [SerializeField]
        private bool m_syncAnimations = false;
        [SerializeField]
        private bool m_destroyOnEnd;

        private int m_currentImageInd = 0;
        private Image m_imageComponent;
        private float m_currentTime = 0;

        private int m_randomStartingIndex = 0;

        public float SwapTime { get { return m_swapTime; } set { m_swapTime = value; } }

        protected void Start()
        {
            Init();
        }

        private void OnDestroy()
        {
            m_sprites = null;
            m_imageComponent = null;
        }

        public void Init()
        {
            m_imageComponent = GetComponent<Image>();

            if (m_randomStartingFrame)
            {
                m_randomStartingIndex = UnityEngine.Random.Range(0, m_sprites.Count);
                m_currentImageInd = m_randomStartingIndex;
            }

            m_imageComponent.sprite = m_sprites[m_currentImageInd];
            m_currentTime = m_swapTime;
        }

        /// <summary>
        /// returns does done (no longer updates)
        /// </summary>
        public bool Update()
        {
            if (m_swapTime <= 0)
            {
                return false;
            }

            if (m_syncAnimations)
            {
                // The frame comes from level time, offset by the random start. With 0.1 s per
                // frame, 2.35 s elapsed, a start of 3 and 8 sprites, (int)(23.5 + 3) % 8 gives 2.
                var currentImageInd = (int)((Time.timeSinceLevelLoad / m_swapTime) + m_randomStartingIndex) % m_sprites.Count;
                m_currentImageInd = currentImageInd;

                if (m_imageComponent.sprite != m_sprites[m_currentImageInd])
                {
                    m_imageComponent.sprite = m_sprites[m_currentImageInd];
                }
            }
            else
            {
                m_currentTime -= Time.deltaTime;
                if (m_currentTime < 0)
                {
                    // Catches up after long frames. A timer of 0.02 hit by a 0.25 s delta reaches
                    // -0.23, so three swaps of 0.1 bring it to 0.07 and advance three steps.
                    while (m_currentTime < 0)
                    {
                        m_currentTime += m_swapTime;
                        m_currentImageInd += m_advanceFrameBy;
                    }

                    // Checked before wrapping, so passing the last frame ends the animation.
                    // Destroy is deferred, so the sprite below is still set this frame.
                    if (m_destroyOnEnd)
                    {
                        if (m_currentImageInd >= m_sprites.Count)
                        {
                            Destroy(gameObject);
                        }
                    }

                    // Wraps past the end, stepping back a whole list at a time for advances larger
                    // than the list.
                    while (m_currentImageInd >= m_sprites.Count)
                    {
                        m_currentImageInd -= m_sprites.Count;
                    }

                    m_imageComponent.sprite = m_sprites[m_currentImageInd];
                }
            }

            return false;
        }
    }
}
