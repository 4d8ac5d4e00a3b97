/*
 * A HUD panel that shows elapsed run time from an entity's StatsExt timer and, after
 * StartBossTimer, the time since a boss fight began. Initialize must supply the entity before
 * StartBossTimer, which reads that entity's timer. When the boss despawns, the boss start is set
 * to -1, which freezes the boss text. The boss timer is hidden on the next room change. Each frame
 * the panel's CanvasGroup alpha follows the global timer setting and the zone's HUD flags.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class TimerPanel : MonoBehaviour
    {
        [SerializeField]
        private LocalizedText m_runTimerText = null;
        [SerializeField]
        private RectTransform m_bossTimer = null;
        [SerializeField]
        private LocalizedText m_bossTimerText = null;

        private CanvasGroup mCanvasGroup = null;
        /// <summary>
        /// Run-timer value in seconds when the current boss fight started. The value -1 marks a
        /// finished fight whose text stays as last drawn.
        /// </summary>
        private float mBossStart = 0f;
        
        private Entity mEntity = null;

        /// <summary>
        /// Looked up on first use and cached afterwards.
        /// </summary>
        private CanvasGroup CanvasGroup { get { return mCanvasGroup ?? (mCanvasGroup = GetComponent<CanvasGroup>()); } }
        
        public void Initialize(Entity entity)
        {
            mEntity = entity;
        }

        public void Shutdown()
        {
            mEntity = null;
        }

        public void StartBossTimer(Entity boss)
        {
            StatsExt stats = mEntity.GetExtension<StatsExt>();
            if (stats != null)
            {
                // Without a StatsExt the previous start value is kept.
                mBossStart = stats.Timer;
            }

            m_bossTimer.gameObject.SetActive(true);
            boss.RegisterEvent(EntityEvent.EventType.Despawns, OnDespawns);
            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.RoomChanged, OnRoomChanged);
        }

        private void OnDespawns(Entity target, EntityEvent entityEvent)
        {
            mBossStart = -1f;
        }

        private void OnRoomChanged(SimulationEvent simEvent)
        {
            // Unsubscribes itself, so the boss timer is hidden only on the first room change after
            // each StartBossTimer.
            Game.Instance.Simulation.UnregisterEvent(SimulationEvent.EventType.RoomChanged, OnRoomChanged);
            m_bossTimer.gameObject.SetActive(false);
        }

        private void Update()
        {
            // Fully visible only when the timer option is on and the zone's HUD flags include
            // Timer; otherwise alpha is 0, though the text still updates.
            CanvasGroup.alpha = (GameData.Instance.Timer && (Game.Instance.Simulation.Zone.Data.HudFlags & ZoneData.HUDFlags.Timer) != 0) ? 1f : 0f;

            if (mEntity != null)
            {
                StatsExt stats = mEntity.GetExtension<StatsExt>();
                if (stats != null)
                {
                    TimeSpan timeSpan = TimeSpan.FromSeconds(stats.Timer);
                    string formatString = Util.GetTimeFormatString(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                    // Hours are passed only when nonzero: 3725 s is 1 h 2 m 5 s and formats with
                    // three arguments, while 125 s passes only 2 and 5. Hours is the hours
                    // component of the TimeSpan, so days are dropped past 24 hours.
                    if (timeSpan.Hours > 0)
                    {
                        m_runTimerText.FormatText(formatString, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                    }
                    else
                    {
                        m_runTimerText.FormatText(formatString, timeSpan.Minutes, timeSpan.Seconds);
                    }

                    if (mBossStart != -1f)
                    {
                        // Elapsed time since the boss fight started, formatted the same way as the
                        // run time.
                        timeSpan = TimeSpan.FromSeconds(stats.Timer - mBossStart);
                        formatString = Util.GetTimeFormatString(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                        if (timeSpan.Hours > 0)
                        {
                            m_bossTimerText.FormatText(formatString, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                        }
                        else
                        {
                            m_bossTimerText.FormatText(formatString, timeSpan.Minutes, timeSpan.Seconds);
                        }
                    }
                }
            }
        }
    }
}
