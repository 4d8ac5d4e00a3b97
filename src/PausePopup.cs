/*
 * Runs the pause menu: opening it pauses both the simulation and audio, and Shutdown resumes both.
 * The current zone's option flags decide which buttons appear, the bug report button shows only
 * when the language is English, and a slider edits the summon_count upgrade. Give up and quit
 * share one confirmation coroutine, which runs its action only when the confirmation returns the
 * confirm hint. Options and bug report open further popups at the main camera's position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Landetor
{
    public class PausePopup : Popup
    {
        [Header("Buttons")]
        [SerializeField]
        private GameObject m_options = null;

        [SerializeField]
        private GameObject m_giveUp = null;

        [SerializeField]
        private GameObject m_quit = null;

        [SerializeField]
        private GameObject m_bugReport = null;

        [SerializeField]
        private CanvasGroup m_summonCountContainer = null;

        [SerializeField]
        private LocalizedText m_summonCountText = null;

        [SerializeField]
        private UISlider m_summonCountSlider = null;

        [SerializeField]
        private LocID m_giveUpConfirmationLocID;

        [SerializeField]
        private LocID m_quitConfirmationLocID;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            Game.Instance.Simulation.Pause();
            Game.Instance.AudioManager.Pause();

            ZoneData.OptionFlagsType optionFlags = Game.Instance.Simulation.Zone.Data.OptionFlags;
            m_options.SetActive((optionFlags & ZoneData.OptionFlagsType.Options) != 0);
            m_giveUp.SetActive((optionFlags & ZoneData.OptionFlagsType.GiveUp) != 0);
            m_quit.SetActive((optionFlags & ZoneData.OptionFlagsType.Quit) != 0);
            m_bugReport.SetActive(Localizer.instance.Language == Localizer.LanguageType.English);

            int maxSummonCount = GameData.Instance.GetUpgradeValue(Upgrade.max_summon_count);
            int summonCount = GameData.Instance.GetUpgradeValue(Upgrade.summon_count);
            // The summon slider is shown only in story mode with a maximum summon count above
            // zero, and can be moved only when the zone's SummonCount flag is set.
            m_summonCountContainer.gameObject.SetActive(maxSummonCount > 0 && Game.Instance.Mode == Game.GameMode.Story);
            m_summonCountContainer.interactable = ((optionFlags & ZoneData.OptionFlagsType.SummonCount) != 0);
            m_summonCountSlider.onValueChanged.AddListener(OnSummonCountChanged);
            // maxValue is set before value, so the stored count lies inside the slider's range
            // when it is assigned.
            m_summonCountSlider.maxValue = maxSummonCount;
            m_summonCountSlider.value = summonCount;
        }

        public override void Shutdown()
        {
            base.Shutdown();
            Game.Instance.Simulation.Unpause();
            Game.Instance.AudioManager.Unpause();
        }

        public void OnOptions(BaseEventData data)
        {
            Popup pref = Resources.Load<Popup>("UI/Popups/Options/OptionsPopup");
            Game.Instance.PopupManager.CreatePopup(pref, null, mOwner, Camera.main.transform.position);
        }

        public void OnGiveUp(BaseEventData data)
        {
            StartCoroutine(QuitCoroutine(m_giveUpConfirmationLocID, () =>
            {
                // Giving up marks the owner entity dead before GameOver(false) ends the game.
                mOwner.Alive = false;
                Game.Instance.GameOver(false);
            }));
        }

        public void OnQuit(BaseEventData data)
        {
            StartCoroutine(QuitCoroutine(m_quitConfirmationLocID, () =>
            {
                Game.Instance.QuitToTitle();
            }));
        }

        public void OnReportBug(BaseEventData data)
        {
            Popup pref = Resources.Load<Popup>("UI/Popups/BugReport/BugReportPopup");
            Game.Instance.PopupManager.CreatePopup(pref, null, mOwner, Camera.main.transform.position);
        }

        private IEnumerator QuitCoroutine(LocID locID, System.Action callback)
        {
            Popup confirmationPrefab = Resources.Load<Popup>("UI/Popups/Confirmation/ConfirmationPopup");
            Popup popup = Game.Instance.PopupManager.CreatePopup(confirmationPrefab, locID, mOwner, Camera.main.transform.position);

            // Waits a frame at a time until the confirmation has a hint; any answer ends the wait,
            // the callback runs only for ConfirmHint, and the confirmation is always closed
            // afterward.
            while (string.IsNullOrEmpty(popup.Hint))
            {
                yield return null;
            }

            string hint = popup.Hint;
            if (hint == Popup.ConfirmHint)
            {
                callback();
            }

            popup.Close(string.Empty);
        }

        public void OnSummonCountChanged(float value)
        {
            // Slider values are rounded to whole counts, so 2.6 becomes 3, then stored as the
            // summon_count upgrade and shown as text.
            int intValue = Mathf.RoundToInt(value);
            GameData.Instance.SetUpgradeValue(Upgrade.summon_count, intValue);
            m_summonCountText.Text = string.Format("{0}", intValue);
        }
    }
}
