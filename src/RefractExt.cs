/*
 * Marks an entity as refracting for one second after any request and mirrors that to the
 * animator's state value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class RefractExt : Extension
    {
        [SerializeField]
        private float m_distance = 50.0f;

        [SerializeField]
        private List<Vector3> m_directions;

        private float mRefractingTimer;

        public float Distance
        {
            get
            {
                return m_distance;
            }
        }

        public List<Vector3> Directions
        {
            get
            {
                return m_directions;
            }
        }

        [BehaviorProperty]
        public bool Refracting
        {
            get
            {
                return mRefractingTimer > 0.0f;
            }
            // The assigned value is not read; any assignment restarts the one-second window.
            set
            {
                mRefractingTimer = 1.0f;
            }
        }

        public override void Process()
        {
            mRefractingTimer -= Time.deltaTime;

            // Sets state to 1 while the timer is positive, else 0.
            Entity.SetAnimationValue("state", Refracting ? 1 : 0);
        }
    }
}
