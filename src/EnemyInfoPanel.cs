/*
 * Detail panel for one enemy entry. Awake caches the icon's size and builds a pool of attack rows.
 * Initialize fills the name, number, HP, strength, weakness, texts and attack rows, hiding details
 * for undiscovered enemies, and either shows the portrait or starts a looping idle animation; both
 * paths size the icon through ConstrainIconSize.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class EnemyInfoPanel : MonoBehaviour
    {
        /// <summary>
        /// Number of extra attack rows cloned in Awake; together with the template, the pool holds
        /// six rows.
        /// </summary>
        private const int kMaxAttacks = 5;

        [SerializeField]
        private Image m_icon;
        [SerializeField]
        private LocalizedText m_nameText;
        [SerializeField]
        private LocalizedText m_descriptionText;
        [SerializeField]
        private LocalizedText m_flavorText;
        [SerializeField]
        private LocalizedText m_itemNumberText;
        [SerializeField]
        private LocalizedText m_hpText;
        [SerializeField]
        private LocalizedText m_strengthText;
        [SerializeField]
        private LocalizedText m_weaknessText;
        [SerializeField]
        private AttackListItem m_attackTemplate;
        [SerializeField]
        private GameObject m_attacksContent;
        [SerializeField]
        private CanvasGroup m_content;
        [SerializeField]
        private Color m_undiscoveredColor;
        [SerializeField]
        private LocID m_undiscoveredNameLocID;
        [SerializeField]
        private LocID m_noneLocID;

        /// <summary>
        /// The running idle animation, stopped at the start of each Initialize so two loops never
        /// drive the icon.
        /// </summary>
        private Coroutine mIdleCoroutine;
        private Vector2 mInitialSize;
        private RectTransform mIconRectTransform;

        private void Awake()
        {
            mIconRectTransform = m_icon.GetComponent<RectTransform>();
            mInitialSize = mIconRectTransform.sizeDelta;
            // The template itself is the first pooled row, followed by clones under the same
            // parent.
            mListItems.Add(m_attackTemplate);
            for (int i = 0; i < kMaxAttacks; i++)
            {
                mListItems.Add(Instantiate(m_attackTemplate, m_attackTemplate.transform.parent, false));
            }
        }

        public void Initialize(EntityData data, DataObjectCollection source)
        {
            EnemyData enemyData = data as EnemyData;
            if (mIdleCoroutine != null)
            {
                StopCoroutine(mIdleCoroutine);
            }
            // The animation runs only for a discovered enemy with frames; otherwise the static
            // portrait is shown.
            if (enemyData.IsDiscovered && enemyData.Animation.Count > 0)
            {
                mIdleCoroutine = StartCoroutine(IdleAnimation(enemyData));
            }
            else
            {
                m_icon.sprite = enemyData.Portrait;
                ConstrainIconSize();
            }
            m_icon.color = enemyData.IsDiscovered ? Color.white : m_undiscoveredColor;
            // 1-based position in the source list; an entry that is not in the list shows 0.
            int itemNumber = source.IndexOf(enemyData) + 1;
            m_nameText.Text = $"{Localizer.instance.GetLocString(enemyData.IsDiscovered ? enemyData.DisplayName : m_undiscoveredNameLocID)}";
            m_itemNumberText.Text = $"{itemNumber}";
            int hp = enemyData.HP;
            // Rogue mode replaces the base HP with the floor of the zone scale times the rogue HP,
            // e.g. 1.5 × 33 = 49.5, shown as 49.
            if (Game.Instance.Mode == Game.GameMode.Rogue)
            {
                hp = Mathf.FloorToInt(Game.Instance.Simulation.Zone.Data.RogueModeHPScale * GameData.Instance.GetRogueModeHP(enemyData));
            }
            m_hpText.Text = enemyData.IsDiscovered ? $"{hp}" : Localizer.instance.GetLocString(m_undiscoveredNameLocID);
            // An undiscovered enemy shows the placeholder; a discovered enemy with no strength (or
            // weakness) shows the none text.
            m_strengthText.LocID = enemyData.IsDiscovered ? (enemyData.Strength == Localizer.InvalidLocID ? m_noneLocID : enemyData.Strength) : m_undiscoveredNameLocID;
            m_weaknessText.LocID = enemyData.IsDiscovered ? (enemyData.Weakness == Localizer.InvalidLocID ? m_noneLocID : enemyData.Weakness) : m_undiscoveredNameLocID;
            // Rows past the attack count are hidden, and only rows that have an attack are
            // initialized.
            for (int i = 0; i < mListItems.Count; ++i)
            {
                mListItems[i].gameObject.SetActive(i < enemyData.Attacks.Count);
                if (i < enemyData.Attacks.Count)
                {
                    mListItems[i].Initialize(enemyData, i);
                }
            }
            m_descriptionText.LocID = enemyData.IsDiscovered ? enemyData.Description : Localizer.InvalidLocID;
            m_flavorText.LocID = enemyData.IsDiscovered ? enemyData.Flavor : Localizer.InvalidLocID;
            m_attacksContent.SetActive(enemyData.Attacks.Count != 0);
            // Alpha 0 hides the detail content for undiscovered enemies.
            m_content.alpha = enemyData.IsDiscovered ? 1 : 0;
            LayoutRebuilder.ForceRebuildLayoutImmediate(m_content.GetComponent<RectTransform>());
        }

        /// <summary>
        /// Loops the frames forever at FPS frames per second in real time, so time scale has no
        /// effect; the loop ends only when stopped.
        /// </summary>
        private System.Collections.IEnumerator IdleAnimation(EnemyData enemyData)
        {
            while (true)
            {
                foreach (var sprite in enemyData.Animation)
                {
                    m_icon.sprite = sprite;
                    ConstrainIconSize();
                    yield return new WaitForSecondsRealtime(1.0f / enemyData.FPS);
                }
            }
        }

        /// <summary>
        /// Shows the sprite at double its pixel size, capped per axis by the initial size: in a
        /// 200×200 slot, a 64×48 sprite becomes 128×96 and a 150×80 sprite becomes 200×160.
        /// </summary>
        private void ConstrainIconSize()
        {
            mIconRectTransform.sizeDelta = new Vector2(Mathf.Min(mInitialSize.x, m_icon.sprite.rect.width * 2f), Mathf.Min(mInitialSize.y, m_icon.sprite.rect.height * 2f));
        }

        /// <summary>
        /// Pooled attack rows, filled by Awake and reused by every Initialize.
        /// </summary>
        private System.Collections.Generic.List<AttackListItem> mListItems = new System.Collections.Generic.List<AttackListItem>();
    }
}
