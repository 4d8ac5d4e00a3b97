/*
 * Unlock asset holding GameData spawn conditions; the property returns the stored list itself, so
 * edits through it change the asset.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

namespace Landetor
{
    public class UnlockData : DataObject
    {
        [SerializeField] List<GameData.SpawnCondition> m_spawnConditions;
        
        public List<GameData.SpawnCondition> SpawnConditions => m_spawnConditions;
    }
}
