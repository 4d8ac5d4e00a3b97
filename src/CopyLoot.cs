/*
 * Behavior tree action that finds a loot extension on a source entity and on a destination entity,
 * each picked by an optional name hint. It appends every spawn table and weighted spawn table of
 * the source to the destination's collections. Entries already in the destination are kept; the
 * copied tables are added alongside them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
  [BehaviorDesigner.Runtime.Tasks.TaskCategory ("Landetor")]
  public class CopyLoot : BehaviorDesigner.Runtime.Tasks.Action
  {
    private List<LootExt> sLootExts = new List<LootExt> (2);
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_source;
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedString m_sourceHint;
    [BehaviorDesigner.Runtime.Tasks.RequiredField]
    [UnityEngine.SerializeField]
    private SharedEntity m_destination;
    [UnityEngine.SerializeField]
    private BehaviorDesigner.Runtime.SharedString m_destinationHint;

    public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate ()
    {
      LootExt lootExtByName1 = LootExt.GetLootExtByName (this.m_source.Value, this.m_sourceHint.Value);
      LootExt lootExtByName2 = LootExt.GetLootExtByName (this.m_destination.Value, this.m_destinationHint.Value);
      if (lootExtByName1 != null && lootExtByName2 != null)
      {
        // Nothing here checks whether a table is already present in the destination. The source
        // collections are only read.
        foreach (Spawner.SpawnTable spawnTable in lootExtByName1.SpawnTables)
          lootExtByName2.SpawnTables.Add (spawnTable);
        foreach (Spawner.WeightedSpawnTable weightedSpawnTable in lootExtByName1.WeightedSpawnTables)
          lootExtByName2.WeightedSpawnTables.Add (weightedSpawnTable);
        return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
      }
      // Fails without copying anything if either entity has no matching loot extension.
      return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
    }
  }
}
