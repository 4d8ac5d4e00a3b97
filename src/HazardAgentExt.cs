/*
 * Makes an entity interact with the current room's hazards and turns what it stands on into
 * footstep effects. Each Process asks every hazard whose type overlaps m_type to test the entity's
 * offset point, then derives mSurface from the hazards that report a hit. PostProcess reads
 * mSurface and runs a footstep timer that drains faster at higher speed. When that timer expires
 * it spawns the surface's effect prefab and fires footstep events. Shutdown releases the entity
 * from the same set of hazards, so Process and Shutdown must use the same type mask.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class HazardAgentExt : Extension
    {
        /// <summary>
        /// All bits are set by default, so every hazard type is considered unless the mask is
        /// narrowed in the inspector.
        /// </summary>
        [EnumFlags]
        [SerializeField]
        private HazardExt.HazardType m_type = (HazardExt.HazardType)~0;

        [SerializeField]
        private Vector3 m_offset;

        [SerializeField]
        private float m_defaultInterval = 0.25f;

        [SerializeField]
        private float m_footstepMultiplier = 1.0f;

        /// <summary>
        /// Looked up by surface: the first entry whose type equals mSurface wins. A surface with no
        /// entry spawns nothing but still fires the generic footstep event.
        /// </summary>
        [SerializeField]
        private List<GroundFxData> m_groundFx;

        [EnumFlags]
        [Restorable]
        private GroundType mSurface;

        [Restorable]
        private float mGroundFxTimer;

        [Restorable]
        private GroundFxData mGroundFxData;

        private ColliderExt mColliderExt;

        private MoverExt mMoverExt;

        private ProjectileExt mProjectileExt;

        /// <summary>
        /// Scratch list shared by every instance. It is filled and cleared within a single Process
        /// call, so it never carries hazards between entities or frames.
        /// </summary>
        private static List<HazardExt> sHazards = new List<HazardExt>(6);

        [BehaviorProperty]
        public float DefaultInterval
        {
            get
            {
                return m_defaultInterval;
            }
            set
            {
                m_defaultInterval = value;
            }
        }

        [BehaviorProperty]
        public float FootstepMultiplier
        {
            get
            {
                return m_footstepMultiplier;
            }
            set
            {
                m_footstepMultiplier = value;
            }
        }

        [BehaviorProperty]
        public GroundType Surface
        {
            get
            {
                return mSurface;
            }
        }

        public override void Initialize()
        {
            mColliderExt = Entity.GetExtension<ColliderExt>();
            mMoverExt = Entity.GetExtension<MoverExt>();
            mProjectileExt = Entity.GetExtension<ProjectileExt>();
        }

        public override void Setup()
        {
            mGroundFxTimer = m_defaultInterval;
        }

        public override void Process()
        {
            if (Game.Instance.Simulation.Zone.CurrentRoom != null)
            {
                foreach (HazardExt hazardExt in Game.Instance.Simulation.Zone.CurrentRoom.Hazards)
                {
                    if ((hazardExt.Type & m_type) != 0)
                    {
                        // Without a collider the entity counts as grounded; with one, only the
                        // GroundedGround state does.
                        bool isGrounded = mColliderExt == null || mColliderExt.GroundedState == ColliderExt.GroundedStateType.GroundedGround;

                        // Projectiles ignore the collider state and count as grounded while below
                        // a height of 1.0.
                        if (mProjectileExt != null)
                        {
                            isGrounded = transform.position.y < 1.0f;
                        }

                        // The test point is the position plus m_offset, flattened. Only hazards
                        // that return true affect the surface.
                        if (hazardExt.Trigger(Entity, (transform.position + m_offset).Flatten(), isGrounded))
                        {
                            sHazards.Add(hazardExt);
                        }
                    }
                }
            }

            // Dirt is the fallback when no hazard was hit. Each hit hazard overwrites the result,
            // so the last one in the room's order wins. Within one hazard's flags, Oil beats
            // Water, Water beats Hole and Hole beats Sand, and a hazard with none of these flags
            // keeps the previous value. For example, hits [Water, Oil] give Oil, while [Oil,
            // Water] give Water.
            mSurface = GroundType.Dirt;

            foreach (HazardExt sehazardExtExt in sHazards)
            {
                if ((sehazardExtExt.Type & HazardExt.HazardType.Oil) != 0)
                {
                    mSurface = GroundType.Oil;
                }
                else if ((sehazardExtExt.Type & HazardExt.HazardType.Water) != 0)
                {
                    mSurface = GroundType.Water;
                }
                else if ((sehazardExtExt.Type & HazardExt.HazardType.Hole) != 0)
                {
                    mSurface = GroundType.Hole;
                }
                else if ((sehazardExtExt.Type & HazardExt.HazardType.Sand) != 0)
                {
                    mSurface = GroundType.Sand;
                }
            }

            sHazards.Clear();
        }

        public override void PostProcess()
        {
            // Without a collider this branch runs on every call, regardless of the timer. With a
            // collider it needs ground contact, a speed above 0.2 and an expired timer.
            if (mColliderExt == null || (mColliderExt.GroundedState == ColliderExt.GroundedStateType.GroundedGround && mColliderExt.Velocity.magnitude > 0.2f && mGroundFxTimer <= 0.0f))
            {
                // The default interval holds when no effect entry matches the surface; a matching
                // entry replaces it with its own interval.
                mGroundFxTimer = m_defaultInterval;
                mGroundFxData = m_groundFx.Find((GroundFxData element) =>
                    {
                        return element.type == mSurface;
                    });

                if (mGroundFxData != null)
                {
                    mGroundFxTimer = mGroundFxData.interval;

                    Game.Instance.Simulation.SpawnEntity(mGroundFxData.prefab, Entity.Position.Flatten(), transform.rotation);

                    // Hole, Stone, Poison and Dirt all fall through to the dirt footstep event.
                    switch (mGroundFxData.type)
                    {
                        case GroundType.Water:
                            Entity.FireEvent(new EntityEvent.FootstepWater(Entity.Position));
                            break;
                        case GroundType.Oil:
                            Entity.FireEvent(new EntityEvent.FootstepOil(Entity.Position));
                            break;
                        case GroundType.Sand:
                            Entity.FireEvent(new EntityEvent.FootstepSand(Entity.Position));
                            break;
                        default:
                            Entity.FireEvent(new EntityEvent.FootstepDirt(Entity.Position));
                            break;
                    }
                }

                // The generic footstep fires whenever this branch runs, whether or not a surface
                // effect was found.
                Entity.FireEvent(new EntityEvent.Footstep(Entity.Position));
            }

            float multiplier = m_footstepMultiplier;

            // Example: with multiplier 1, speed 3 and a default maximum of 6, the timer drains at
            // half rate, so a 0.25 interval lasts 0.5 s. Standing still stops the drain entirely,
            // and the zero check avoids dividing by zero.
            if (mColliderExt != null && mMoverExt != null && mMoverExt.DefaultMaximumSpeed > 0.0f)
            {
                multiplier *= (mColliderExt.Velocity.magnitude / mMoverExt.DefaultMaximumSpeed);
            }

            mGroundFxTimer -= Time.deltaTime * multiplier;
        }

        public override void Shutdown()
        {
            if (Game.Instance.Simulation.Zone.CurrentRoom != null)
            {
                foreach (HazardExt hazardExt in Game.Instance.Simulation.Zone.CurrentRoom.Hazards)
                {
                    if ((hazardExt.Type & m_type) != 0)
                    {
                        // Lets each matching hazard drop any state it holds for this entity.
                        hazardExt.Clear(Entity);
                    }
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            // Draws the hazard test point that Process uses.
            Gizmos.DrawWireSphere(transform.position + m_offset, 0.25f);
        }

        [System.Serializable]
        public class GroundFxData
        {
            public GroundType type;
            public float interval;
            public Entity prefab;
        }

        public enum GroundType
        {
            Dirt,
            Stone,
            Poison,
            Water,
            Oil,
            Hole,
            Sand
        }
    }
}
