/*
 * Extends the shared entity data with blueprint-specific settings: item hint flags, localization
 * IDs for crafting and missing-blueprint text, a secondary name and flavor, an explanation ID with
 * a companion string, and a 2D offset. Each field is set in the inspector and exposed only through
 * a read-only property.
 */
using UnityEngine;

namespace Landetor
{
    public class BlueprintData : EntityData
    {
        [SerializeField, EnumFlags]
		private ItemData.ItemHint m_hint;
		[SerializeField]
		private LocID m_noBlueprintLocID;
		[SerializeField]
		private LocID m_craftLocID;

        [SerializeField]
        private LocID m_displayNameSecondary;
        [SerializeField]
        private LocID m_flavorSecondary;

        [SerializeField]
        private LocID m_explanationLocID;
        /// <summary>
        /// Paired with m_explanationLocID but kept as a plain string rather than a LocID.
        /// </summary>
        [SerializeField, Upgrade]
        private string m_explanationUpgrade;

		[SerializeField]
		private Vector2 m_offset;

        public ItemData.ItemHint Hint   { get { return m_hint; } }
        public LocID NoBlueprintLocID   { get { return m_noBlueprintLocID; } }
        public LocID CraftLocID         { get { return m_craftLocID; } }
        public LocID DisplayNameSecondary { get { return m_displayNameSecondary; } }
        public LocID FlavorSecondary    { get { return m_flavorSecondary; } }
        public LocID ExplanationLocID   { get { return m_explanationLocID; } }
        public string ExplanationUpgrade{ get { return m_explanationUpgrade; } }
        public Vector2 Offset           { get { return m_offset; } }
    }
}
