/*
 * Health bar bound to one entity's HealthExt. Initialize shows the bar, registers despawn and
 * data-change handlers and primes the cached values. Update then polls the extension each frame:
 * it resizes for max HP or normalized mode, snaps the bar on damage while a ghost fill catches up,
 * and tweens on heals. Shutdown restores the width, fades out and unbinds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class HPBar : MonoBehaviour
    {
        [SerializeField]
        private Image m_bar;
        /// <summary>
        /// Filled to 1 minus the HP ratio, the complement of the main bar.
        /// </summary>
        [SerializeField]
        private Image m_counterBar;
        /// <summary>
        /// Trails the main bar after damage, easing down after m_delay.
        /// </summary>
        [SerializeField]
        private Image m_ghost;
        [SerializeField]
        private LocalizedText m_nameText;
        [SerializeField]
        private LocalizedText m_text;
        [SerializeField]
        private float m_speed;
        [SerializeField]
        private float m_delay;
        [SerializeField]
        private bool m_dynamicSize;
        [SerializeField]
        private float m_maxWidth = 500f;
        [SerializeField]
        private float m_autoFadeDelay;
        [SerializeField]
        private float m_fadeRate = 1f;
        [SerializeField]
        private PaddingBar m_paddingBar;

        private int mLevel;
        private Entity mEntity;
        private HealthExt mHealthExt;
        /// <summary>
        /// Width taken from the layout, restored on Shutdown.
        /// </summary>
        private float mStartingWidth;
        private bool mNormalizeDamage;
        private int mCurrentHP;
        private int mCurrentMaxHP;
        private CanvasGroup mCanvasGroup;
        private Animator mAnimator;
        private RectTransform mRectTransform;

        private CanvasGroup CanvasGroup => mCanvasGroup ?? (mCanvasGroup = GetComponent<CanvasGroup>());
        private Animator Animator => mAnimator ?? (mAnimator = GetComponent<Animator>());
        private RectTransform RectTransform => mRectTransform ?? (mRectTransform = GetComponent<RectTransform>());

        private void Awake()
        {
            mStartingWidth = RectTransform.sizeDelta.x;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            if (mHealthExt != null)
            {
                // Normalized mode gives a width of 50 per max HP, so MaxHP 4 gives 200 wide,
                // against 4 when not normalized; both are clamped to 1..m_maxWidth.
                if (mNormalizeDamage != mHealthExt.NormalizeDamage)
                {
                    mNormalizeDamage = mHealthExt.NormalizeDamage;
                    Animator.SetBool("normalized", mNormalizeDamage);
                    if (m_dynamicSize)
                    {
                        RectTransform.DOSizeDelta(new Vector2(Mathf.Clamp(mHealthExt.MaxHP * (mNormalizeDamage ? 50 : 1), 1, m_maxWidth), RectTransform.sizeDelta.y), m_speed);
                    }
                }
                if (mCurrentMaxHP != mHealthExt.MaxHP)
                {
                    // In normalized mode, the width set by the block above is kept.
                    if (m_dynamicSize && !mNormalizeDamage)
                    {
                        RectTransform.DOSizeDelta(new Vector2(Mathf.Clamp(mHealthExt.MaxHP, 1, m_maxWidth), RectTransform.sizeDelta.y), m_speed);
                    }
                    TweenBar(mHealthExt.HPRatio, m_speed);
                    mCurrentMaxHP = mHealthExt.MaxHP;
                }
                if (mCurrentHP != mHealthExt.CurrentHP)
                {
                    // Damage snaps the bar and counter at once and lets the ghost lag behind; a
                    // heal tweens all three with speed 0.
                    if (mCurrentHP > mHealthExt.CurrentHP)
                    {
                        m_bar.fillAmount = mHealthExt.HPRatio;
                        m_counterBar.fillAmount = 1f - mHealthExt.HPRatio;
                        m_ghost.DOFillAmount(mHealthExt.HPRatio, m_speed).SetDelay(m_delay);
                        Animator.SetTrigger("hit");
                    }
                    else
                    {
                        TweenBar(mHealthExt.HPRatio, 0f);
                    }
                    mCurrentHP = mHealthExt.CurrentHP;
                    m_text.Text = mCurrentHP.ToString();
                }
            }
        }

        public bool Initialize(Entity entity, int level = 0)
        {
            // Switching to another entity unbinds the old one, which sets mEntity to null so the
            // new entity is bound below.
            if (mEntity != null && mEntity != entity)
            {
                Shutdown();
            }
            // Kills fades on the group, including the fade-out that Shutdown just started, so that
            // fade cannot hide the bar again.
            DOTween.Kill(CanvasGroup);

            // A zero-length fade forced to complete sets alpha to 1 and activates the object right
            // away.
            CanvasGroup.DOFade(1f, 0f).OnComplete(() =>
            {
                gameObject.SetActive(true);
            }).Complete();

            // With an auto-fade delay, the bar fades out and deactivates after that delay, every
            // time Initialize runs.
            if (m_autoFadeDelay > 0f)
            {
                CanvasGroup.DOFade(0f, m_fadeRate).SetDelay(m_autoFadeDelay).OnComplete(() =>
                {
                    gameObject.SetActive(false);
                });
            }
            // Only a fresh binding registers handlers and returns true; re-initializing the same
            // entity just shows the bar again and returns false.
            if (mEntity == null)
            {
                mLevel = level;
                mEntity = entity;
                mEntity.RegisterEvent(EntityEvent.EventType.Despawns, OnDespawns);
                mEntity.RegisterEvent(EntityEvent.EventType.DataChange, OnDataChange);
                mHealthExt = mEntity.GetExtension<HealthExt>();
                if (mHealthExt != null)
                {
                    // The inverted flag and zeroed values make the Update call treat every field
                    // as changed, so size, fill and text are applied now.
                    mNormalizeDamage = !mHealthExt.NormalizeDamage;
                    mCurrentHP = 0;
                    mCurrentMaxHP = 0;
                    Update();
                }
                if (m_paddingBar != null)
                {
                    m_paddingBar.Initialize(entity);
                }
                SetName();
                return true;
            }
            return false;
        }

        public void Shutdown()
        {
            RectTransform.sizeDelta = new Vector2(mStartingWidth, RectTransform.sizeDelta.y);
            CanvasGroup.DOFade(0f, m_fadeRate).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
            if (mEntity != null)
            {
                mEntity.UnregisterEvent(EntityEvent.EventType.Despawns, OnDespawns);
                mEntity.UnregisterEvent(EntityEvent.EventType.DataChange, OnDataChange);
                mHealthExt = null;
                mEntity = null;
            }
            // Cleared so a later binding sees every value as new.
            mNormalizeDamage = false;
            mCurrentHP = 0;
            mCurrentMaxHP = 0;
        }

        private void OnDespawns(Entity target, EntityEvent entityEvent)
        {
            Shutdown();
        }

        private void OnDataChange(Entity target, EntityEvent entityEvent)
        {
            SetName();
        }

        private void TweenBar(float ratio, float speed)
        {
            // Kills running fills first so the new tweens do not compete with older ones.
            DOTween.Kill(m_bar);
            DOTween.Kill(m_counterBar);
            DOTween.Kill(m_ghost);

            m_bar.DOFillAmount(ratio, speed);
            m_counterBar.DOFillAmount(1f - ratio, speed);
            m_ghost.DOFillAmount(ratio, speed);
        }

        private void SetName()
        {
            string name = mEntity.Data != null ? Localizer.instance.GetLocString(mEntity.Data.DisplayName) : mEntity.gameObject.name;
            // Levels above 0 append a numeral built from mLevel + 1, so level 1 passes 2.
            if (mLevel > 0)
            {
                name = string.Format("{0} {1}", name, Util.ToRomanNumeral(mLevel + 1));
            }
            m_nameText.Text = name;
        }
    }
}
