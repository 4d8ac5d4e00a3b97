/*
 * Holds single lists as standalone data assets: loot container pairs, room groups, enemy entities,
 * and four spawn-table lists for extras, resources, set pieces and rewards. Each class only stores
 * its list and exposes it through a property.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Jobs;

namespace Landetor
{
    public class ExternalLootContainer : DataObject
    {
        /// <summary>
        /// The property returns the stored list itself, so edits made through it change the asset;
        /// the same holds for every class here.
        /// </summary>
        [SerializeField] private List<LootContainer.Pair> m_lootContainers;

        public List<LootContainer.Pair> LootContainers => m_lootContainers;
    }

    public class ExternalRoomGroup : DataObject
    {
        [SerializeField] private List<ZoneData.RoomGroup> m_roomGroups;

        public List<ZoneData.RoomGroup> RoomGroups => m_roomGroups;
    }

    public class ExternalEnemyGroup : DataObject
    {
        [SerializeField] private List<Entity> m_enemies;

        public List<Entity> Enemies => m_enemies;
    }

    /// <summary>
    /// The extra, resource, set-piece and reward classes share one spawn-table list type and differ
    /// only in field and property names.
    /// </summary>
    public class ExternalExtraGroup : DataObject
    {
        [SerializeField] private List<Spawner.SpawnTable> m_extras;

        public List<Spawner.SpawnTable> Extras => m_extras;
    }

    public class ExternalResourceGroup : DataObject
    {
        [SerializeField] private List<Spawner.SpawnTable> m_resources;
        public List<Spawner.SpawnTable> Resources => m_resources;
    }

    public class ExternalSetPieceGroup : DataObject
    {
        [SerializeField] private List<Spawner.SpawnTable> m_setPieces;
        public List<Spawner.SpawnTable> SetPieces => m_setPieces;
    }

    public class ExternalRewardGroup : DataObject
    {
        [SerializeField] private List<Spawner.SpawnTable> m_rewards;
        public List<Spawner.SpawnTable> Rewards => m_rewards;
    }
}
