/*
 * Extends a behavior tree so it mirrors an Entity into its shared variables "Self", "Owner",
 * "Root" and "Link". Initialize looks those variables up and must run before Setup, which reads
 * them. Setup swaps the entity's OwnerChange and Linked event handlers over to the new entity,
 * then writes the current values. After that, the handlers keep Owner, Root and Link in step with
 * the entity until the tree is destroyed.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    public class ExtendedBehaviorTree : BehaviorTree
    {
        public bool PreProcess
        {
            get => m_preProcess;
            set => m_preProcess = value;
        }

        public bool Interruptable
        {
            get => m_interruptable;
            set => m_interruptable = value;
        }

        [SerializeField]
        private bool m_preProcess;

        [SerializeField]
        private bool m_interruptable;

        private Entity mEntity;
        private SharedVariable mSelf;
        private SharedVariable mOwner;
        private SharedVariable mRoot;
        private SharedVariable mLink;

        /// <summary>
        /// GetVariable looks each variable up once. Setup dereferences Self, Owner and Root without
        /// null checks. Link is the only one allowed to be missing.
        /// </summary>
        public void Initialize()
        {
            mSelf  = GetVariable("Self");
            mOwner = GetVariable("Owner");
            mRoot  = GetVariable("Root");
            mLink  = GetVariable("Link");
        }

        /// <summary>
        /// entity must not be null, because its members are read right after registration.
        /// </summary>
        public void Setup(Entity entity)
        {
            // Events are registered only when the entity changes, so calling Setup again with the
            // same entity adds no duplicate handlers; the previous entity's handlers are removed.
            if (mEntity != entity)
            {
                UnregisterEvents();
                mEntity = entity;

                mEntity.RegisterEvent(EntityEvent.EventType.OwnerChange, OnOwnerChange);
                mEntity.RegisterEvent(EntityEvent.EventType.Linked, OnLinked);
            }

            // Each variable is written only when its current value differs from the entity's.
            if (mSelf.GetValue() != mEntity)
                mSelf.SetValue(mEntity);

            if (mOwner.GetValue() != mEntity.Owner)
                mOwner.SetValue(mEntity.Owner);

            if (mRoot.GetValue() != mEntity.Root)
                mRoot.SetValue(mEntity.Root);

            Link();
        }

        /// <summary>
        /// Refreshes both Owner and Root from the entity whenever its owner changes.
        /// </summary>
        private void OnOwnerChange(Entity target, EntityEvent entityEvent)
        {
            mOwner.SetValue(mEntity.Owner);
            mRoot.SetValue(mEntity.Root);
        }

        /// <summary>
        /// Handlers left on the entity would keep calling into this tree after it is destroyed.
        /// </summary>
        private new void OnDestroy()
        {
            UnregisterEvents();
            base.OnDestroy();
        }

        private void UnregisterEvents()
        {
            if (mEntity != null)
            {
                mEntity.UnregisterEvent(EntityEvent.EventType.OwnerChange, OnOwnerChange);
                mEntity.UnregisterEvent(EntityEvent.EventType.Linked, OnLinked);
            }
        }

        private void OnLinked(Entity target, EntityEvent entityEvent)
        {
            Link();
        }

        private void Link()
        {
            // A tree with no "Link" variable skips this step instead of throwing.
            if (mLink != null && mLink.GetValue() != mEntity.Link)
                mLink.SetValue(mEntity.Link);
        }
    }
}
