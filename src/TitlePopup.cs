/*
 * Title menu whose buttons forward to the TitleEncounter passed in as data, except Credits, which
 * loads the credits zone directly. It shows the application version, makes hovering over a button
 * select it through the EventSystem, and clears the selection each time the popup is activated.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Landetor
{
    public class TitlePopup : Popup
    {
        [SerializeField]
        private UIButtonGroup m_buttonGroup;

        [SerializeField]
        private LocalizedText m_versionText;

        [SerializeField]
        private ZoneData m_creditsZone;

        private TitleEncounter mTitleEncounter;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            // Play, Options and Quit call through this reference, so the data must be a
            // TitleEncounter.
            mTitleEncounter = Data as TitleEncounter;

            m_versionText.Text = Application.version;

            foreach (UIButton button in m_buttonGroup.Buttons)
            {
                button.OnMouseOver.AddListener(OnMouseOver);
            }
        }

        private void OnMouseOver(UIButton button)
        {
            // Hovering moves the EventSystem selection, so pointer and navigation share one
            // selected button.
            EventSystem.current.SetSelectedGameObject(button.gameObject);
        }

        public override void Activate()
        {
            base.Activate();
            m_buttonGroup.DeselectAll();
        }

        public void Play()
        {
            mTitleEncounter.Play();
        }

        public void Options()
        {
            mTitleEncounter.Options();
        }

        public void Credits()
        {
            Game.Instance.Simulation.LoadZone(m_creditsZone, Direction.Up);
        }

        public void Quit()
        {
            mTitleEncounter.Quit();
        }
    }
}
