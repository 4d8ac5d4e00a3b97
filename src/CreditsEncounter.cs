/*
 * Runs the credits sequence. Activation pushes this object's InputContext for player 0 and starts
 * the debris timer. Each frame, while the fall is on, the peon drifts toward negative z until it
 * passes -10, and then the next zone loads downward. Skip can trigger that load early. Separately,
 * debris spawns every 1 to 5 seconds at a random marker, flies toward positive z, and is destroyed
 * once it passes 10.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landetor
{
    public class CreditsEncounter : Encounter
    {
        [SerializeField]
        Entity m_peon;

        [SerializeField]
        Entity m_debrisPrefab;

        [SerializeField]
        List<Transform> m_markers;

        float mDebrisTimer;

        List<Entity> mDebris;

        public override void Activate(Room room)
        {
            base.Activate(room);

            Game.Instance.InputSystem.AddContext(0, GetComponent<InputContext>());

            // The first debris appears after a random delay, because the countdown is seeded here
            // rather than at zero.
            mDebrisTimer = Rand.Range(1f, 5f);

            mDebris = new List<Entity>();
        }

        public void Skip()
        {
            // The mFalling guard ensures the zone loads only once, whether Skip is called directly
            // or the fall reaches its end.
            if(mFalling)
            {
                Game.Instance.Simulation.LoadZone(Game.Instance.Simulation.Zone.Data.NextZone, Direction.Down, "");
                mFalling = false;
            }
        }

        /// <summary>
        /// Falling starts as true, so the descent begins as soon as the component updates.
        /// </summary>
        bool mFalling = true;

        void LateUpdate()
        {
            if (!Application.isPlaying)
                return;

            if (mFalling)
            {
                // The peon moves at 0.5 units per second, so starting from z 0 it crosses -10
                // after about 20 seconds.
                m_peon.transform.position += Vector3.back * Time.deltaTime / 2.0f;

                // Go to the next zone
                if (m_peon.transform.transform.position.z < -10.0f)
                {
                    Skip();
                }
            }

            mDebrisTimer -= Time.deltaTime;
            if (mDebrisTimer < 0.0f)
            {
                mDebrisTimer = Rand.Range(1f, 5f);

                SpawnDebris();
            }

            foreach (Entity debris in mDebris)
            {
                debris.transform.position += Vector3.forward * Time.deltaTime * 8.0f;

                if (debris.transform.position.z > 10.0f)
                {
                    // Dead debris is only flagged and destroyed inside the loop. It is removed
                    // from the list afterward, because a List cannot be changed during its own
                    // foreach.
                    debris.Alive = false;
                    Game.Instance.Simulation.DestroyEntity(debris);
                }
            }

            mDebris.RemoveAll(element => { return !element.Alive; });
        }

        void SpawnDebris()
        {
            mDebris.Add(Game.Instance.Simulation.QuickSpawn(m_debrisPrefab, m_markers[Rand.Range(0, m_markers.Count)]));
        }
    }
}
