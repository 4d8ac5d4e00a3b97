namespace Landetor
{
    using System;
    using UnityEngine;
    using UnityEngine.AI;

    /// <summary>
    ///     Carry Capability Extension.
    /// </summary>
    public class CarryExt : Extension
    {
        #region Serialized Fields

        [Restorable]
        [SerializeField]
        private Vector3 m_offset = Vector3.up;
        [Restorable]
        [SerializeField]
        private Space m_offsetSpace;
        [Restorable]
        [SerializeField]
        private bool m_hidePayloadShadow = true;
        [Restorable]
        [SerializeField]
        private Entity m_payload = null;
        [Restorable]
        [SerializeField]
        private int m_sortOrderFudge = 1;

        #endregion

        #region Properties and Events
        // Properties
        /// <summary>
        ///     Gets the offset.
        /// </summary>
        /// <value>The offset.</value>
        [BehaviorProperty]
        public Vector3 Offset
        {
            get { return m_offset; }
        }

        /// <summary>
        ///     Gets the Entity being carried.
        /// </summary>
        /// <value>The Entity being carried.</value>
        [BehaviorProperty]
        public Entity Payload
        {
            get { return m_payload; }
        }

        /// <summary>
        ///     Gets whether the Entity is carrying something.
        /// </summary>
        /// <value>true if carrying; otherwise, false.</value>
        [BehaviorProperty]
        public bool IsCarrying
        {
            get { return mIsCarrying; }
        }

        private bool mIsCarrying;
        private bool mPayloadKinematic;
        private bool mPayloadAutoAjust;
        #endregion

        #region Methods

        public override void Process()
        {
            // Update payload position
            if (m_payload != null)
            {
                // Update payload position
                m_payload.transform.position = (m_offsetSpace == Space.World) ?
                    transform.position + m_offset : transform.TransformPoint(m_offset);

                // Check if we need to carry it
                if (!IsCarrying)
                    Carry(m_payload);

                // Update payload sort order
                VisualExt sourceVisualExt = Entity.GetExtension<VisualExt>();
                VisualExt payloadVisualExt = m_payload.GetExtension<VisualExt>();
                if (sourceVisualExt != null && payloadVisualExt != null)
                {
                    // The payload is drawn m_sortOrderFudge steps above the carrier, so it stays
                    // in front even when the carrier's own order changes every frame.
                    payloadVisualExt.Visual.sortingOrder = sourceVisualExt.Visual.sortingOrder + m_sortOrderFudge;
                }
            }
        }
        public override void Shutdown()
        {
            // Passing true tosses any held payload onto nearby ground instead of leaving it at the
            // carry offset.
            Drop(true);
        }
        /// <summary>
        ///     Try to carry an payload.
        /// </summary>
        /// <param name="payload">Entity to carry.</param>
        public bool Carry(Entity payload)
        {
            if (!IsCarrying && payload != null)
            {
                // Update ourselves
                mIsCarrying = true;
                // Linking the payload to the carrier comes first, so the payload is already marked
                // as held before its collider and visuals change.
                payload.Link = Entity;

                // Save and Disable Collider
                ColliderExt colliderExt = payload.GetExtension<ColliderExt>();
                // The collider's prior Kinematic state is kept here and restored in Drop. This
                // assumes the payload always has a ColliderExt, because there is no null check.
                mPayloadKinematic = colliderExt.Kinematic;
                colliderExt.Kinematic = true;

                // Save and adjust sort order
                VisualExt visualExt = payload.GetExtension<VisualExt>();
                if (visualExt != null)
                {
                    // Auto-adjust is turned off so the payload's sort order can be set each frame
                    // in Process without being overwritten. The old value is restored on drop.
                    mPayloadAutoAjust = visualExt.AutoAdjustSortingOrder;
                    visualExt.AutoAdjustSortingOrder = false;
                    if (m_hidePayloadShadow)
                    {
                        visualExt.ShadowHidden = true;
                    }
                }

                // Disable Obstacle
                var obstacles = payload.gameObject.GetComponentsInChildren<NavMeshObstacle>();
                foreach (var o in obstacles)
                {
                    o.enabled = false;
                }

                // Open ourselves to event
                m_payload = payload;
                // If the payload despawns while held, this handler clears the carry state so
                // m_payload does not keep pointing at a removed entity.
                m_payload.RegisterEvent(EntityEvent.EventType.Despawns, OnPayloadDespawns);

                // Fire a Carry event
                Entity.FireEvent(new EntityEvent.CarryPayload(Entity.Position, m_payload));
                return true;
            }

            // This returns false when nothing was picked up, for example when already carrying
            // or when the payload is null.
            return false;
        }

        /// <summary>
        ///     Drop any payload.
        /// </summary>
        public bool Drop(bool launch)
        {
            if (IsCarrying && m_payload != null)
            {
                // Update ourselves
                mIsCarrying = false;
                m_payload.Link = null;

                // Restore payload collider state
                ColliderExt colliderExt = m_payload.GetExtension<ColliderExt>();
                colliderExt.Kinematic = mPayloadKinematic;

                // Restore payload sort order
                VisualExt visualExt = Payload.GetExtension<VisualExt>();
                if (visualExt != null)
                {
                    visualExt.AutoAdjustSortingOrder = mPayloadAutoAjust;
                    if (m_hidePayloadShadow)
                    {
                        visualExt.ShadowHidden = false;
                    }
                }

                // Reactivate Obstacle
                var obstacles = m_payload.gameObject.GetComponentsInChildren<NavMeshObstacle>();
                foreach (var o in obstacles)
                {
                    o.enabled = true;
                }

                // Drop or launch to the ground
                var moverExt = m_payload.GetExtension<MoverExt>();
                if (moverExt != null)
                {
                    if (launch)
                    {
                        // A random horizontal direction is scaled by 0.5 to 1 on each axis, so the
                        // toss lands between half a unit and one unit out in local space.
                        var rOffset2 = Rand.InsideUnitCircle.normalized;
                        var rOffset3 = new Vector3(rOffset2.x * Rand.Range(0.5f, 1f), 0f, rOffset2.y * Rand.Range(0.5f, 1f));
                        var goal = moverExt.Entity.transform.LocalToWorldPoint(rOffset3);
                        if (Game.Instance.Simulation.Zone.CurrentRoom != null)
                        {
                            // The goal is snapped to walkable ground only when a room is loaded.
                            goal = Simulation.GetNearestWalkablePosition(goal, m_payload.AgentTypeID);
                        }
                        moverExt.Launch(goal, 5f, 75f, false);
                    }
                    else
                    {
                        // Without launch, the payload is given an upward jump of 20 units and
                        // falls back from where it was held.
                        moverExt.Jump(Vector3.up * 20f, false);
                    }
                }

                // Close or carry event
                Entity.FireEvent(new EntityEvent.DropPayload(Entity.Position, m_payload));
                // The despawn handler is unregistered before m_payload is cleared, because the
                // reference is still needed for the call.
                m_payload.UnregisterEvent(EntityEvent.EventType.Despawns, OnPayloadDespawns);
                m_payload = null;
                return true;
            }
            return false;
        }
        private void OnPayloadDespawns(Entity target, EntityEvent entityEvent)
        {
            // Unlike Drop, this path does not restore the collider, visuals or obstacles, because
            // the payload is going away.
            if (IsCarrying)
            {
                // Update ourselves
                mIsCarrying = false;

                // Close or carry event
                Entity.FireEvent(new EntityEvent.DropPayload(Entity.Position, m_payload));
                m_payload.UnregisterEvent(EntityEvent.EventType.Despawns, OnPayloadDespawns);
                m_payload = null;
            }
        }
        #endregion
    }
}
