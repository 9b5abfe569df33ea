/*
 * Plays a teleport-in animation, then fires a one-shot callback and destroys its object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Platform.Logging;
using Logger = Platform.Logging.Logger;

namespace EncounterMap.ObjectBehaviors
{
	[Serializable]
    public class TeleportEffect : MonoBehaviour
    {
        public Action OnFinishedTeleportIn { get; set; }

        private void OnDestroy()
        {
            OnFinishedIn();
        }
        private void OnDisable()
        {
            OnFinishedIn();
        }

        public void SetHeadSprite(Sprite a_headSprite)
        {
            Transform icon_in = GameObjectTools.FindChild(transform, "MinimapIcon");
            if (icon_in != null)
            {
                Image icon_comp = icon_in.GetComponent<Image>();
                if (icon_comp != null)
                {
                    icon_comp.sprite = a_headSprite;
                }
            }
            else
            {
                Logger.LogError("MapUI", "Failed to find cathead icon 'MinimapIcon' game object in teleporter animation");
            }
        }

        /// <summary>
        /// Returns the layer-0 animation length so the caller can wait, and schedules the finish
        /// for the same moment.
        /// </summary>
        public float PlayTeleportIn()
        {
            var anim = GetComponent<Animator>();
            anim.Play("In");

            var time = GameObjectTools.GetAnimationTime(anim, 0);

            Invoke("OnFinishedIn", time);

            return time;
        }

        /// <summary>
        /// Clearing the callback before calling it means it fires only once. This holds whichever
        /// comes first of the scheduled finish, a disable or a destroy, including when the Destroy
        /// below leads to OnDisable and OnDestroy.
        /// </summary>
        private void OnFinishedIn()
        {
            if(OnFinishedTeleportIn != null)
            {
                Action callback = OnFinishedTeleportIn;
                OnFinishedTeleportIn = null;
                callback();
            }

            Destroy(gameObject);
        }
    }
}
