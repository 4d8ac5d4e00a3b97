/*
 * Builds the options screen from the current settings and writes each change straight back to
 * where it lives: GameData for the toggles, opacity, quality and language, the camera controller
 * for brightness, contrast and gamma, the audio manager for the volumes, and Screen for resolution
 * and fullscreen. Initialize fills every control from its setting first and only then attaches its
 * handler. Pages pair one toggle with one panel by list index. Reset asks for confirmation in a
 * coroutine and then pushes default values into the controls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Landetor
{
    public class OptionsPopup : Popup
    {
        [Header("Video")]
        [SerializeField]
        private UIDropdown m_resolutionDropdown = null;

        [SerializeField]
        private UIDropdown m_qualityDropdown = null;

        [SerializeField]
        private UIButton m_fullscreenToggle = null;

        [SerializeField]
        private UIButton m_confineCursorToggle = null;

        [SerializeField]
        private UISlider m_brightnessSlider = null;

        [SerializeField]
        private UISlider m_contrastSlider = null;

        [SerializeField]
        private UISlider m_gammaSlider = null;

        [Header("Audio")]
        [SerializeField]
        private UISlider m_volumeSlider = null;

        [SerializeField]
        private UISlider m_musicVolumeSlider = null;

        [SerializeField]
        private UISlider m_sfxVolumeSlider = null;

        [Header("Gameplay")]
        [SerializeField]
        private UIButton m_screenShakeToggle = null;

        [SerializeField]
        private UIButton m_controllerRumbleToggle = null;

        [SerializeField]
        private UIButton m_fullHealthPickupToggle = null;

        [SerializeField]
        private UIButton m_mouseAimToggle = null;

        [SerializeField]
        private UIButton m_autohideMinimapToggle = null;

        [SerializeField]
        private UIButton m_timerToggle = null;

        [SerializeField]
        private UIButton m_autoswapPotionToggle = null;

        [SerializeField]
        private UIButton m_enemyHPToggle = null;

        [SerializeField]
        private UISlider m_opacitySlider = null;

        [Header("Language")]
        [SerializeField]
        private UIDropdown m_languageDropdown = null;

        [Header("Input")]
        [SerializeField]
        private InputRemapper m_inputRemapper = null;

        /// <summary>
        /// Toggle i and panel i belong together; SelectPage and the paging methods rely on both
        /// lists having the same order.
        /// </summary>
        [Header("Navigation")]
        [SerializeField]
        private List<UIButton> m_toggles = null;

        [SerializeField]
        private List<GameObject> m_panels = null;

        [Header("Quality")]
        [SerializeField]
        private LocID m_lowQuality;

        [SerializeField]
        private LocID m_highQuality;

        /// <summary>
        /// Holds distinct width and height pairs in the same order as the resolution dropdown
        /// options, so a dropdown index maps directly to an entry here.
        /// </summary>
        private List<Resolution> mResolutions = new List<Resolution>();

        public InputRemapper InputRemapper
        {
            get { return m_inputRemapper; }
        }

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);

            // Video settings
            int selectedIndex = -1;
            // selectedIndex stays -1 when the current screen size is not among the listed
            // resolutions.
            List<UIDropdown.Option> options = new List<UIDropdown.Option>();
            // Screen.resolutions can hold several entries of the same size, for example ones that
            // differ only in refresh rate; only the first entry of each size is kept.
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                Resolution resolution = Screen.resolutions[i];
                bool exists = false;
                foreach (Resolution existingResolution in mResolutions)
                {
                    if (existingResolution.width == resolution.width && existingResolution.height == resolution.height)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    if (resolution.width == Screen.currentResolution.width && resolution.height == Screen.currentResolution.height)
                    {
                        // This is read before the Add below, so it equals the index the new option
                        // will get; with two sizes already kept, the match gets index 2.
                        selectedIndex = mResolutions.Count;
                    }

                    // Marks 16:9 sizes with a star: 1920x1080 gives 1080/1920 = 0.5625 and shows
                    // as 1920x1080*, while 1366x768 gives about 0.5622 and gets no star.
                    bool is169 = Mathf.Approximately((float)resolution.height / (float)resolution.width, 0.5625f);
                    options.Add(new UIDropdown.Option{ text = string.Format("{0}x{1}{2}", resolution.width, resolution.height, is169 ? "*" : string.Empty) });
                    mResolutions.Add(resolution);
                }
            }
            m_resolutionDropdown.Options = options;
            m_resolutionDropdown.SelectedIndex = selectedIndex;
            // Because the listener is added after SelectedIndex is set, the initial selection does
            // not call SetResolution.
            m_resolutionDropdown.OnValueChanged.AddListener(OnResolutionChanged);

            List<UIDropdown.Option> qualityOptions = new List<UIDropdown.Option>();
            qualityOptions.Add(new UIDropdown.Option() { locID = m_lowQuality });
            // The high entry exists only when supported, so index 0 is low and index 1 is high;
            // GraphicsQuality is used directly as the dropdown index.
            if (Game.Instance.SettingsManager.SupportsHighQualityGraphics)
            {
                qualityOptions.Add(new UIDropdown.Option() { locID = m_highQuality });
            }
            m_qualityDropdown.Options = qualityOptions;
            m_qualityDropdown.SelectedIndex = GameData.Instance.GraphicsQuality;
            m_qualityDropdown.OnValueChanged.AddListener(OnQualityChanged);

            // General settings
            m_confineCursorToggle.Selected = GameData.Instance.ConfineCursor;
            m_confineCursorToggle.OnSelectedChanged.AddListener(this.OnConfineCursorChanged);
            m_brightnessSlider.value = Game.Instance.Simulation.CameraController.Brightness;
            m_brightnessSlider.onValueChanged.AddListener(OnBrightnessChanged);
            m_contrastSlider.value = Game.Instance.Simulation.CameraController.Contrast;
            m_contrastSlider.onValueChanged.AddListener(OnContrastChanged);
            // Gamma is shown as a percentage offset from 1.0: a gamma of 1.2 displays as about 20,
            // and OnGammaChanged turns 20 back into 1.2.
            m_gammaSlider.value = (Game.Instance.Simulation.CameraController.Gamma - 1.0f) * 100f;
            m_gammaSlider.onValueChanged.AddListener(OnGammaChanged);
            // Volumes are shown at 100 times their stored value, so 0.75 displays as 75; the
            // volume handlers divide by 100 on the way back.
            m_volumeSlider.value = Game.Instance.AudioManager.Volume * 100f;
            m_volumeSlider.onValueChanged.AddListener(OnVolumeChanged);
            m_musicVolumeSlider.value = Game.Instance.AudioManager.MusicVolume * 100f;
            m_musicVolumeSlider.onValueChanged.AddListener(OnMusicVolumeChanged);
            m_sfxVolumeSlider.value = Game.Instance.AudioManager.SfxVolume * 100f;
            m_sfxVolumeSlider.onValueChanged.AddListener(OnSFxVolumeChanged);
            m_screenShakeToggle.Selected = GameData.Instance.ScreenShake;
            m_screenShakeToggle.OnSelectedChanged.AddListener(this.OnScreenShakeChanged);
            m_controllerRumbleToggle.Selected = GameData.Instance.ControllerRumble;
            m_controllerRumbleToggle.OnSelectedChanged.AddListener(this.OnControllerRumbleChanged);
            m_fullHealthPickupToggle.Selected = GameData.Instance.FullHealthPickup;
            m_fullHealthPickupToggle.OnSelectedChanged.AddListener(this.OnFullHealthPickupChanged);
            m_mouseAimToggle.Selected = GameData.Instance.MouseAim;
            m_mouseAimToggle.OnSelectedChanged.AddListener(this.OnMouseAimChanged);
            m_autohideMinimapToggle.Selected = GameData.Instance.AutohideMinimap;
            m_autohideMinimapToggle.OnSelectedChanged.AddListener(this.OnAutohideMinimapChanged);
            m_timerToggle.Selected = GameData.Instance.Timer;
            m_timerToggle.OnSelectedChanged.AddListener(this.OnTimerToggleChanged);
            m_autoswapPotionToggle.Selected = GameData.Instance.AutoswapPotion;
            m_autoswapPotionToggle.OnSelectedChanged.AddListener(this.OnAutoswapPotionToggleChanged);
            // The enemy HP toggle is hidden until the show_enemy_hp upgrade is above zero, but its
            // value and handler are set either way.
            m_enemyHPToggle.gameObject.SetActive(GameData.Instance.GetUpgradeValue(Upgrade.show_enemy_hp) > 0);
            m_enemyHPToggle.Selected = GameData.Instance.ShowEnemyHP;
            m_enemyHPToggle.OnSelectedChanged.AddListener(this.OnShowEnemyHPChanged);
            m_opacitySlider.value = GameData.Instance.Opacity * 100f;
            m_opacitySlider.onValueChanged.AddListener(this.OnOpacityChanged);

            // Language settings
            int index = 0;
            options = new List<UIDropdown.Option>();
            // An option's position equals the language's enum value, which OnLanguageChanged casts
            // back, so sLanguageNames must follow the order of Localizer.LanguageType; if no entry
            // matches the current language, the first option is selected.
            for (int i = 0; i < Localizer.sLanguageNames.Length; ++i)
            {
                string languageName = Localizer.sLanguageNames[i];
                options.Add(new UIDropdown.Option { text = languageName });
                if (i == (int)Localizer.instance.Language)
                {
                    index = i;
                }
            }
            m_languageDropdown.Options = options;
            m_languageDropdown.SelectedIndex = index;
            m_languageDropdown.OnValueChanged.AddListener(OnLanguageChanged);

            // Input
            m_inputRemapper.Initialize(Game.Instance.Simulation.GetPlayerByID(mPlayerID));

            // Default page
            m_toggles[0].Selected = true;
        }

        /// <summary>
        /// The input remapper started in Initialize is shut down together with the popup.
        /// </summary>
        public override void Shutdown()
        {
            base.Shutdown();
            m_inputRemapper.Shutdown();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            // The toggle is refreshed from Screen.fullScreen every frame, so it shows the actual
            // mode after OnFullscreenClicked or any other change.
            m_fullscreenToggle.Selected = Screen.fullScreen;
        }

        /// <summary>
        /// Shows only the panel whose toggle at the same index is the given one and hides all the
        /// others; every panel index is also read from m_toggles.
        /// </summary>
        public void SelectPage(UIButton toggle)
        {
            for (int i = 0; i < m_panels.Count; ++i)
            {
                m_panels[i].SetActive(m_toggles[i] == toggle);
            }
        }

        public void OnResolutionChanged(int index)
        {
            // Indices outside the kept list, such as -1 for no selection, are ignored, and the
            // current fullscreen mode is kept.
            if (index >= 0 && index < mResolutions.Count)
            {
                Resolution resolution = mResolutions[index];
                Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
            }
        }

        public void OnQualityChanged(int index)
        {
            GameData.Instance.GraphicsQuality = index;
        }

        public void OnFullscreenClicked()
        {
            // Flips fullscreen while keeping the current window size.
            Screen.SetResolution(Screen.width, Screen.height, !Screen.fullScreen);
        }

        public void OnBrightnessChanged(float value)
        {
            Game.Instance.Simulation.CameraController.Brightness = value;
        }

        public void OnContrastChanged(float value)
        {
            Game.Instance.Simulation.CameraController.Contrast = value;
        }

        public void OnGammaChanged(float value)
        {
            Game.Instance.Simulation.CameraController.Gamma = (value / 100.0f) + 1.0f;
        }

        public void OnVolumeChanged(float value)
        {
            Game.Instance.AudioManager.Volume = value / 100.0f;
        }

        public void OnMusicVolumeChanged(float value)
        {
            Game.Instance.AudioManager.MusicVolume = value / 100.0f;
        }

        public void OnSFxVolumeChanged(float value)
        {
            Game.Instance.AudioManager.SfxVolume = value / 100.0f;
        }

        public void OnResetClicked()
        {
            StartCoroutine(ResetCoroutine());
        }

        private void OnConfineCursorChanged(UIButton target, bool selected)
        {
            GameData.Instance.ConfineCursor = selected;
        }

        private void OnScreenShakeChanged(UIButton target, bool selected)
        {
            GameData.Instance.ScreenShake = selected;
        }

        private void OnControllerRumbleChanged(UIButton target, bool selected)
        {
            GameData.Instance.ControllerRumble = selected;
        }

        private void OnFullHealthPickupChanged(UIButton target, bool selected)
        {
            GameData.Instance.FullHealthPickup = selected;
        }

        private void OnMouseAimChanged(UIButton target, bool selected)
        {
            GameData.Instance.MouseAim = selected;
        }

        private void OnShowEnemyHPChanged(UIButton target, bool selected)
        {
            GameData.Instance.ShowEnemyHP = selected;
        }

        private void OnAutohideMinimapChanged(UIButton target, bool selected)
        {
            GameData.Instance.AutohideMinimap = selected;
        }

        private void OnTimerToggleChanged(UIButton target, bool selected)
        {
            GameData.Instance.Timer = selected;
        }

        private void OnAutoswapPotionToggleChanged(UIButton target, bool selected)
        {
            GameData.Instance.AutoswapPotion = selected;
        }

        public void OnOpacityChanged(float value)
        {
            GameData.Instance.Opacity = value / 100.0f;
        }

        /// <summary>
        /// Shows the reset confirmation and waits for any answer; only the confirm hint loads the
        /// video, audio and gameplay defaults before it closes.
        /// </summary>
        private IEnumerator ResetCoroutine()
        {
            // The confirmation prefab is loaded from Resources on every reset and created at
            // Vector3.zero.
            Popup confirmationPrefab = Resources.Load<Popup>("UI/Popups/Confirmation/ConfirmationPopup");
            Popup popup = Game.Instance.PopupManager.CreatePopup(confirmationPrefab, new LocID(295), mOwner, Vector3.zero);
            // Hint stays empty until the user answers; the loop checks it once per frame.
            while (string.IsNullOrEmpty(popup.Hint))
            {
                yield return null;
            }
            if (popup.Hint == Popup.ConfirmHint)
            {
                LoadVideoDefaults();
                LoadAudioDefaults();
                LoadGameplayDefaults();
            }
            // The confirmation closes whatever the answer, after any defaults have been applied.
            popup.Close(string.Empty);
        }

        public void LoadVideoDefaults()
        {
            // Defaults are written to the controls, not to GameData or the managers, and the
            // slider values are in slider units.
            m_qualityDropdown.SelectedIndex = 0;
            m_confineCursorToggle.Selected = true;
            m_brightnessSlider.value = 0;
            m_contrastSlider.value = 0;
            m_gammaSlider.value = 1.0f;
        }

        public void LoadAudioDefaults()
        {
            // On the slider scale, 100 corresponds to a stored volume of 1.0 through the volume
            // handlers.
            m_volumeSlider.value = 100;
            m_musicVolumeSlider.value = 100;
            m_sfxVolumeSlider.value = 100;
        }

        public void LoadGameplayDefaults()
        {
            m_screenShakeToggle.Selected = true;
            m_controllerRumbleToggle.Selected = true;
            m_fullHealthPickupToggle.Selected = true;
            m_mouseAimToggle.Selected = true;
            m_enemyHPToggle.Selected = true;
        }

        public void OnLanguageChanged(int index)
        {
            // The choice is stored in GameData and the localizer is then reloaded in that
            // language; the index is the enum value, as laid out in Initialize.
            GameData.Instance.SetLanguage(index);
            Localizer.instance.Load((Localizer.LanguageType)index);
        }

        public void PageLeft()
        {
            // The current page is the first toggle marked Selected; if none is, FindIndex gives
            // -1, and PageRight then moves to index 0.
            int currentIndex = m_toggles.FindIndex(element => element.Selected);
            UIButton nextToggle = m_toggles[MathExtensions.Mod(currentIndex - 1, m_toggles.Count)];
            // EventSystem focus moves to the new toggle before the toggle is selected, so focus
            // and the shown page stay together.
            EventSystem.current.SetSelectedGameObject(nextToggle.gameObject);
            nextToggle.Selected = true;
        }

        public void PageRight()
        {
            int currentIndex = m_toggles.FindIndex(element => element.Selected);
            UIButton nextToggle = m_toggles[MathExtensions.Mod(currentIndex + 1, m_toggles.Count)];
            EventSystem.current.SetSelectedGameObject(nextToggle.gameObject);
            nextToggle.Selected = true;
        }
    }
}
