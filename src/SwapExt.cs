/*
 * Returns a replacement entity: a random entry of m_swaps when the chance roll succeeds or the
 * named upgrade has a positive value, and this entity itself otherwise.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
   public class SwapExt : Extension
   {
      [SerializeField, Range(0.0f, 1.0f), Restorable]
      float m_swapChance;
      [SerializeField, Upgrade, Restorable]
      string m_swapUpgrade;
      [SerializeField]
      List<Entity> m_swaps;

      #region Methods
      public Entity GetSwap()
      {
         return((Rand.Chance(m_swapChance) || GameData.Instance.GetUpgradeValue(m_swapUpgrade) > 0) ? m_swaps[Rand.Range(0, m_swaps.Count)] : Entity);
      }
      #endregion
   }
}
