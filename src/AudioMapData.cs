/*
 * Serialized table of FMOD event pairs that substitutes one event path for another;
 * PlayerCharacterData holds one so a character can swap events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class AudioMapData : DataObject
    {
        #region Types

        [Serializable]
        public class AudioPair
        {
            [FMODUnity.EventRef]
            public string key;

            [FMODUnity.EventRef]
            public string value;
        }

        #endregion

        #region Data

        [SerializeField]
        private List<AudioPair> m_map = null;

        #endregion

        #region API

        /// <summary>
        /// Linear scan in list order, so the first pair with a matching key wins; an unmapped key
        /// is returned unchanged.
        /// </summary>
        public string Map(string key)
        {
            foreach (AudioPair pair in m_map)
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
