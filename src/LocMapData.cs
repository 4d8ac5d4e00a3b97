/*
 * Table that swaps one localization ID for another; PlayerCharacterData holds one to replace text
 * IDs for that character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class LocMapData : DataObject
    {
        #region Types

        [Serializable]
        public class LocPair
        {
            public LocID key;
            public LocID value;
        }

        #endregion

        #region Data

        [SerializeField]
        private List<LocPair> m_map = null;

        #endregion

        #region API

        /// <summary>
        /// First matching pair wins; an unmapped ID is returned as is.
        /// </summary>
        public LocID Map(LocID key)
        {
            foreach (LocPair pair in m_map)
            {
                if (pair.key == key)
                {
                    return pair.value;
                }
            }
            return key;
        }

        #endregion
    }
}
