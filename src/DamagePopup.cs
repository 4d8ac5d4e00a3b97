/*
 * Shows a floating damage or healing number built from localized strings, optionally wrapped by a
 * per-damage-type string. Each popup is shifted sideways by a shared offset that moves among three
 * positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class DamagePopup : Popup
    {
        [Serializable]
        public class DamageColor
        {
            public HealthExt.DamageType type;

            public LocID locID;
        }

        public enum HintType
        {
            Auto,
            Damage,
            Healing
        }

        public class DamageData
        {
            public bool crit;

            public int amount;

            public HealthExt.DamageType type;

            public HintType hint;

            public Entity source;

            public DamageData(bool crit, int amount, HealthExt.DamageType type, HintType hint, Entity source)
            {
                this.crit = crit;
                this.amount = amount;
                this.type = type;
                this.hint = hint;
                this.source = source;
            }
        }

        [SerializeField]
        private LocalizedText m_text;

        [SerializeField]
        private LocID m_damageLocID;

        [SerializeField]
        private LocID m_healLocID;

        [SerializeField]
        private LocID m_critLocID;

        [SerializeField]
        private List<DamageColor> m_colors;

        /// <summary>
        /// Shared by all popups and always -1, 0 or 1, which gives a shift of half a unit left,
        /// none, or half a unit right.
        /// </summary>
        private static int sOffset;

        public override void Initialize(object data, Entity owner)
        {
            base.Initialize(data, owner);
            RectTransform.position += (float)sOffset * Vector3.right / 2f;
            // The next offset is picked at random from the two values other than the current one,
            // so two popups in a row never share a position.
            sOffset = ((sOffset == 0) ? (Rand.Chance(0.5f) ? 1 : (-1)) : ((sOffset == 1) ? (Rand.Chance(0.5f) ? 0 : (-1)) : (Rand.Chance(0.5f) ? 0 : 1)));
            DamageData damageData = data as DamageData;
            DamageColor damageColor = m_colors.Find((DamageColor element) => element.type == damageData.type);
            LocID locID = null;
            // Auto picks healing for positive amounts and damage for zero or negative ones; an
            // explicit hint overrides the sign.
            switch (damageData.hint)
            {
                case HintType.Damage:
                    locID = m_damageLocID;
                    break;
                case HintType.Healing:
                    locID = m_healLocID;
                    break;
                default:
                    locID = ((damageData.amount > 0) ? m_healLocID : m_damageLocID);
                    break;
            }
            // Crits use the crit string for both damage and healing, and the amount is shown
            // without its sign, so -12 displays as 12.
            string text = Localizer.instance.FormatLocString(damageData.crit ? m_critLocID : locID, Math.Abs(damageData.amount));
            // When the damage type has an entry in m_colors, its LocID wraps the formatted text;
            // otherwise the text is used as is.
            m_text.Text = ((damageColor != null) ? Localizer.instance.FormatLocString(damageColor.locID, text) : text.ToString());
        }
    }
}
