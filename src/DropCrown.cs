/*
 * Reads the upgrade value stored under m_upgrade and finds the crown ItemData whose UserData
 * equals it. It spawns that item's template at the target's position and tosses it toward a nearby
 * walkable point. The task succeeds after the first matching spawn and fails when nothing matches
 * or the spawn returns null.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[TaskCategory("Landetor")]
	public class DropCrown : BehaviorDesigner.Runtime.Tasks.Action
	{
		[RequiredField]
		[SerializeField] private SharedEntity m_target;
		[UpgradeKey]
		[SerializeField] private BehaviorDesigner.Runtime.SharedString m_upgrade;

		private static List<LootExt> sLootExtensions = new List<LootExt>();

		public override TaskStatus OnUpdate()
		{
			int crownIndex = GameData.Instance.GetUpgradeValue(m_upgrade.Value);

			foreach(var collection in GameData.Instance.CrownCollection)
			{
				var data = collection as ItemData;
				if(data != null)
				{
					if(data.UserData == crownIndex)
					{
						using (new ItemExt.ItemDataScope(data))
						{
							var itemPrefab = GameData.Instance.GetItemTemplate(data);

							var spawnable = Game.Instance.Simulation.SpawnEntity(itemPrefab, m_target.Value.Position, Quaternion.identity);

							// The reset happens right after spawning but still inside the
							// ItemDataScope.
							ItemExt.sGeneration = 0;

							if(spawnable != null)
							{
								var mover = spawnable.GetExtension<MoverExt>();
								if(mover != null)
								{
									Vector2 drop = Rand.InsideUnitCircle.normalized;
									// Example: a direction of (0.6, 0.8) with draws of 4 and 3
									// gives a jump of (2.4, 0, 2.4); the reach is 2 to 6 units
									// along x and 2 to 4 along z.
									Vector3 jump = new Vector3(drop.x * Rand.Range(2f, 6f), 0f, drop.y * Rand.Range(2f, 4f));
									
									// The item is raised one unit before the local jump is turned
									// into a world point, so the landing spot is measured from the
									// raised position.
									spawnable.transform.position += Vector3.up;

									var to = spawnable.transform.LocalToWorldPoint(jump);

									// Snaps the landing point to the nearest position walkable for
									// the item's agent type.
									to = Simulation.GetNearestWalkablePosition(to, spawnable.AgentTypeID);

									mover.Launch(to, Rand.Range(4, 5), 75f);
								}

								return TaskStatus.Success;
							}
						}
					}
				}
			}
			return TaskStatus.Failure;
		}
	}
}
