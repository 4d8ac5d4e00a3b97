/*
 * Tracks per-run statistics, records discoveries and completes achievements by reacting to
 * simulation events and to events on the owning Entity. Initialize subscribes every handler and
 * seeds a few stat values. The handlers then push counts into StatsManager, update maxima by
 * reading, comparing and setting, and mark achievements in AchievementManager. The extension also
 * keeps kill, pickup and pray history lists and a run timer that Process advances. OnGameOver
 * writes the final gold stat, then drops the named handlers; Shutdown clears the histories, and
 * Destroy unsubscribes the simulation handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class StatsExt : Extension
	{
		/// <summary>
		/// Seconds accumulated by Process from Time.deltaTime; SetTimer overwrites it, and later
		/// frames keep adding to the new value.
		/// </summary>
		public float Timer { get; private set; }

		/// <summary>
		/// Filled by OnKills only for killees whose data has TrackKills, and by AddToKillHistory;
		/// the constructor capacities only presize the lists, which grow past them.
		/// </summary>
		public List<EntityData> KillHistory { get; private set; } = new List<EntityData>( 32 );
		/// <summary>
		/// Receives picked-up item data from OnPicksUp and also prayer blessings from OnPrays.
		/// </summary>
		public List<ItemData> PickupHistory { get; private set; } = new List<ItemData>( 32 );
		/// <summary>
		/// Only AddToPrayHistory adds to this list.
		/// </summary>
		public List<ItemData> PrayHistory { get; private set; } = new List<ItemData>( 8 );

		[ Header("Autogrant") ]
		[ SerializeField ] StatData stat_summon_count = null;

		[ Header("Stats") ]
		[ SerializeField ] StatData stat_kill_pilfer = null;
		[ SerializeField ] StatData stat_pilfered = null;
		[ SerializeField ] StatData stat_kill_sign = null;
		[ SerializeField ] StatData stat_kill_hoarding_pilfer = null;
		[ SerializeField ] StatData stat_spend_gold = null;
		/// <summary>
		/// The max_* stats (bomb, key, popcorn) hold running maxima and are raised only when a
		/// larger value is seen.
		/// </summary>
		[ SerializeField ] StatData stat_max_bomb = null;
		[ SerializeField ] StatData stat_max_key = null;
		[ SerializeField ] StatData stat_secret = null;
		[ SerializeField ] StatData stat_hidden = null;
		[ SerializeField ] StatData stat_max_popcorn = null;
		[ SerializeField ] StatData stat_run_health = null;
		[ SerializeField ] StatData stat_damage_taken = null;
		[ SerializeField ] StatData stat_damage_dealt = null;
		[ SerializeField ] StatData stat_hp_healed = null;
		[ SerializeField ] StatData stat_enemies_killed = null;
		[ SerializeField ] StatData stat_bombs_placed = null;
		[ SerializeField ] StatData stat_keys_used = null;
		[ SerializeField ] StatData stat_gold_collected = null;
		[ SerializeField ] StatData stat_gold_lost = null;
		[ SerializeField ] StatData stat_cursed = null;
		[ SerializeField ] StatData stat_blessed = null;
		[ SerializeField ] StatData stat_falls = null;
		/// <summary>
		/// Must still be equipped when the game ends for ach_elixir to complete.
		/// </summary>
		[ SerializeField ] ItemData m_elixir = null;

		[ Header("Achievements") ]
		[ SerializeField ] AchievementData ach_elixir = null;
		[ SerializeField ] AchievementData ach_popcorn_heist = null;
		[ SerializeField ] AchievementData ach_shopception = null;
		[ SerializeField ] AchievementData ach_same_potion = null;
		[ SerializeField ] AchievementData ach_stacked_curses = null;
		[ SerializeField ] AchievementData ach_skip_boss_1 = null;
		[ SerializeField ] AchievementData ach_skip_boss_2 = null;
		[ SerializeField ] AchievementData ach_all_bosses = null;
		[ SerializeField ] AchievementData ach_pilfers_gift = null;
		/// <summary>
		/// m_pilfersGift and m_masamune are checked for prior discovery in Initialize and again on
		/// pickup.
		/// </summary>
		[ SerializeField ] ItemData m_pilfersGift = null;
		[ SerializeField ] AchievementData ach_masamune = null;
		[ SerializeField ] ItemData m_masamune = null;

		/// <summary>
		/// Counts consecutive upward moves into the room named "UndergroundLarge"; any other room
		/// change resets it to 0.
		/// </summary>
		int mShopceptionDepth = 0;

		///
		/// Events
		/// 
		public override void Initialize()
		{
			Game.Instance.Simulation.RegisterEvent( SimulationEvent.EventType.GameOver, OnGameOver );
			Game.Instance.Simulation.RegisterEvent( SimulationEvent.EventType.EncounterBegin, OnEncounterBegin );
			Game.Instance.Simulation.RegisterEvent( SimulationEvent.EventType.EntitySpawned, OnEntitySpawned );
			Game.Instance.Simulation.RegisterEvent( SimulationEvent.EventType.ZoneLoadEnd, OnZoneLoadEnd );
			Game.Instance.Simulation.RegisterEvent( SimulationEvent.EventType.RoomChanged, OnRoomChanged );

			Entity.RegisterEvent( EntityEvent.EventType.GainsStatusEffect, OnGainsStatus );
			Entity.RegisterEvent( EntityEvent.EventType.GainsEquipment, OnGainsEquipment );
			Entity.RegisterEvent( EntityEvent.EventType.PicksUp, OnPicksUp );
			Entity.RegisterEvent( EntityEvent.EventType.Prays, OnPrays );
			Entity.RegisterEvent( EntityEvent.EventType.Kills, OnKills );

			// Each lambda casts the event with `as` to the subtype matching its registration, then
			// reads that subtype's fields.
			Entity.RegisterEvent( EntityEvent.EventType.TakesDamage, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.TakesDamage takesDamage = entityEvent as EntityEvent.TakesDamage;
				Game.Instance.StatsManager.IncrementStatValue( stat_damage_taken, takesDamage.DamageAmount );
			} );

			Entity.RegisterEvent( EntityEvent.EventType.DealsDamage, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.DealsDamage dealsDamage = entityEvent as EntityEvent.DealsDamage;
				Game.Instance.StatsManager.IncrementStatValue( stat_damage_dealt, dealsDamage.DamageAmount );
			} );

			Entity.RegisterEvent( EntityEvent.EventType.LosesResource, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.LosesResource losesResource = entityEvent as EntityEvent.LosesResource;
				if( losesResource.ResourceData == GameData.Instance.BombResource )
				{
					// The amount is negated, so a loss reported as -2 adds 2 to the count.
					Game.Instance.StatsManager.IncrementStatValue( stat_bombs_placed, -losesResource.Amount );
				}
				if( losesResource.ResourceData == GameData.Instance.KeyResource )
				{
					Game.Instance.StatsManager.IncrementStatValue( stat_keys_used, -losesResource.Amount );
				}
			} );

			Entity.RegisterEvent( EntityEvent.EventType.GoldStolen, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.GoldStolen goldStolen = entityEvent as EntityEvent.GoldStolen;
				// Only ItemData sources count, and the item's UserData is the amount added to
				// stat_pilfered.
				if( goldStolen.Data is ItemData )
				{
					ItemData itemData = goldStolen.Data as ItemData;
					Game.Instance.StatsManager.IncrementStatValue( stat_pilfered, itemData.UserData );
				}
			} );

			Entity.RegisterEvent( EntityEvent.EventType.Falls, ( Entity target, EntityEvent entityEvent ) =>
			{
				Game.Instance.StatsManager.IncrementStatValue( stat_falls, 1 );
			} );

			// Registered alongside OnKills; this handler updates stats while OnKills updates
			// history and discovery.
			Entity.RegisterEvent( EntityEvent.EventType.Kills, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.Kills kills = entityEvent as EntityEvent.Kills;
				// Tags are checked independently, so a killee tagged both "hoarding_pilfer" and
				// "pilfer" can count toward both stats.
				if( kills.Killee.HasTag( "sign" ) )
				{
					Game.Instance.StatsManager.IncrementStatValue( stat_kill_sign, 1 );
				}
				if( kills.Killee.HasTag( "hoarding_pilfer" ) )
				{
					Game.Instance.StatsManager.IncrementStatValue( stat_kill_hoarding_pilfer, 1 );
				}
				// A pilfer counts only if it has a CarryExt and IsCarrying is true at the moment
				// it dies.
				if( kills.Killee.HasTag( "pilfer" ) )
				{
					CarryExt carryExt = kills.Killee.GetExtension<CarryExt>();
					if( carryExt != null && carryExt.IsCarrying )
					{
						Game.Instance.StatsManager.IncrementStatValue( stat_kill_pilfer, 1 );
					}
				}
				// Hostility is judged between this extension's Entity and the killee, not the
				// event target.
				if( Game.Instance.AllianceManager.GetAlliance( Entity, kills.Killee ) == AllianceManager.Alliance.Hostile )
				{
					Game.Instance.StatsManager.IncrementStatValue( stat_enemies_killed, 1 );
				}
				// Each of the four boss tags bumps the persistent boss_kill_count; the achievement
				// fires only when the returned count equals exactly 4, so the step from 3 to 4
				// completes it and later kills (5, 6) do not repeat it.
				if( kills.Killee.HasTag( "selt" ) || kills.Killee.HasTag( "mortar") || kills.Killee.HasTag( "shadowlord" ) || kills.Killee.HasTag( "ponzu" ) )
				{
					int killCount = GameData.Instance.IncrementUpgradeValue( Upgrade.boss_kill_count, 1 );
					if( killCount == 4 )
					{
						Game.Instance.AchievementManager.SetCompleted( ach_all_bosses, true );
					}
				}
			} );

			Entity.RegisterEvent( EntityEvent.EventType.ResourceChange, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.ResourceChange resourceChange = entityEvent as EntityEvent.ResourceChange;
				// Only positive gold deltas count as collected. The chain is else-if, so a change
				// in any one resource runs a single branch.
				if( resourceChange.ResourceData == GameData.Instance.GoldResource && resourceChange.Delta > 0 )
				{
					Game.Instance.StatsManager.IncrementStatValue( stat_gold_collected, resourceChange.Delta );
				}
				else if( resourceChange.ResourceData == GameData.Instance.BombResource )
				{
					int bombTotal = resourceChange.Total;
					// The maximum moves only when GetStatValue succeeds and the new total is
					// larger: with a stored max of 3, a total of 5 sets 5, and a total of 2 leaves
					// it.
					if( Game.Instance.StatsManager.GetStatValue( stat_max_bomb, out int maxBomb ) )
					{
						if( bombTotal > maxBomb )
						{
							Game.Instance.StatsManager.SetStatValue( stat_max_bomb, bombTotal );
						}
					}
				}
				else if( resourceChange.ResourceData == GameData.Instance.KeyResource )
				{
					int keyTotal = resourceChange.Total;
					if( Game.Instance.StatsManager.GetStatValue( stat_max_key, out int maxKey ) )
					{
						if( keyTotal > maxKey )
						{
							Game.Instance.StatsManager.SetStatValue( stat_max_key, keyTotal );
						}
					}
				}
			} );

			// Reset at each Initialize, so food healing is counted per run, while stat_hp_healed
			// keeps accumulating.
			Game.Instance.StatsManager.SetStatValue( stat_run_health, 0 );
			Entity.RegisterEvent( EntityEvent.EventType.Healed, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.Healed healed = entityEvent as EntityEvent.Healed;
				// Food heals count toward both stat_run_health and stat_hp_healed.
				if( healed.Source.HasTag( "food" ) )
				{
					Game.Instance.StatsManager.IncrementStatValue( stat_run_health, healed.HealAmount );
				}
				Game.Instance.StatsManager.IncrementStatValue( stat_hp_healed, healed.HealAmount );
			} );

			Entity.RegisterEvent( EntityEvent.EventType.GainsStatusEffect, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.GainsStatusEffect gainsStatus = entityEvent as EntityEvent.GainsStatusEffect;
				StatusEffectExt statusExt = gainsStatus.StatusEffect.GetExtension<StatusEffectExt>();
				// Each curse on this Entity adds its Level, but at least 1. Curses at levels 0, 2
				// and 3 give 1 + 2 + 3 = 6, which reaches the threshold.
				if( statusExt.IsCurse )
				{
					Game.Instance.StatsManager.IncrementStatValue( stat_cursed, 1 );
					HealthExt healthExt = Entity.GetExtension<HealthExt>();
					int curseLevel = 0;
					foreach( StatusEffectExt status in healthExt.StatusEffects )
					{
						if( status.IsCurse )
						{
							curseLevel += Math.Max( 1, status.Level );
						}
					}
					if( curseLevel >= 6 )
					{
						Game.Instance.AchievementManager.SetCompleted( ach_stacked_curses, true );
					}
				}
				else if( statusExt.IsBlessing )
				{
					Game.Instance.StatsManager.IncrementStatValue( stat_blessed, 1 );
				}
			} );
			
			Entity.RegisterEvent( EntityEvent.EventType.GainsEquipment, ( Entity target, EntityEvent entityEvent ) =>
			{
				EntityEvent.GainsEquipment gainsEquipment = entityEvent as EntityEvent.GainsEquipment;
				EquipmentExt equipmentExt = gainsEquipment.Equipment.GetExtension<EquipmentExt>();
				// Counts equipment slots holding an equipment whose Entity Guid equals the gained
				// equipment's Guid; the third match completes the achievement and ends the loop.
				if( equipmentExt != null && equipmentExt.IsPotion )
				{
					int count = 0;
					InventoryExt inventoryExt = Entity.GetExtension<InventoryExt>();
					foreach( InventoryExt.EquipmentSlot slot in inventoryExt.EquipmentSlots )
					{
						if( slot.equipment != null && slot.equipment.Entity.Guid == gainsEquipment.Equipment.Guid )
						{
							if( ++count == 3 )
							{
								Game.Instance.AchievementManager.SetCompleted( ach_same_potion, true );
								break;
							}
						}
					}
				}
			} );

			// Grants these achievements at start from discoveries already recorded, without
			// needing a new pickup.
			if( GameData.Instance.IsDiscovered( m_pilfersGift ) )
				Game.Instance.AchievementManager.SetCompleted( ach_pilfers_gift, true );
			if( GameData.Instance.IsDiscovered( m_masamune ) )
				Game.Instance.AchievementManager.SetCompleted( ach_masamune, true );

			// Autogrants
			int summonCount = GameData.Instance.GetUpgradeValue( Upgrade.max_summon_count );
			// The autogrant mirrors the upgrade value into the stat each time the extension
			// initializes.
			Game.Instance.StatsManager.SetStatValue( stat_summon_count, summonCount );
		}
		
		void OnGameOver( SimulationEvent simEvent )
		{
			// The gold-lost stat grows by collected minus retained: 120 collected and 45 retained
			// adds 75.
			int goldCollected = GameData.Instance.GetUpgradeValue( Upgrade.gold_collected );
			int goldRetained = GameData.Instance.GetUpgradeValue( Upgrade.gold_retained );
			Game.Instance.StatsManager.IncrementStatValue( stat_gold_lost, goldCollected - goldRetained );

			InventoryExt inventoryExt = Entity.GetExtension<InventoryExt>();
			// The elixir achievement depends on inventory contents at game over, not on ever
			// having held the item.
			if( inventoryExt.GetEquipment( m_elixir ) != null )
			{
				Game.Instance.AchievementManager.SetCompleted( ach_elixir, true );
			}

			// After the final stats are written, these named entity handlers and the simulation
			// handlers are removed so that nothing more is counted for this run.
			Entity.UnregisterEvent( EntityEvent.EventType.GainsStatusEffect, OnGainsStatus );
			Entity.UnregisterEvent( EntityEvent.EventType.GainsEquipment, OnGainsEquipment );
			Entity.UnregisterEvent( EntityEvent.EventType.PicksUp, OnPicksUp );
			Entity.UnregisterEvent( EntityEvent.EventType.Kills, OnKills );
			UnregisterEvents();
		}

		void OnEncounterBegin( SimulationEvent simEvent )
		{
			SimulationEvent.EncounterBegin encounterEvent = simEvent as SimulationEvent.EncounterBegin;
			// Secret and Hidden doors feed separate counters; other door types are ignored.
			if( encounterEvent.Encounter.DoorType == DoorExt.DoorType.Secret )
			{
				Game.Instance.StatsManager.IncrementStatValue( stat_secret, 1 );
			}
			else if( encounterEvent.Encounter.DoorType == DoorExt.DoorType.Hidden )
			{
				Game.Instance.StatsManager.IncrementStatValue( stat_hidden, 1 );
			}
		}

		void OnEntitySpawned( SimulationEvent simEvent )
		{
			SimulationEvent.EntitySpawned entitySpawned = simEvent as SimulationEvent.EntitySpawned;
			// Enemies are discovered when they spawn, before any kill.
			if( entitySpawned.Target.Data is EnemyData )
			{
				GameData.Instance.Discover( entitySpawned.Target.Data );
			}

			// Any spawned entity with an ItemExt has its Generation compared against the stored
			// maximum, in the same way as the bomb and key maxima.
			ItemExt itemExt = entitySpawned.Target.GetExtension<ItemExt>();
			if( itemExt != null )
			{
				int generation = itemExt.Generation;
				if( Game.Instance.StatsManager.GetStatValue( stat_max_popcorn, out int maxGeneration ) )
				{
					if( generation > maxGeneration )
					{
						Game.Instance.StatsManager.SetStatValue( stat_max_popcorn, generation );
					}
				}
			}
		}

		void OnZoneLoadEnd( SimulationEvent simEvent )
		{
			SimulationEvent.ZoneLoadEnd zoneLoadEnd = simEvent as SimulationEvent.ZoneLoadEnd;
			int zone = zoneLoadEnd.Zone.Data.ZoneNumber;
			// Reaching zone 2 while sandworm_defeated is still 0 completes the first skip
			// achievement; zone 3 with stonelord_defeated at 0 completes the second.
			if( zone == 2 && GameData.Instance.GetUpgradeValue( Upgrade.sandworm_defeated ) == 0 )
			{
				Game.Instance.AchievementManager.SetCompleted( ach_skip_boss_1, true );
			}
			if( zone == 3 && GameData.Instance.GetUpgradeValue( Upgrade.stonelord_defeated ) == 0 )
			{
				Game.Instance.AchievementManager.SetCompleted( ach_skip_boss_2, true );
			}
		}

		void OnRoomChanged( SimulationEvent simEvent )
		{
			SimulationEvent.RoomChanged roomChanged = simEvent as SimulationEvent.RoomChanged;
			// Moving Up, Up, Up gives depths 1, 2, 3, and the third completes the achievement. Up,
			// Up, then another move, then Up resets to 0 and ends at 1. A fourth consecutive move
			// reaches 4 and does not fire again.
			if( roomChanged.Room.name == "UndergroundLarge" && roomChanged.Direction == Direction.Up )
			{
				if( ++mShopceptionDepth == 3 )
				{
					Game.Instance.AchievementManager.SetCompleted( ach_shopception, true );
				}
			}
			else
			{
				mShopceptionDepth = 0;
			}
		}

		public override void Shutdown()
		{
			// Clears only the histories; Timer keeps its value.
			ClearHistory();
		}

		public override void Destroy()
		{
			// Removes only the five simulation handlers listed in UnregisterEvents.
			UnregisterEvents();
		}

		public override void Process()
		{
			// Advanced by the frame delta on each Process call.
			Timer += Time.deltaTime;
		}

		void OnGainsStatus( Entity target, EntityEvent entityEvent )
		{
			EntityEvent.GainsStatusEffect gainsStatus = entityEvent as EntityEvent.GainsStatusEffect;
			// Discovery is skipped when the status effect carries no data.
			if( gainsStatus.StatusEffect.Data != null )
			{
				GameData.Instance.Discover( gainsStatus.StatusEffect.Data );
			}
		}

		void OnGainsEquipment( Entity target, EntityEvent entityEvent )
		{
			EntityEvent.GainsEquipment gainsEquipment = entityEvent as EntityEvent.GainsEquipment;
			if( gainsEquipment.Equipment.Data != null )
			{
				GameData.Instance.Discover( gainsEquipment.Equipment.Data );
			}
		}

		void OnPicksUp( Entity target, EntityEvent entityEvent )
		{
			EntityEvent.PicksUp picksUp = entityEvent as EntityEvent.PicksUp;
			if( picksUp.Pickee != null ) 
			{
				// The "stolen" tag alone completes the heist achievement, before and independent
				// of the item data checks.
				if( picksUp.Pickee.HasTag( "stolen" ) )
				{
					Game.Instance.AchievementManager.SetCompleted( ach_popcorn_heist, true );
				}

				ItemExt itemExt = picksUp.Pickee.GetExtension<ItemExt>();
				if( itemExt != null && itemExt.Data != null )
				{
					AddToPickupHistory( itemExt.Data );
					// Discover is evaluated first, so it runs for every picked-up item; the gift
					// achievement completes only when Discover returns true and the item is
					// m_pilfersGift.
					if( GameData.Instance.Discover( itemExt.Data ) && itemExt.Data == m_pilfersGift )
					{
						Game.Instance.AchievementManager.SetCompleted( ach_pilfers_gift, true );
					}

					// Artifacts and upgrades are left out of the gold-spent tally. For other
					// non-free items, each cost entry is matched against the gold resource by guid
					// and its Amount is added.
					if( ( itemExt.Data.Hint & ( ItemData.ItemHint.Artifact | ItemData.ItemHint.Upgrade ) ) == 0 )
					{
						CostExt costExt = picksUp.Pickee.GetExtension<CostExt>();
						if( costExt != null && !costExt.IsFree )
						{
							foreach( ResourceManager.Resource resource in costExt.Costs )
							{
								if( resource.Data.guid == GameData.Instance.GoldResource.guid )
								{
									Game.Instance.StatsManager.IncrementStatValue( stat_spend_gold, resource.Amount );
								}
							}
						}
					}
				}
			}
		}

		void OnPrays( Entity target, EntityEvent entityEvent )
		{
			EntityEvent.Prays prays = entityEvent as EntityEvent.Prays;
			// The blessing is added to PickupHistory and marked discovered.
			AddToPickupHistory( prays.Blessing );
			GameData.Instance.Discover( prays.Blessing );
		}

		void OnKills( Entity target, EntityEvent entityEvent )
		{
			EntityEvent.Kills kills = entityEvent as EntityEvent.Kills;
			// The null checks guard the TrackKills gate, and only tracked kills are recorded and
			// discovered.
			if( kills.Killee != null && kills.Killee.Data != null && kills.Killee.Data.TrackKills )
			{
				KillHistory.Add( kills.Killee.Data );
				GameData.Instance.Discover( kills.Killee.Data );
			}
		}

		void UnregisterEvents()
		{
			// Removes the same five simulation handlers that Initialize registered.
			Game.Instance.Simulation.UnregisterEvent( SimulationEvent.EventType.GameOver, OnGameOver );
			Game.Instance.Simulation.UnregisterEvent( SimulationEvent.EventType.EncounterBegin, OnEncounterBegin );
			Game.Instance.Simulation.UnregisterEvent( SimulationEvent.EventType.EntitySpawned, OnEntitySpawned );
			Game.Instance.Simulation.UnregisterEvent( SimulationEvent.EventType.ZoneLoadEnd, OnZoneLoadEnd );
			Game.Instance.Simulation.UnregisterEvent( SimulationEvent.EventType.RoomChanged, OnRoomChanged );
		}

		public void SetTimer( float time )
		{
			Timer = time;
		}

		/// <summary>
		/// Unlike OnKills, this adds the data without checking TrackKills.
		/// </summary>
		public void AddToKillHistory( EntityData entityData )
		{
			KillHistory.Add( entityData );
		}

		public void AddToPickupHistory( ItemData itemData )
		{
			PickupHistory.Add( itemData );
		}

		public void AddToPrayHistory( ItemData itemData )
		{
			PrayHistory.Add( itemData );
		}

		public void ClearHistory()
		{
			// Empties all three histories; List.Clear keeps the allocated capacity.
			KillHistory.Clear();
			PickupHistory.Clear();
			PrayHistory.Clear();
		}
	}
}
