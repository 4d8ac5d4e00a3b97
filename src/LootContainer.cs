/*
 * Holds two serialized lists of spawn tables, plain and weighted, and exposes them through
 * read-only properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class LootContainer : MonoBehaviour
    {
        /// <summary>
        /// A serializable pairing of a string key with a container.
        /// </summary>
        [Serializable]
        public class Pair
        {
            public string key;
            public LootContainer value;
        }

        [SerializeField]
        private List<Spawner.SpawnTable> m_spawnTables;
        [SerializeField]
        private List<Spawner.WeightedSpawnTable> m_weightedSpawnTables;

        /// <summary>
        /// Returns the list itself, so callers can change its contents, though they cannot replace
        /// it.
        /// </summary>
        public List<Spawner.SpawnTable> SpawnTables => m_spawnTables;
        public List<Spawner.WeightedSpawnTable> WeightedSpawnTables => m_weightedSpawnTables;
    }
}
