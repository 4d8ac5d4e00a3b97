/*
 * Steers a physics-driven homing missile toward TargetPosition. Start throws it off with a random
 * impulse, and FixedProcess then turns it toward the target by a capped angle and thrusts forward
 * on each physics step. Within the kill distance it freezes its body and asks the simulation to
 * destroy its entity. PostProcess shifts its renderers in depth by height and draws them just
 * above VisualTarget.
 */
using UnityEngine;

namespace Landetor
{
    [RequireComponent(typeof(Rigidbody))]
	public class MissileExt : Extension
	{
        [Restorable]
        [SerializeField]
        private float m_speed = 20f;

        [Restorable]
        [SerializeField]
        private float m_trackingSpeed = 10f;

        [Restorable]
        [SerializeField]
        private float m_minExplosion = 10f;

        [Restorable]
        [SerializeField]
        private float m_maxExplosion = 10f;

        [Restorable]
        [SerializeField]
        private float m_killDistance = 0.5f;

        [Restorable]
        private Vector3 mTargetPosition;
        public Vector3 TargetPosition
        {
            get
            {
                return mTargetPosition;
            }
            set
            {
                mTargetPosition = value;
            }
        }

        [Restorable]
        private SpriteRenderer mVisualTarget;
        public SpriteRenderer VisualTarget
        {
            get
            {
                return mVisualTarget;
            }
            set
            {
                mVisualTarget = value;
            }
        }

        private Rigidbody mRigidBody;
        private Rigidbody RigidBody
        {
            get
            {
                return mRigidBody ?? (mRigidBody = GetComponent<Rigidbody>());
            }
        }

        private Renderer[] mRenderers;
        private Renderer[] Renderers
        {
            get
            {
                return mRenderers ?? (mRenderers = GetComponentsInChildren<Renderer>());
            }
        }

		void Start()
		{
            // The offset points from the target to the missile, turned by a random yaw from
            // Rand.Range(-90, 90).
            var tempTargetPos = Quaternion.Euler(0f, Rand.Range(-90, 90), 0f) * (transform.position - mTargetPosition);

            // A relative force, so the direction is taken in the missile's local frame; with the
            // default bounds of 10 and 10 the strength is always 10.
            RigidBody.AddRelativeForce(tempTargetPos.normalized * Rand.Range(m_minExplosion, m_maxExplosion), ForceMode.Impulse);
		}

        public override void PostProcess()
        {
            foreach(var renderer in Renderers)
            {
                if(renderer != null)
                {
                    renderer.transform.position = new Vector3(
                        transform.position.x,
                        transform.position.y,
                        transform.position.z + Mathf.Max(-0.25f, transform.position.y / 2f));
                    if(mVisualTarget != null)
                    {
                        // Draws one step above the target sprite.
                        renderer.sortingOrder = mVisualTarget.sortingOrder + 1;
                    }
                }
            }
        }

		public override void FixedProcess()
		{
            // A sleeping body is skipped; after the kill below, the body is asleep and kinematic,
            // so later steps do nothing.
            if(!RigidBody.IsSleeping())
            {
                var tempTargetPos = (mTargetPosition - transform.position).normalized;
                var desiredRotation = Quaternion.LookRotation(tempTargetPos);
                // Turns at most m_trackingSpeed degrees per physics step toward the target.
                RigidBody.MoveRotation(Quaternion.RotateTowards(RigidBody.rotation, desiredRotation, m_trackingSpeed));
                RigidBody.AddRelativeForce(Vector3.forward * m_speed, ForceMode.Force);

                // tempTargetPos is normalized, so the distance is measured on the raw offset
                // to the target instead.
                if((mTargetPosition - transform.position).sqrMagnitude < m_killDistance * m_killDistance)
                {
                    // With the default 0.5 kill distance, the kill happens once the squared offset
                    // drops below 0.25.
                    RigidBody.Sleep();
                    RigidBody.isKinematic = true;    //Stops weird bouncy behavior
                    Game.Instance.Simulation.DestroyEntity(Entity);
                }
            }
		}
	}
}
