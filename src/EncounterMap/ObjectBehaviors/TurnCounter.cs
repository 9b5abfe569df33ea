/*
 * Turns the time passed to Tick into turn callbacks, one per TurnWaitTicks units, with leftover
 * time carried into later ticks.
 */
using System;
using UnityEngine;

namespace EncounterMap.ObjectBehaviors
{
    public class TurnCounter
    {
        public delegate void OnTurnDelegate();

        public TurnCounter(OnTurnDelegate a_OnTurn, GenericSpawnData a_SpawnData = null)
        {
            OnTurn = a_OnTurn;
            if (a_SpawnData != null)
            {
                // Without spawn data TurnWaitTicks stays 0, so the warning below fires and every
                // Tick calls the callback.
                TurnWaitTicks = a_SpawnData.TurnWaitTime;
            }

            if (TurnWaitTicks <= 0)
            {
                Platform.Logging.Logger.LogWarning("MapTimer", "Turn timer is set to <= 0! is this intentional? Object will update/move for every player move");
            }
        }
        public TurnCounter(OnTurnDelegate a_OnTurn, float a_fTurnWaitTicks = 1)
        {
            OnTurn = a_OnTurn;
            TurnWaitTicks = a_fTurnWaitTicks;

            if (TurnWaitTicks <= 0)
            {
                Platform.Logging.Logger.LogWarning("MapTimer", "Turn timer is set to <= 0! is this intentional? Object will update/move for every player move");
            }
        }

        public OnTurnDelegate OnTurn { get; set; }
        public float TurnWaitTicks { get; set; }


        ~TurnCounter()
        {
            OnTurn = null;// probably uneeded but cant hurt would be good to know if otherwise.
        }

        float m_nextTurn = 0;
        public void Tick(float m_deltaSeconds)
        {
            if (TurnWaitTicks > 0)
            {
                m_nextTurn -= m_deltaSeconds;

                // The counter runs negative and fires each time it reaches -TurnWaitTicks. With a
                // wait of 1, two ticks of 0.6 fire once and leave -0.2, and a single tick of 2.5
                // fires twice and leaves -0.5.
                while (m_nextTurn <= -TurnWaitTicks)
                {
                    if (OnTurn != null)
                    {
                        OnTurn();
                    }
                    m_nextTurn += TurnWaitTicks;
                }
            }
            else
            {
                if (OnTurn != null)
                {
                    OnTurn();
                }
            }
        }
    }
}
