/*
 * Panel for a bound familiar entity that shows its portrait, level and XP bar and acts as a
 * tooltip source. Initialize binds the familiar and listens for level changes, Update polls the XP
 * ratio each frame, and Shutdown hides the panel and unbinds it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class FamiliarPanel : MonoBehaviour, ITooltipable
    {
        [SerializeField]
        private Image m_icon;
        [SerializeField]
        private Image m_xpBar;
        [SerializeField]
        private LocalizedUIText m_levelText;

        private Entity mFamiliar;

        /// <summary>
        /// Tooltip data: the familiar's data, or null when nothing is bound.
        /// </summary>
        public DataObject Data => mFamiliar != null ? mFamiliar.Data : null;
        public LocID LocID => Localizer.InvalidLocID;
        /// <summary>
        /// Zero-based pet level for tooltips; 0 when nothing is bound or the familiar has no
        /// PetExt.
        /// </summary>
        public int Level
        {
            get
            {
                if (mFamiliar != null)
                {
                    PetExt petExt = mFamiliar.GetExtension<PetExt>();
                    if (petExt != null)
                    {
                        return petExt.CurrentLevel;
                    }
                }
                return 0;
            }
        }
        public bool Sticky => false;

        public void Initialize(Entity familiar)
        {
            // A null familiar hides the panel and leaves it unbound.
            gameObject.SetActive(familiar != null);
            mFamiliar = familiar;
            if (mFamiliar != null)
            {
                // Both level events refresh the text; Shutdown removes these handlers.
                mFamiliar.RegisterEvent(EntityEvent.EventType.LevelUp, OnLevelChange);
                mFamiliar.RegisterEvent(EntityEvent.EventType.LevelDown, OnLevelChange);
                SetIcon();
                SetLevel();
            }
        }

        private void Update()
        {
            if (mFamiliar != null)
            {
                PetExt petExt = mFamiliar.GetExtension<PetExt>();
                if (petExt != null)
                {
                    // Polled every frame, so the bar follows XP without needing an event.
                    m_xpBar.fillAmount = petExt.XPRatio;
                }
            }
        }

        public void Shutdown()
        {
            gameObject.SetActive(false);
            if (mFamiliar != null)
            {
                mFamiliar.UnregisterEvent(EntityEvent.EventType.LevelUp, OnLevelChange);
                mFamiliar.UnregisterEvent(EntityEvent.EventType.LevelDown, OnLevelChange);
                mFamiliar = null;
            }
        }

        private void OnLevelChange(Entity target, EntityEvent entityEvent)
        {
            SetLevel();
        }

        private void SetIcon()
        {
            m_icon.sprite = mFamiliar.Data.Portrait;
            m_icon.SetNativeSize();
        }

        private void SetLevel()
        {
            PetExt petExt = mFamiliar.GetExtension<PetExt>();
            // Shows the zero-based level plus one, so CurrentLevel 0 displays "1"; this requires a
            // PetExt.
            m_levelText.Text = $"{petExt.CurrentLevel + 1}";
        }
    }
}
