/*
 * Familiar variant of the item info panel. The base fills the shared fields; this class then shows
 * the extra content only for discovered entries, replaces the icon with a looping animation or the
 * portrait, and rebuilds the ability list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class FamiliarInfoPanel : ItemInfoPanel
    {
        [SerializeField]
        private GameObject m_content;
        [SerializeField]
        private RectTransform m_abilityContainer;
        [SerializeField]
        private AbilityListItem m_abilityTemplate;

        private Coroutine mIdleCoroutine;

        public override void Initialize(EntityData data, DataObjectCollection source)
        {
            base.Initialize(data, source);
            m_content.SetActive(data.IsDiscovered);
            FamiliarData familiarData = data as FamiliarData;
            if (familiarData != null)
            {
                // Stops the previous familiar's animation so only one loop drives the icon.
                if (mIdleCoroutine != null)
                {
                    StopCoroutine(mIdleCoroutine);
                }
                if (familiarData.IsDiscovered && familiarData.Animation.Count > 0)
                {
                    mIdleCoroutine = StartCoroutine(IdleAnimation(familiarData));
                }
                else
                {
                    // Replaces the item icon set by the base with the static portrait.
                    m_icon.sprite = familiarData.Portrait;
                }
                // Rows are rebuilt from the template on every call, and all are shown unlocked.
                m_abilityContainer.ClearChildren();
                for(int i = 0; i < familiarData.Abilities.Count; ++i)
                {
                    AbilityListItem item = Instantiate(m_abilityTemplate, m_abilityContainer);
                    item.Initialize(familiarData.Abilities[i], false);
                }
                // The immediate rebuild sizes the new rows in this frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_abilityContainer);
            }
        }

        /// <summary>
        /// Cycles the frames forever at FPS frames per second in real time, each at its native
        /// size.
        /// </summary>
        private System.Collections.IEnumerator IdleAnimation(FamiliarData familiarData)
        {
            while (true)
            {
                foreach (var sprite in familiarData.Animation)
                {
                    m_icon.sprite = sprite;
                    m_icon.SetNativeSize();
                    yield return new WaitForSecondsRealtime(1.0f / familiarData.FPS);
                }
            }
        }
    }
}
