/*
 * Shows an entity's padding from its HealthExt as a row of PaddingPip children. Awake collects the
 * pips, inactive ones included. Initialize binds an entity and listens for its despawn, which
 * calls Shutdown to unbind it. Update compares the cached max and current padding with the
 * extension and redraws only what changed: one visible pip per point of max padding, one filled
 * pip per point of padding, and a loss effect when padding drops.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetor
{
    public class PaddingBar : MonoBehaviour
    {
        private Entity mEntity;
        /// <summary>
        /// -1 never equals a real padding value, so the next Update redraws everything.
        /// </summary>
        private int mCurrentPadding = -1;
        private int mCurrentMaxPadding = -1;
        private HealthExt mHealthExt;

        private List<PaddingPip> mPips;

        void Awake()
        {
            mPips = GetComponentsInChildren<PaddingPip>(true).ToList();
        }

        void Update()
        {
            if (mHealthExt != null)
            {
                if (mCurrentMaxPadding != mHealthExt.MaxPadding)
                {
                    for (int i = 0; i < mPips.Count; i++)
                    {
                        // Max padding above mPips.Count shows only as many pips as there are
                        // children.
                        mPips[i].gameObject.SetActive(i < mHealthExt.MaxPadding);
                    }

                    mCurrentMaxPadding = mHealthExt.MaxPadding;
                }

                if (mCurrentPadding != mHealthExt.Padding)
                {
                    for (int i = 0; i < mPips.Count; i++)
                    {
                        if (i < mHealthExt.Padding)
                        {
                            mPips[i].Fill();
                        }
                        else
                        {
                            mPips[i].Empty();
                        }
                    }

                    // On a drop, the pip at the old top plays its loss effect; going from 3 to 1
                    // with 5 pips plays it on index 2. The old value is clamped to the pip count.
                    // Nothing plays on the first check after a reset, when the cached value is -1,
                    // or when padding still fills every pip.
                    if (mCurrentPadding > mHealthExt.Padding && mHealthExt.Padding < mPips.Count)
                    {
                        mPips[Mathf.Min(mCurrentPadding, mPips.Count) - 1].Lose();
                    }

                    mCurrentPadding = mHealthExt.Padding;
                }
            }
        }

        public bool Initialize(Entity entity)
        {
            // Binding a different entity unbinds the old one first. Calling again with the same
            // entity returns false and keeps the binding.
            if (mEntity != null && mEntity != entity)
            {
                Shutdown();
            }

            if (mEntity == null)
            {
                mEntity = entity;
                mEntity.RegisterEvent(EntityEvent.EventType.Despawns, OnDespawns);

                mHealthExt = mEntity.GetExtension<HealthExt>();
                // Without a HealthExt the entity is still bound, but Update does nothing.
                if (mHealthExt != null)
                {
                    mCurrentPadding = -1;
                    mCurrentMaxPadding = -1;
                    Update();
                }

                return true;
            }

            return false;
        }

        public void Shutdown()
        {
            if (mEntity != null)
            {
                mEntity.UnregisterEvent(EntityEvent.EventType.Despawns, OnDespawns);

                mHealthExt = null;
                mEntity = null;
            }

            // Reset even when nothing was bound, so a later Initialize redraws from scratch.
            mCurrentPadding = -1;
            mCurrentMaxPadding = -1;
        }

        void OnDespawns(Entity target, EntityEvent entityEvent)
        {
            Shutdown();
        }
    }
}
