/*
 * Drives a tabbed book popup with player, bestiary, item and familiar chapters. Initialize pauses
 * the simulation and audio, fades out the HUD and hands the owner entity to each chapter, and
 * Shutdown reverses all three. Tab buttons report through TabSelected, which turns on the chapter
 * whose key matches the button's UserData. CycleTabs steps through the outer tabs, and
 * CycleSubTabs steps through the inner tabs of the item and familiar chapters only.
 */
using UnityEngine;

namespace Landetor
{
    public class BookPopup : Popup
    {
        [SerializeField]
        private UIButtonGroup m_tabGroup;

        [SerializeField]
        private Chapter m_playerChapter;

        [SerializeField]
        private Chapter m_bestiaryChapter;

        [SerializeField]
        private ItemChapter m_itemChapter;

        [SerializeField]
        private FamiliarChapter m_familiarChapter;

        [FMODUnity.EventRef, SerializeField]
        private string m_navigateAudio;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            Game.Instance.Simulation.Pause();

            Game.Instance.AudioManager.Pause();
            Game.Instance.Hud.FadeOut();

            m_playerChapter.Initialize(mOwner);
            m_bestiaryChapter.Initialize(mOwner);
            m_itemChapter.Initialize(mOwner);
            m_familiarChapter.Initialize(mOwner);
        }

        public override void Shutdown()
        {
            base.Shutdown();

            Game.Instance.Simulation.Unpause();

            Game.Instance.AudioManager.Unpause();
            Game.Instance.Hud.FadeIn();
        }

        public void CycleTabs(int direction)
        {
            m_tabGroup.Cycle(direction);
        }

        public void CycleSubTabs(int direction)
        {
            // Only the item and familiar chapters have sub-tabs, so the call does nothing while
            // the player or bestiary chapter is active.
            if (m_itemChapter.Active)
            {
                m_itemChapter.CycleTabs(direction);
            }
            else if (m_familiarChapter.Active)
            {
                m_familiarChapter.CycleTabs(direction);
            }
        }

        public void TabSelected(UIButton button)
        {
            // Each chapter is compared against its own key, so an unknown UserData leaves every
            // chapter inactive. The navigate sound plays in either case.
            m_playerChapter.Active = (button.UserData == "player");
            m_bestiaryChapter.Active = (button.UserData == "bestiary");
            m_itemChapter.Active = (button.UserData == "item");
            m_familiarChapter.Active = (button.UserData == "familiar");

            FMODUnity.RuntimeManager.PlayOneShot(m_navigateAudio);
        }
    }
}
