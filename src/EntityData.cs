/*
 * Base data for displayable game entities: icon, portrait, localized name, description and flavor,
 * rarity and a kill-tracking flag, all exposed read-only. Discovery and blacklist state are not
 * stored here but are requested from the GameData singleton on each read.
 */
using UnityEngine;

namespace Landetor
{
	public class EntityData : DataObject
	{
		public enum RarityType
		{
			Common,
			Uncommon,
			Rare,
			Legendary,
		}

		[SerializeField]
		private Sprite m_icon;
		[SerializeField]
		private Sprite m_portrait;
		[SerializeField]
		private LocID m_displayName;
		[SerializeField]
		private LocID m_description;
		[SerializeField]
		private LocID m_flavor;
		[SerializeField]
		private RarityType m_rarity;
		[SerializeField]
		private bool m_trackKills = true;
		
		public Sprite Icon						{ get { return m_icon; } }
		public Sprite Portrait					{ get { return m_portrait; } }
		public LocID DisplayName				{ get { return m_displayName; } }
		public LocID Description				{ get { return m_description; } }
		public LocID Flavor						{ get { return m_flavor; } }
		public RarityType Rarity				{ get { return m_rarity; } }
		public bool TrackKills					{ get { return m_trackKills; } }
		/// <summary>
		/// Base entities are always unlocked; subclasses may override this and the two state
		/// queries below.
		/// </summary>
		public virtual bool IsUnlocked			{ get { return true; } }
		public virtual bool IsDiscovered		{ get { return GameData.Instance.IsDiscovered(this); } }
        public virtual bool IsBlacklisted       { get { return GameData.Instance.IsBlacklisted(this); } }
	}
}
