/*
 * Holds one zone's editor-set configuration and exposes it read-only, with a few lookups and one
 * mutable list. Each spawn list (enemies, extras, resources, set pieces, rewards, room groups,
 * loot containers) comes from an assigned external group when there is one, otherwise from the
 * zone's own list. In Rogue mode, NextZone can pick the following zone from a seeded shuffle of
 * group folders, and OnZoneLoad picks a boss room from a second seeded shuffle; both read the
 * simulation's master seed, so a given seed repeats the same choices. AddCostModifier and
 * RemoveCostModifier edit the list that GetModifiedCost applies.
 */
using FMODUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetor
{
	public class ZoneData : DataObject
	{
		/// <summary>
		/// Bit values, so several panels combine into one field, e.g. FloorMap | Timer = 17.
		/// </summary>
		[Flags]
		public enum HUDFlags
		{
			FloorMap = 1,
			MiniMap = 2,
			ResourcePanel = 4,
			AutohideResources = 8,
			Timer = 16
		}

		public enum LoadBehaviorType
		{
			AutoSave,
			Save,
			None
		}

		public enum ZoneLayoutType
		{
			Random,
			Fixed
		}

		[Flags]
		public enum OptionFlagsType
		{
			Options = 1,
			GiveUp = 2,
			Quit = 4,
			SummonCount = 8
		}

		[Serializable]
		public class RoomGroup
		{
			[SerializeField]
			private List<Room.RoomName> m_roomNames;

			public List<Room.RoomName> RoomNames
			{
				get
				{
					return m_roomNames;
				}
			}
		}

		[Serializable]
		public class RoomPair
		{
			[Room]
			[SerializeField]
			public string key;

			[Room]
			[SerializeField]
			public string value;
		}

		[SerializeField]
		private Entity m_prefab;

		[SerializeField]
		private int m_zoneNumber;

		[SerializeField]
		private int m_index;

		[SerializeField]
		private int m_floorNumber;

		[SerializeField]
		private ZoneLayoutType m_layoutType;

		[EnumFlags]
		[SerializeField]
		private HUDFlags m_hudFlags;

		/// <summary>
		/// Defaults to Options, GiveUp and Quit (value 7), with SummonCount off.
		/// </summary>
		[EnumFlags]
		[SerializeField]
		private OptionFlagsType m_optionFlags = (OptionFlagsType.GiveUp | OptionFlagsType.Options | OptionFlagsType.Quit);

		[SerializeField]
		private LocID m_locID;

		[SerializeField]
		private ZoneData m_nextZone;

		[SerializeField]
		[FMODUnity.EventRef]
		private string m_musicPath;

		[Header("Lighting")]
		[SerializeField]
		[Range(0f, 1f)]
		private float m_minBrightness;

		[Range(0f, 1f)]
		[SerializeField]
		private float m_maxBrightness = 1f;

		[Header("Rich Presence")]
		[SerializeField]
		private LocID m_richPresenceLocID;

		[SerializeField]
		private string m_richPresenceImageTag;

		[Range(1f, 10f)]
		[SerializeField]
		private float m_rogueModeHPScale = 1f;

		[Range(1f, 10f)]
		[SerializeField]
		private float m_rogueModeDamageScale = 1f;

		[Header("Enemies")]
		[Range(0f, 100f)]
		[SerializeField]
		private float m_difficulty;

		/// <summary>
		/// The weight at index i is the relative chance that GetEnemyTypeCount returns i; this
		/// default makes 1, 2 and 3 equally likely and never 0.
		/// </summary>
		[SerializeField]
		private List<int> m_enemyTypeCountWeights = new List<int>
		{
			0,
			1,
			1,
			1
		};

		/// <summary>
		/// Read by GetRoomMapping, where the first pair whose key matches wins.
		/// </summary>
		[SerializeField]
		private List<RoomPair> m_roomPairs;

		[SerializeField]
		private List<string> m_tags;

		[Header("Misc")]
		[SerializeField]
		private Game.GameMode m_mode;

		[SerializeField]
		private bool m_isBossZone;

		[SerializeField]
		private float m_baseGoldKeepPercent;

		[SerializeField]
		private LoadBehaviorType m_loadBehavior;

		[SerializeField]
		private Color m_cameraColor;

		[Range(0f, 1f)]
		[SerializeField]
		private float m_connectivity = 0.5f;

		[SerializeField]
		private AchievementData m_achievement;

		[SerializeField]
		private List<ResourceManager.ResourceModifier> m_costModifiers;

		[SerializeField]
		private ExternalEnemyGroup m_externalEnemies;

		[SerializeField]
		private List<Entity> m_enemies;

		[SerializeField]
		private ExternalExtraGroup m_externalExtras;

		[SerializeField]
		private List<Spawner.SpawnTable> m_extras;

		[SerializeField]
		private ExternalResourceGroup m_externalResources;

		[SerializeField]
		private List<Spawner.SpawnTable> m_resources;

		[SerializeField]
		private ExternalSetPieceGroup m_externalSetPieces;

		[SerializeField]
		private List<Spawner.SpawnTable> m_setPieces;

		[SerializeField]
		private ExternalRewardGroup m_externalRewards;

		[SerializeField]
		private List<Spawner.SpawnTable> m_rewards;

		[SerializeField]
		private ExternalRoomGroup m_externalRoomGroups;

		[SerializeField]
		private List<RoomGroup> m_roomGroups;

		[SerializeField]
		private ExternalLootContainer m_externalLootContainer;

		[SerializeField]
		private List<LootContainer.Pair> m_lootContainers;

		public LocID RichPresenceLocID
		{
			get
			{
				return m_richPresenceLocID;
			}
		}

		public string RichPresenceImageTag
		{
			get
			{
				return m_richPresenceImageTag;
			}
		}

		public float RogueModeHPScale
		{
			get
			{
				return m_rogueModeHPScale;
			}
		}

		public float RogueModeDamageScale
		{
			get
			{
				return m_rogueModeDamageScale;
			}
		}

		public Entity Prefab
		{
			get
			{
				return m_prefab;
			}
		}

		public int ZoneNumber
		{
			get
			{
				return m_zoneNumber;
			}
		}

		public int Index
		{
			get
			{
				return m_index;
			}
		}

		public int FloorNumber
		{
			get
			{
				return m_floorNumber;
			}
		}

		public ZoneLayoutType LayoutType
		{
			get
			{
				return m_layoutType;
			}
		}

		public HUDFlags HudFlags
		{
			get
			{
				return m_hudFlags;
			}
		}

		public OptionFlagsType OptionFlags
		{
			get
			{
				return m_optionFlags;
			}
		}

		public LocID DisplayName
		{
			get
			{
				return m_locID;
			}
		}

		public ZoneData NextZone
		{
			get
			{
				// The shuffle lookup runs only for Rogue zones with no explicit next zone; any
				// other zone returns m_nextZone directly.
				if (m_mode == Game.GameMode.Rogue && m_nextZone == null)
				{
					List<string> groupNames = new List<string>
					{
						"Mine",
						"Dungeon",
						"Hall",
						"Cavern"
					};
					// Seeding with the master seed gives the same order on every call within a
					// run; OnZoneLoad seeds with the master seed + 1, so its order is separate.
					groupNames.Shuffle(Game.Instance.Simulation.MasterSeed);
					// The zone number indexes the shuffled list, so zone numbers 4 or above skip
					// the lookup and fall through to m_nextZone, which is null here.
					if (m_zoneNumber < groupNames.Count)
					{
						ZoneData[] zones = UnityEngine.Resources.LoadAll<ZoneData>($"Data/ZoneData/OtherMine/OM_{groupNames[m_zoneNumber]}");
						foreach (ZoneData zoneData in zones)
						{
							// Looks for the asset one zone and one floor further on, e.g. zone 1
							// floor 2 looks for zone 2 floor 3; with no match the getter still
							// returns the null m_nextZone.
							if (zoneData.ZoneNumber == m_zoneNumber + 1 && zoneData.FloorNumber == m_floorNumber + 1)
							{
								return zoneData;
							}
						}
					}
				}
				return m_nextZone;
			}
		}

		public string MusicPath
		{
			get
			{
				return m_musicPath;
			}
		}

		public float MinBrightness
		{
			get
			{
				return m_minBrightness;
			}
		}

		public float MaxBrightness
		{
			get
			{
				return m_maxBrightness;
			}
		}

		public float Difficulty
		{
			get
			{
				return m_difficulty;
			}
		}

		public Game.GameMode Mode
		{
			get
			{
				return m_mode;
			}
		}

		public float BaseGoldKeepPercent
		{
			get
			{
				return m_baseGoldKeepPercent;
			}
		}

		public LoadBehaviorType LoadBehavior
		{
			get
			{
				return m_loadBehavior;
			}
		}

		public Color CameraColor
		{
			get
			{
				return m_cameraColor;
			}
		}

		public float Connectivity
		{
			get
			{
				return m_connectivity;
			}
		}

		public AchievementData Achievement
		{
			get
			{
				return m_achievement;
			}
		}

		public List<ResourceManager.ResourceModifier> CostModifiers
		{
			get
			{
				return m_costModifiers;
			}
		}

		public List<Entity> Enemies
		{
			get
			{
				// An assigned external group replaces the local list entirely rather than adding
				// to it; the getters below follow the same rule.
				if (!(m_externalEnemies != null))
				{
					return m_enemies;
				}
				return m_externalEnemies.Enemies;
			}
		}

		public List<Spawner.SpawnTable> Extras
		{
			get
			{
				if (!(m_externalExtras != null))
				{
					return m_extras;
				}
				return m_externalExtras.Extras;
			}
		}

		public List<Spawner.SpawnTable> Resources
		{
			get
			{
				if (!(m_externalResources != null))
				{
					return m_resources;
				}
				return m_externalResources.Resources;
			}
		}

		public List<Spawner.SpawnTable> SetPieces
		{
			get
			{
				if (!(m_externalSetPieces != null))
				{
					return m_setPieces;
				}
				return m_externalSetPieces.SetPieces;
			}
		}

		public List<Spawner.SpawnTable> Rewards
		{
			get
			{
				if (!(m_externalRewards != null))
				{
					return m_rewards;
				}
				return m_externalRewards.Rewards;
			}
		}

		public List<RoomGroup> RoomGroups
		{
			get
			{
				if (!(m_externalRoomGroups != null))
				{
					return m_roomGroups;
				}
				return m_externalRoomGroups.RoomGroups;
			}
		}

		public List<LootContainer.Pair> LootContainers
		{
			get
			{
				if (!(m_externalLootContainer != null))
				{
					return m_lootContainers;
				}
				return m_externalLootContainer.LootContainers;
			}
		}

		public void OnZoneLoad()
		{
			// Only boss zones in Rogue mode load an extra room here; every other zone does
			// nothing.
			if (m_mode == Game.GameMode.Rogue && m_isBossZone)
			{
				List<string> roomNames = new List<string>
				{
					"SandRoom",
					"StoneRoom",
					"ShadowRoom",
					"CrystalRoom"
				};
				roomNames.Shuffle(Game.Instance.Simulation.MasterSeed + 1);
				// Zone number n loads the room at shuffled index n - 1, e.g. zone 2 gets the
				// second room of the shuffle; n above 4 loads nothing.
				if (m_zoneNumber - 1 < roomNames.Count)
				{
					Game.Instance.Simulation.Zone.LoadRoom(roomNames[m_zoneNumber - 1], string.Empty, null);
				}
			}
		}

		public bool HasTag(string tag)
		{
			// List.Contains compares strings exactly, so the tag must match in case as well.
			return m_tags.Contains(tag);
		}

		public string GetRoomMapping(string room)
		{
			// Linear scan in list order; a room with no pair maps to itself.
			foreach (RoomPair roomPair in m_roomPairs)
			{
				if (roomPair.key == room)
				{
					return roomPair.value;
				}
			}
			return room;
		}

		public int GetEnemyTypeCount()
		{
			// Weights are summed, then the roll is drawn from 1 to that sum. Trace with the
			// default {0,1,1,1}: the sum is 3, and a roll of 2 becomes 2, 1, then 0 at i = 2, so 2
			// is returned. A zero weight can never be picked, because subtracting 0 never brings a
			// positive roll down to 0.
			int roll = Rand.RangeInclusive(1, m_enemyTypeCountWeights.Sum((int element) => element));
			for (int i = 0; i < m_enemyTypeCountWeights.Count; i++)
			{
				roll -= m_enemyTypeCountWeights[i];
				if (roll <= 0)
				{
					return i;
				}
			}
			// Reached only if the loop never brings the roll to zero or below.
			return 0;
		}

		public void AddCostModifier(ResourceManager.ResourceModifier costModifier)
		{
			m_costModifiers.Add(costModifier);
		}

		public void RemoveCostModifier(string id)
		{
			// Removes every modifier with this id, not just the first.
			m_costModifiers.RemoveAll((ResourceManager.ResourceModifier element) => element.id == id);
		}

		public int GetModifiedCost(ref ResourceData data, int value, List<string> keys)
		{
			// With no keys, no modifier applies and the value comes back unchanged, even for "*"
			// modifiers.
			if (keys.Count > 0)
			{
				foreach (ResourceManager.ResourceModifier costModifier in m_costModifiers)
				{
					// "*" matches any non-empty key list. Modifiers apply in list order, each one
					// acting on the previous result.
					if ((costModifier.key == "*" || keys.Contains(costModifier.key)) && costModifier.resource == data)
					{
						value = costModifier.operation.GetModifiedAmount(value);
						// Because data is passed by ref, the caller sees the substituted resource.
						// Later modifiers are then compared against that new resource, so an
						// override can pass the cost to modifiers meant for another resource.
						data = (costModifier.resourceOverride ?? costModifier.resource);
					}
				}
			}
			return value;
		}

		public LootContainer GetLootContainer(string key)
		{
			// Goes through LootContainers, so an external container takes precedence over the
			// local pairs. Returns null when no key matches.
			LootContainer.Pair pair = LootContainers.Find((LootContainer.Pair element) => element.key == key);
			if (pair != null)
			{
				return pair.value;
			}
			return null;
		}
	}
}
