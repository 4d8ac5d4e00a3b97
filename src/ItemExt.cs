/*
 * Gives an entity its item data and keeps the item's tags, rarity indicators, icon and label in
 * step with that data. It also handles rerolling, pickup and the first landing. Data for a new
 * item reaches it through the static sSpawnData and sRerollTable. ScatterItem opens an
 * ItemDataScope around SpawnEntity, PreSetup copies the values into the instance, and
 * DetermineData clears them during Setup. When neither the inspector nor a scope supplies data,
 * Setup draws an item from the weighted loot tables. SetData is the one path that swaps data, and
 * it removes the old tags before adding the new ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Landetor
{
	public class ItemExt : Extension
	{
		//=============================================================================

		// Types
		
		public struct ItemDataScope : IDisposable
		{
			/// <summary>
			/// The constructor writes the statics that PreSetup reads, so the scope must be open
			/// while the entity is set up. Scopes are not stacked: opening one overwrites the
			/// values, and disposing any scope clears them.
			/// </summary>
			public ItemDataScope( ItemData data, LootTableData rerollTable = null )
			{
				sSpawnData = data;
				sRerollTable = rerollTable;
			}
			//-------------------------------------------------------------------------
			public void Dispose()
			{
				sSpawnData = null;
				sRerollTable = null;
			}
		}

		//=============================================================================

		// Serialized Fields

		[Restorable, SerializeField]		protected bool m_pickable = true;
		[Restorable, SerializeField]		protected bool m_rerollable = true;

		[Restorable, EnumFlags, SerializeField]  protected ItemData.ItemHint m_hint;

		[Restorable, SerializeField]		protected string m_landsEvent = "item_lands";

		//=============================================================================

		// Inspector Assigned
		
		[Header( "Data Source" )]
		[SerializeField]	protected ItemData m_data;
		[SerializeField]	protected TMPro.TextMeshPro m_text;
		[SerializeField]	protected GameObject m_textContainer;
		[SerializeField]	protected SpriteRenderer m_icon;
		[SerializeField]    protected GameObject m_rareIndicator;
        [SerializeField]    protected GameObject m_legendaryIndicator;
		[SerializeField]	protected ItemExt m_exclude;
		[SerializeField]	protected List<WeightedLootTableData>	m_weightedLootTables;
		
		//=============================================================================

		// Restorable Fields
		
		[Restorable]		private LootTableData mRerollTable;
		[Restorable]		private bool mFiredLandsEvent;

		//=============================================================================

		// Static Functions
		
		public static Entity ScatterItem( Entity template, ItemData data, Vector3 position )
		{
			// The spawn runs inside the scope so the new item's setup can pick the data up from
			// the statics.
			using ( var s = new ItemDataScope( data ) )
			{
				// The item is spawned one unit above the given point.
				Entity e = Game.Instance.Simulation.SpawnEntity( template, position + Vector3.up,
					Quaternion.identity );

				MoverExt m = e.GetExtension<MoverExt>();
				if ( m != null )
				{
					// The scatter draws come from the Default random stream.
					using ( new Rand.Scope( Rand.StateType.Default ) )
					{
						// The normalized random vector gives a direction only. Its x is scaled by
						// 2 to 6 and its z by 2 to 4, so scatter (0.6, 0.8) with picks 4 and 3
						// gives (2.4, 0, 2.4). That offset is in the entity's local space until
						// LocalToWorldPoint converts it.
						Vector2 scatter = Rand.InsideUnitCircle.normalized;
						Vector3 delta = new Vector3(
							scatter.x * Rand.Range( 2.0f, 6.0f ),
							0.0f,
							scatter.y * Rand.Range( 2.0f, 4.0f ) );

						position = e.transform.LocalToWorldPoint( delta );
						// The target is snapped to the nearest walkable point for the item's agent
						// type before the launch.
						position = Simulation.GetNearestWalkablePosition( position, e.AgentTypeID );
						m.Launch( position, Rand.Range( 4, 5 ), 75.0f, false );
					}
				}
				return e;
			}
		}

		/// <summary>
		/// Setup copies this value into each item's Generation, so changing it only affects items
		/// set up afterwards.
		/// </summary>
		public static int sGeneration = 0;
		protected static ItemData sSpawnData;
		protected static LootTableData sRerollTable;

		//=============================================================================

		// Properties

		[BehaviorProperty]	public bool Pickable	{ get { return m_pickable; } set { m_pickable = value; } }
		
		public ItemData.ItemHint Hint { get { return m_hint; } }

		public ItemData Data { get { return m_data; } }

		[BehaviorProperty]	public bool IsResource	 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Resource ) != 0 ); } }
		[BehaviorProperty]	public bool IsFood		 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Health ) != 0 ); } }
		[BehaviorProperty]	public bool IsKey		 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Key ) != 0 ); } }
		[BehaviorProperty]	public bool IsBomb		 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Bomb ) != 0 ); } }
		[BehaviorProperty]	public bool IsBasicItem  { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Basic ) != 0 ); } }
		[BehaviorProperty]	public bool IsRelic		 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Relic ) != 0 ); } }
		[BehaviorProperty]	public bool IsPotion	 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Potion ) != 0 ); } }
		[BehaviorProperty]	public bool IsArmorShard { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.ArmorShard ) != 0 ); } }
		[BehaviorProperty]	public bool IsTalisman	 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Talisman ) != 0 ); } }
		[BehaviorProperty]	public bool IsArtifact	 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Artifact ) != 0 ); } }
		[BehaviorProperty]	public bool IsUpgrade	 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Upgrade ) != 0 ); } }
		[BehaviorProperty]	public bool IsBlessing   { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Blessing ) != 0 ); } }
		[BehaviorProperty]	public bool IsCurse      { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Curse ) != 0 ); } }
		/// <summary>
		/// IsMinor inverts the usual test: it is true when the Major flag is absent. Like the other
		/// flags, it is false when there is no data.
		/// </summary>
		[BehaviorProperty]  public bool IsMinor		 { get { return m_data != null && ( ( m_data.Hint & ItemData.ItemHint.Major ) == 0 ); } }

        [BehaviorProperty]  public bool IsLegendary { get { return m_data != null && (m_data.Rarity == EntityData.RarityType.Legendary); } }

		public int Generation { get; set; }

		//=============================================================================

		// Extension Functions
		
		public override void Initialize()
		{
			Entity.RegisterEvent( EntityEvent.EventType.Lands, OnLands );
		}
		//-------------------------------------------------------------------------	
		public override void PreSetup()
		{
			// Inspector data takes precedence over scoped spawn data. The reroll table always
			// comes from the scope and is null when the item was spawned without one.
			m_data = m_data != null ? m_data : sSpawnData;
			mRerollTable = sRerollTable;
		}
		//-------------------------------------------------------------------------	
		public override void Setup()
		{
			Generation = sGeneration;

			DetermineData( m_weightedLootTables );
		}
		//-------------------------------------------------------------------------	
		public override void Shutdown()
		{
			// Only the reference is cleared here; tags added from the data stay on the entity.
			m_data = null;
		}

		//=============================================================================

		// Functions

		public bool Reroll( LootTableData table )
		{
			// A reroll needs two things: either no data or data marked Rerollable, and the
			// instance's own m_rerollable flag.
			if ( m_data == null || m_data.Rerollable )
			{
				if ( m_rerollable )
				{
					// The table is chosen in this order: the argument, then the table remembered
					// from the scope or from loot-table selection, then the table GameData maps to
					// the current data. If none is found, nothing changes and false is returned.
					LootTableData lt = table ?? mRerollTable ?? GameData.Instance.GetLootTable( m_data );
					if ( lt != null )
					{
						// Only items whose CanDrop passes are candidates. Whatever GetItem returns
						// goes straight to SetData, so true means a table was consulted, not that
						// the item changed.
						ItemData newItem = lt.GetItem( item =>
						{
							ItemData.DropResult drop;
							return item.CanDrop( out drop );
						} );

						RemoveTags();
						SetData( newItem );

						return true;
					}
				}
			}
			return false;
		}
		//-------------------------------------------------------------------------	
		public virtual bool Pickup( Entity picker, bool purchase, string slot )
		{
			// A non-pickable item returns false and fires no events.
			if ( m_pickable )
			{
				CostExt cost = Entity.GetExtension<CostExt>();
				if ( cost != null )
				{
					// A priced potion needs a picker with an InventoryExt and at least one potion
					// slot. Items without a CostExt skip this check.
					if ( IsPotion )
					{
						InventoryExt inventory = picker.GetExtension<InventoryExt>();
						if ( inventory == null || inventory.PotionSlotCount <= 0 )
							return false;
					}

					// A purchase must succeed in charging the picker. A pickup that is not a
					// purchase only goes through when the cost is free. Items without a CostExt
					// are taken without either check.
					if ( ( purchase && !cost.Charge( picker ) ) || ( !purchase && !cost.IsFree ) )
						return false;
				}

				// Both sides are told: the picker gets PicksUp with this item's data, and the item
				// gets PickedUp with the picker and slot.
				picker.FireEvent( new EntityEvent.PicksUp( Entity.Position, Entity, m_data ) );
				Entity.FireEvent( new EntityEvent.PickedUp( Entity.Position, picker, slot ) );

				return true;
			}
			return false;
		}
		//-------------------------------------------------------------------------	
		public void SetData( ItemData data )
		{
			// The old tags must come off before m_data is replaced, because RemoveTags reads them
			// from the current data.
			RemoveTags();

			m_data = data;

			// If the entity is not yet initialized, or the data is null, only the reference is
			// stored. No tags, indicators, counts or DataChange event follow.
			if ( Entity.IsInitialized && m_data != null )
			{
				gameObject.name = m_data.name;

				if ( m_rareIndicator != null )
				{
					m_rareIndicator.SetActive( m_data.Rarity == EntityData.RarityType.Rare );
				}
                if ( m_legendaryIndicator != null )
                {
                        m_legendaryIndicator.SetActive( m_data.Rarity == EntityData.RarityType.Legendary );
                }
				AddTags();

				// There are three cases. An unlocked item counts a drop and shows its own icon. A
				// locked, undiscovered item counts a discovery and shows its blueprint's icon.
				// Discovered but locked data only logs an error. All three end in DataChange.
				bool unlocked = m_data.IsUnlocked;

				if ( unlocked )
				{
					m_data.DropCount++;

					if ( m_text != null && m_textContainer != null )
					{
						// Only upgrade data touches the label: it shows UserData and toggles the
						// container by ShowLevel. Other items leave the text as it was.
						UpgradeData upgrade = m_data as UpgradeData;
						if ( upgrade != null )
						{
							m_text.text = string.Format( "{0}", m_data.UserData );
							m_textContainer.SetActive( upgrade.ShowLevel );
						}
					}
					if ( m_icon != null )
					{
						m_icon.sprite = m_data.Icon;
					}
				}
				else if ( m_data.IsDiscovered == false )
				{
					m_data.DiscoverCount++;
					var blueprint = GameData.Instance.GetBlueprintData( m_data );
					if ( blueprint != null )
					{
						// As in the unlocked branch, a prefab may leave the icon renderer unset.
						if ( m_icon != null )
							m_icon.sprite = blueprint.Icon;
					}
					else
					{
						Debug.LogErrorFormat( "Trying to drop a Locked, Undiscovered item {0}, but couldn't find a Blueprint for it!", m_data.name );
					}
				}
				else
				{
					Debug.LogErrorFormat( "Trying to drop an item {0} that's Discovered, but not Unlocked!  How did this happen?!", m_data.name );
				}

				Entity.FireEvent( new EntityEvent.DataChange( Entity.Position ) );
			}
		}
		//-------------------------------------------------------------------------	
		private void DetermineData( List<WeightedLootTableData> lootTable )
		{
			// Spawn data is used only when there is no inspector data, the same choice PreSetup
			// already made.
			var data = m_data != null ? m_data : sSpawnData;
			if ( data == null && lootTable.Count > 0 )
			{
				// Selection uses the Table random stream. The filter drops items that cannot drop
				// and the item m_exclude currently holds. The out parameter records the chosen
				// table in mRerollTable for later calls to Reroll.
				using ( new Rand.Scope( Rand.StateType.Table ) )
				{
					data = LootTableData.GetCombinedWeightedItemData( lootTable, item =>
					{
						ItemData.DropResult drop;
						return item.CanDrop( out drop )
								&& ( m_exclude == null || m_exclude.Data != item )
						;
					}, out mRerollTable );
				}
			}

			SetData( data );

			// The statics are cleared here so an entity spawned later, outside any scope, does not
			// inherit this item's data.
			sSpawnData = null;
			sRerollTable = null;
		}
		//-------------------------------------------------------------------------	
		protected virtual void AddTags()
		{
			if ( m_data != null )
			{
				foreach ( Tag tag in m_data.Tags )
					Entity.AddTag( tag );
			}
		}
		//-------------------------------------------------------------------------	
		protected virtual void RemoveTags()
		{
			if ( m_data != null )
			{
				foreach ( Tag tag in m_data.Tags )
					Entity.RemoveTag( tag );
			}
		}

		//=============================================================================

		// Event Handlers

		private void OnLands( Entity target, EntityEvent entityEvent )
		{
			AudioExt audio = Entity.GetExtension<AudioExt>();
			if ( audio != null && m_data != null )
			{
				audio.PlayOneShot( m_data.Audio );
			}

			// Audio plays on every landing, but the custom simulation event fires once per item.
			// The flag is restorable, so a restored item does not fire it again. An empty event
			// name still sets the flag, without firing anything.
			if ( mFiredLandsEvent == false )
			{
				mFiredLandsEvent = true;

				if ( string.IsNullOrEmpty( m_landsEvent ) == false )
				{
					Game.Instance.Simulation.FireEvent(
						new SimulationEvent.Custom( m_landsEvent, Entity, Entity ) );
				}
			}
		}
	}
}
