/*
 * Rolls serialized spawn tables to create set pieces and entities at positions from a grid. The
 * parameterless Spawn finds a Grid, passes a chance roll, then runs every plain SpawnTable and
 * then one table picked by weight from the weighted list. Each SpawnTable draws a unit count and
 * rolls a SpawnData for every unit. The Spawner's pre-spawn callback asks the grid for a position
 * and parent. Its post-spawn callback merges the new object's grid into the spawner's grid,
 * offsets the object and links it. SpawnData builds the object itself, or for ExternalTable
 * replays the zone's loot container tables with fixed callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace Landetor
{
	[ExecuteInEditMode]
	public class Spawner : MonoBehaviour
	{
		[Serializable]
		public class SpawnTable
		{
			/// <summary>
			/// Returning false skips that unit; otherwise the callback supplies the world position
			/// and parent used for the spawn.
			/// </summary>
			public delegate bool PreSpawnCallback(SpawnData spawnData, out Vector3 position, out Transform parent);

			public delegate void PostSpawnCallback(Spawnable spawnable);

			public bool enabled = true;
			public bool percent;
			public List<SpawnData> spawnDatas = new List<SpawnData>();
			public int min;
			public int max;

			/// <summary>
			/// Static scratch list shared by every table, cleared before each SpawnData.Spawn; the
			/// collected results are not read here.
			/// </summary>
			private static List<Spawnable> sTempSpawnables = new List<Spawnable>();

			/// <summary>
			/// Every unit rolls its own SpawnData, so one table can spawn a mix. The post callback
			/// is stored on the chosen data before anything else, because SpawnData.Spawn invokes
			/// it without a null check.
			/// </summary>
			public void Spawn(PreSpawnCallback preSpawnCallback, PostSpawnCallback postSpawnCallback, Entity owner)
			{
				if (enabled)
				{
					int count = Rand.Range(min, max + 1);
					for (int i = 0; i < count; i++)
					{
						SpawnData weightedSpawnData = GetWeightedSpawnData();
						if (weightedSpawnData != null)
						{
							weightedSpawnData.PostSpawnCallback = postSpawnCallback;
							if (preSpawnCallback(weightedSpawnData, out Vector3 position, out Transform parent))
							{
								sTempSpawnables.Clear();
								weightedSpawnData.Spawn(position, parent, owner, sTempSpawnables);
							}
						}
					}
				}
			}

			/// <summary>
			/// Same flow as Spawn, but waits stagger seconds after each unit that passed the pre
			/// callback; units that roll null or are rejected take no time, and a stagger of zero
			/// or less spawns everything in one frame.
			/// </summary>
			public IEnumerator SpawnCoroutine(PreSpawnCallback preSpawnCallback, PostSpawnCallback postSpawnCallback, Entity owner, float stagger)
			{
				if (enabled)
				{
					int count = Rand.Range(min, max + 1);
					for (int i = 0; i < count; i++)
					{
						SpawnData wsd = GetWeightedSpawnData();
						if (wsd != null)
						{
							wsd.PostSpawnCallback = postSpawnCallback;
							Vector3 position;
							Transform parent;
							if (preSpawnCallback(wsd, out position, out parent))
							{
								sTempSpawnables.Clear();
								wsd.Spawn(position, parent, owner, sTempSpawnables);
								if (stagger > 0f)
								{
									yield return new WaitForSeconds(stagger);
								}
							}
						}
					}
				}
			}

			/// <summary>
			/// Refreshes every entry's adjustedWeight first, then walks the list subtracting
			/// weights from a roll until it reaches zero or below.
			/// </summary>
			private SpawnData GetWeightedSpawnData()
			{
				foreach (SpawnData spawnData in spawnDatas)
				{
					spawnData.adjustedWeight = spawnData.Weight;
					if (spawnData.Type == SpawnData.SpawnType.Spawnable)
					{
						// A Spawnable entry that fails the GameData spawn condition is weighted
						// zero for this roll; other types keep their raw weight.
						spawnData.adjustedWeight = spawnData.Weight * ((!GameData.Instance.CheckSpawnCondition(spawnData.Spawnable)) ? 0 : 1);
					}
				}
				// In percent mode the roll ignores the sum: with weights 20 and 30, rolls 51 to
				// 100 pass every entry and return null, so that unit spawns nothing half the time.
				int roll = Rand.RangeInclusive(1, (!percent) ? spawnDatas.Sum((SpawnData element) => element.adjustedWeight) : 100);
				foreach (SpawnData spawnData in spawnDatas)
				{
					// Example with weights 3, 5, 2 and roll 7: 7-3=4 keeps going, 4-5=-1 returns
					// the second entry.
					roll -= spawnData.adjustedWeight;
					if (roll <= 0)
					{
						return spawnData;
					}
				}
				return null;
			}
		}

		[Serializable]
		public class SpawnData
		{
			public enum SpawnType
			{
				Spawnable,
				Item,
				Blueprint,
				ExternalTable,
				ItemMissile
			}

			public enum DataSourceType
			{
				Data,
				LootTable
			}

			[SerializeField]
			private int weight;
			[SerializeField]
			private SpawnType type;
			[SerializeField]
			[FormerlySerializedAs("entity")]
			private Spawnable spawnable;
			[SerializeField]
			private DataSourceType dataSource;
			[SerializeField]
			private ItemData item;
			[SerializeField]
			private LootTableData lootTable;
			[SerializeField]
			private Transform transform;
			[SerializeField]
			private BehaviorContainer behavior;
			[SerializeField]
			private LootContainer loot;
			[SerializeField]
			private Vector3 offset;
			[SerializeField]
			private string externalLootKey;

			/// <summary>
			/// Rewritten by every weighted roll; not saved.
			/// </summary>
			[NonSerialized]
			public int adjustedWeight;

			public SpawnData()
			{
			}

			/// <summary>
			/// Copies the serialized fields only; adjustedWeight and PostSpawnCallback start at
			/// defaults, and asset references are shared with the source.
			/// </summary>
			public SpawnData(SpawnData spawnData)
			{
				weight = spawnData.weight;
				type = spawnData.type;
				spawnable = spawnData.spawnable;
				dataSource = spawnData.dataSource;
				item = spawnData.item;
				lootTable = spawnData.lootTable;
				transform = spawnData.transform;
				behavior = spawnData.behavior;
				loot = spawnData.loot;
				offset = spawnData.offset;
				externalLootKey = spawnData.externalLootKey;
			}

			public int Weight
			{
				get
				{
					return weight;
				}
				set
				{
					weight = value;
				}
			}

			public SpawnType Type
			{
				get
				{
					return type;
				}
				set
				{
					type = value;
				}
			}

			/// <summary>
			/// The prefab depends on type: Item goes through the Item property, which may roll an
			/// item first, and ExternalTable yields null. The setter writes the field whatever the
			/// type.
			/// </summary>
			public Spawnable Spawnable
			{
				get
				{
					switch (type)
					{
					case SpawnType.Spawnable:
						return spawnable;
					case SpawnType.Item:
						return GameData.Instance.GetItemTemplate(Item);
					case SpawnType.Blueprint:
						return GameData.Instance.BlueprintTemplate;
					case SpawnType.ItemMissile:
						return GameData.Instance.ItemMissileTemplate;
					default:
						return null;
					}
				}
				set
				{
					spawnable = value;
				}
			}

			public DataSourceType DataSource
			{
				get
				{
					return dataSource;
				}
				set
				{
					dataSource = value;
				}
			}

			/// <summary>
			/// Rolls an item lazily when none is stored yet.
			/// </summary>
			public ItemData Item
			{
				get
				{
					DetermineItem();
					return item;
				}
				set
				{
					item = value;
				}
			}

			public LootTableData LootTable
			{
				get
				{
					return lootTable;
				}
				set
				{
					lootTable = value;
				}
			}

			public Transform Transform
			{
				get
				{
					return transform;
				}
				set
				{
					transform = value;
				}
			}

			public BehaviorContainer Behavior
			{
				get
				{
					return behavior;
				}
				set
				{
					behavior = value;
				}
			}

			public LootContainer Loot
			{
				get
				{
					return loot;
				}
				set
				{
					loot = value;
				}
			}

			public Vector3 Offset
			{
				get
				{
					return offset;
				}
				set
				{
					offset = value;
				}
			}

			public SpawnTable.PostSpawnCallback PostSpawnCallback
			{
				get;
				set;
			}

			/// <summary>
			/// Spawns one unit and reports whether results holds anything, so a caller's non-empty
			/// list makes it true even if nothing new spawned.
			/// </summary>
			public bool Spawn(Vector3 position, Transform parent, Entity owner, List<Spawnable> results)
			{
				if (type == SpawnType.ExternalTable)
				{
					// Nested tables get this unit's position and parent, not their own placement.
					SpawnTable.PreSpawnCallback preSpawnCallback = (SpawnData spawnData, out Vector3 pos, out Transform par) =>
					{
						pos = position;
						par = parent;
						return true;
					};
					// Forwards each nested spawn to this data's callback and collects it into the
					// caller's results.
					SpawnTable.PostSpawnCallback postSpawnCallback = (Spawnable spawnable) =>
					{
						PostSpawnCallback(spawnable);
						results.Add(spawnable);
					};
					LootContainer lootContainer = Game.Instance.Simulation.Zone.Data.GetLootContainer(externalLootKey);
					if (lootContainer != null)
					{
						foreach (SpawnTable spawnTable in lootContainer.SpawnTables)
						{
							spawnTable.Spawn(preSpawnCallback, postSpawnCallback, owner);
						}
						WeightedSpawnTable weightedElement;
						if (Rand.GetWeightedElement(lootContainer.WeightedSpawnTables, out weightedElement))
						{
							weightedElement.spawnTable.Spawn(preSpawnCallback, postSpawnCallback, owner);
						}
					}
				}
				else
				{
					// Forced, so a loot-table-backed item is rerolled on every spawn rather than
					// reused.
					DetermineItem(true);
					if (Spawnable is SetPiece)
					{
						// An assigned Transform overrides the passed position; Offset is added in
						// both cases.
						SetPiece setPiece = (SetPiece)UnityEngine.Object.Instantiate(Spawnable, ((!(Transform != null)) ? position : Transform.position) + Offset, Quaternion.identity, parent);
						setPiece.Initialize();
						PostSpawnCallback(setPiece);
						results.Add(setPiece);
					}
					else if (Spawnable is Entity)
					{
						// Item and missile types need the item to be droppable, blueprints need it
						// discoverable; otherwise the unit is abandoned.
						if (Item != null)
						{
							ItemData.DropResult dropResult;
							if (type == SpawnType.Item || type == SpawnType.ItemMissile)
							{
								if (!Item.CanDrop(out dropResult))
								{
									return false;
								}
							}
							ItemData.DiscoverResult discoverResult;
							if (type == SpawnType.Blueprint && !Item.CanDiscover(out discoverResult))
							{
								return false;
							}
						}
						// Plain Spawnable entries need no item; every other type needs one.
						if (Type == SpawnType.Spawnable || Item != null)
						{
							// Spawns inside an ItemExt.ItemDataScope over Item and LootTable,
							// which is disposed after the callback and results update.
							using (new ItemExt.ItemDataScope(Item, LootTable))
							{
								Entity entity = Simulation.Spawn(Spawnable as Entity, ((!(Transform != null)) ? position : Transform.position) + Offset, Quaternion.identity, -1, owner, parent);
								if (entity != null)
								{
									BehaviorExt behaviorExt = entity.GetExtension<BehaviorExt>();
									if (behaviorExt != null && Behavior != null)
									{
										behaviorExt.ExternalBehaviors = Behavior;
									}
									LootExt lootExt = entity.GetExtension<LootExt>();
									if (lootExt != null && Loot != null)
									{
										lootExt.ExternalLoot = Loot;
									}
								}
								PostSpawnCallback(entity);
								results.Add(entity);
							}
						}
					}
				}
				return results.Count > 0;
			}

			/// <summary>
			/// Only item, missile and blueprint types with a LootTable source are rolled;
			/// Data-source items stay as assigned.
			/// </summary>
			private void DetermineItem(bool force = false)
			{
				if (item == null || force)
				{
					if (type == SpawnType.Item || type == SpawnType.ItemMissile)
					{
						if (dataSource == DataSourceType.LootTable)
						{
							// Wraps the table in a one-entry list of weight 1 and keeps only
							// droppable items; the out argument overwrites the lootTable field.
							item = LootTableData.GetCombinedWeightedItemData(new List<WeightedLootTableData>
							{
								new WeightedLootTableData
								{
									weight = 1,
									data = lootTable
								}
							}, delegate(ItemData data)
							{
								ItemData.DropResult dropResult;
								return data.CanDrop(out dropResult);
							}, out lootTable);
						}
					}
					else if (type == SpawnType.Blueprint && dataSource == DataSourceType.LootTable)
					{
						// Same roll for blueprints, filtered by CanDiscover instead.
						item = LootTableData.GetCombinedWeightedItemData(new List<WeightedLootTableData>
						{
							new WeightedLootTableData
							{
								weight = 1,
								data = lootTable
							}
						}, delegate(ItemData data)
						{
							ItemData.DiscoverResult discoverResult;
							return data.CanDiscover(out discoverResult);
						}, out lootTable);
					}
				}
			}

			/// <summary>
			/// ExternalTable entries and LootTable-sourced items always pass; only a missing prefab
			/// or a missing Data-source item fails.
			/// </summary>
			public bool Validate()
			{
				if (type == SpawnType.Spawnable && spawnable == null)
				{
					return false;
				}
				if (type == SpawnType.Item || type == SpawnType.Blueprint || type == SpawnType.ItemMissile)
				{
					if (dataSource == DataSourceType.Data && item == null)
					{
						return false;
					}
				}
				return true;
			}
		}

		[Serializable]
		public class WeightedSpawnTable : IWeighted
		{
			public int weight;
			public SpawnTable spawnTable;

			/// <summary>
			/// A disabled table reports weight zero.
			/// </summary>
			public int Weight
			{
				get
				{
					if (!spawnTable.enabled)
					{
						return 0;
					}
					return weight;
				}
			}
		}

		[SerializeField]
		private List<SpawnTable> m_spawnTables = new List<SpawnTable>();
		[SerializeField]
		private List<WeightedSpawnTable> m_weightedSpawnTables = new List<WeightedSpawnTable>();
		[SerializeField]
		private Vector3 m_offset;
		/// <summary>
		/// Together with m_offset, the per-axis upper bound of a random displacement.
		/// </summary>
		[SerializeField]
		private Vector3 m_maxOffset;
		[SerializeField]
		[Range(0f, 1f)]
		private float m_chanceToSpawn = 1f;
		[SerializeField]
		[Tooltip("Does this Spawner need data from the Master grid?  Or should it only use data found in its local grid?")]
		private bool m_useMasterGridData;
		[SerializeField]
		private Entity m_link;

		/// <summary>
		/// Cached after the first lookup.
		/// </summary>
		private Grid mGrid;

		/// <summary>
		/// Uses this object's Grid, else the first Grid marked Master among itself and its
		/// ancestors, inactive ones included.
		/// </summary>
		public void Spawn()
		{
			if (mGrid == null)
			{
				mGrid = GetComponent<Grid>();
				if (mGrid == null)
				{
					mGrid = Array.Find(gameObject.GetComponentsInParent<Grid>(true), (Grid element) => element.Master);
				}
			}
			SpawnInternal(mGrid);
		}

		private void SpawnInternal(Grid grid)
		{
			if (Rand.Chance(m_chanceToSpawn))
			{
				if (grid == null)
				{
					Debug.LogErrorFormat("Couldn't find Grid for Spawner on GameObject {0}... skipping!", gameObject.name);
					return;
				}
				// Pulls the master grid's data into the local grid before any positions are taken.
				if (m_useMasterGridData)
				{
					Grid masterGrid = Array.Find(gameObject.GetComponentsInParent<Grid>(true), (Grid element) => element.Master);
					grid.Merge(masterGrid);
				}
				// Plain tables all run before the single weighted pick.
				Spawn(m_spawnTables, grid);
				Spawn(m_weightedSpawnTables, grid);
			}
		}

		public void Spawn(List<SpawnTable> spawnTables, Grid grid)
		{
			foreach (SpawnTable spawnTable in spawnTables)
			{
				Spawn(spawnTable, grid);
			}
		}

		public void Spawn(List<WeightedSpawnTable> weightedSpawnTables, Grid grid)
		{
			WeightedSpawnTable weightedElement;
			if (Rand.GetWeightedElement(weightedSpawnTables, out weightedElement))
			{
				Spawn(weightedElement.spawnTable, grid);
			}
		}

		private void Spawn(SpawnTable spawnTable, Grid grid)
		{
			spawnTable.Spawn(delegate(SpawnData spawnData, out Vector3 position, out Transform parent)
			{
				// Parent is the data's Transform when set, else this spawner.
				parent = ((!(spawnData.Transform != null)) ? transform : spawnData.Transform);
				// The prefab's own Grid, or null when the data has no prefab, is passed to
				// GetPosition; false skips the unit.
				return grid.GetPosition((!(spawnData.Spawnable != null)) ? null : spawnData.Spawnable.GetComponent<Grid>(), out position);
			}, delegate(Spawnable spawnable)
			{
				// Merges the spawned object's grid so later lookups see it.
				grid.Merge(spawnable.GetComponent<Grid>());
				if (spawnable is Entity)
				{
					Entity entity = spawnable as Entity;
					// Only entities get the random offset; set pieces keep their grid position.
					spawnable.transform.position += new Vector3(Rand.Range(m_offset.x, m_maxOffset.x), Rand.Range(m_offset.y, m_maxOffset.y), Rand.Range(m_offset.z, m_maxOffset.z));
					// An entity placed above y 0 with a mover jumps upward with a random strength.
					if (spawnable.transform.position.y > 0f)
					{
						MoverExt mover = entity.GetExtension<MoverExt>();
						if (mover != null)
						{
							mover.Jump(Vector3.up * (float)Rand.Range(1, 10), false);
						}
					}
					if (m_link != null)
					{
						entity.Link = m_link;
						m_link.Link = entity;
					}
				}
			}, null);
		}

		/// <summary>
		/// Spawns one prefab directly, without tables or the chance roll; returns null if no
		/// position is found.
		/// </summary>
		public Spawnable Spawn(Spawnable spawnable, Grid grid)
		{
		    if(spawnable == null || !grid.GetPosition(spawnable.GetComponent<Grid>(), out Vector3 position))
		        return null;

		    // Unlike the table path, the offset applies to set pieces as well.
		    position += new Vector3(Rand.Range(m_offset.x, m_maxOffset.x), Rand.Range(m_offset.y, m_maxOffset.y), Rand.Range(m_offset.z, m_maxOffset.z));

		    if(spawnable is SetPiece setPiece)
		    {
		        setPiece = (SetPiece) Instantiate(spawnable, position, Quaternion.identity, transform);
		        setPiece.Initialize();
		        grid.Merge(setPiece.GetComponent<Grid>());
		        return setPiece;
		    }

		    if(!(spawnable is Entity entityPrefab))
		        return null;

		    // Parented to this spawner with no owner.
		    var entity = Simulation.Spawn(entityPrefab, position, Quaternion.identity, -1, null, transform);
		    grid.Merge(entity.GetComponent<Grid>());

		    if(m_link == null)
		        return entity;

		    entity.Link = m_link;
		    m_link.Link = entity;
		    return entity;
		}
	}
}
