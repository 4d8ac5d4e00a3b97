/*
 * Spends m_points on random upgrade levels across five upgrade collections and a bottle count. It
 * then drops one item per chosen upgrade and one bottle per bottle point at the target's position.
 * The points are split inside a Rand.Scope for the Upgrade state, and every drop spawns
 * m_templateOverride inside an ItemDataScope for its ItemData. The task always succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class DropUpgrades : BehaviorDesigner.Runtime.Tasks.Action
	{  
		/// <summary>
		/// One category's tally: max is the highest index allowed, index the level reached so far,
		/// drop whether any point went to it, and a null collection stands for bottles.
		/// </summary>
		private class Data
		{
			public int max;
			public int index;
			public bool drop;
			public DataObjectCollection collection;
		}

		[SerializeField] private int m_maxWeapons = 5;
		[SerializeField] private int m_maxGloves = 5;
		[SerializeField] private int m_maxTunics = 5;
		[SerializeField] private int m_maxRange = 4;
		[SerializeField] private int m_maxBombs = 5;
		[SerializeField] private int m_maxBottles = 3;
		[SerializeField] private int m_points = 20;

		[RequiredField]
		[SerializeField] private SharedEntity m_target;
		
		[SerializeField] private ItemData m_bottle;
		[SerializeField] private Entity m_templateOverride;

		/// <summary>
		/// Entries are cleared and added again on every update, so each run starts from fresh
		/// tallies.
		/// </summary>
		private List<Data> mData = new List<Data>();

		public override TaskStatus OnUpdate()
		{
			mData.Clear();
			// Upgrade maxima are one less than the configured count, so m_maxWeapons of 5 stops
			// the index at 4.
			mData.Add(new Data{max = m_maxWeapons - 1, collection = GameData.Instance.WeaponUpgrades});
			mData.Add(new Data{max = m_maxGloves - 1, collection = GameData.Instance.GloveUpgrades});
			mData.Add(new Data{max = m_maxTunics - 1, collection = GameData.Instance.TunicUpgrades});
			mData.Add(new Data{max = m_maxRange - 1, collection = GameData.Instance.RangeUpgrades});
			mData.Add(new Data{max = m_maxBombs - 1, collection = GameData.Instance.BombUpgrades});

			// Bottles keep the full count, because their index is the number of bottles rather
			// than a collection index.
			mData.Add(new Data{max = m_maxBottles, collection = null});

			using(var scope = new Rand.Scope(Rand.StateType.Upgrade))
			{
				// m_points is a serialized field and is decreased here, so whatever is left
				// carries into later updates of the same task.
				while(m_points > 0)
				{
					// Stops once every category is full, since no point could be spent anywhere.
					if(!mData.Any(d => d.index < d.max))
					{
						break;
					}
					var data = mData[Rand.Range(0, mData.Count)];
					if(data.index < data.max)
					{
						data.drop = true;

						// The upper bound is the smaller of the points left and the room left; for
						// example, 20 points with max 4 and index 1 give Rand.Range(1, 3).
						var point = Rand.Range(1, Mathf.Min(m_points, data.max - data.index));

						data.index += point;
						m_points -= point;
					}
				}
			}
			
			foreach(var data in mData)
			{
				if(data.drop)
				{
					if(data.collection != null)
					{
						// An upgrade category drops only the single item at its final index, not
						// one item per level.
						DropItem(data.collection[data.index] as ItemData);
					}
					else
					{
						// Bottles drop once per point spent on them.
						for(int i = 0; i < data.index; i++)
						{
							DropItem(m_bottle);
						}
					}
				}
			}
			return TaskStatus.Success;
		}

		/// <summary>
		/// Spawns one item with the same toss as a crown drop: raised one unit, thrown 2 to 6 units
		/// along x and 2 to 4 along z, then snapped to walkable ground. It returns false when the
		/// spawn yields null, and the caller ignores the result.
		/// </summary>
		private bool DropItem(ItemData data)
		{
			using (new ItemExt.ItemDataScope(data))
			{
				var spawnable = Game.Instance.Simulation.SpawnEntity(m_templateOverride, m_target.Value.Position, Quaternion.identity);

				ItemExt.sGeneration = 0;

				if(spawnable != null)
				{
					var mover = spawnable.GetExtension<MoverExt>();
					if(mover != null)
					{
						Vector2 drop = Rand.InsideUnitCircle.normalized;
						Vector3 jump = new Vector3(drop.x * Rand.Range(2f, 6f), 0f, drop.y * Rand.Range(2f, 4f));
						
						spawnable.transform.position += Vector3.up;

						var to = spawnable.transform.LocalToWorldPoint(jump);

						to = Simulation.GetNearestWalkablePosition(to, spawnable.AgentTypeID);

						mover.Launch(to, Rand.Range(4, 5), 75f);
					}
					
					return true;
				}
			}
			return false;
		}
	}
}
