/*
 * Item data for a familiar: on top of ItemData it serializes an animator controller, a frame rate,
 * a list of level values, a list of sprite frames and a list of named abilities, all exposed
 * through read-only getters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class FamiliarData : ItemData
    {
        #region Types

        /// <summary>
        /// Name and description pair for one ability, each held as a localization ID.
        /// </summary>
        [Serializable]
        public class AbilityData
        {
            public LocID name;
            public LocID description;
        };

        #endregion

        #region Data

        [Header("Familiar")]
        [SerializeField]
        private RuntimeAnimatorController m_animationController = null;

        [SerializeField]
        private float m_fps = 12.0f;

        [SerializeField]
        private List<int> m_levels = null;

        [SerializeField]
        private List<Sprite> m_animation = null;

        [SerializeField]
        private List<FamiliarData.AbilityData> m_abilities = null;

        #endregion

        #region Properties

        public RuntimeAnimatorController AnimationController
        {
            get { return m_animationController; }
        }

        public float FPS
        {
            get { return m_fps; }
        }

        /// <summary>
        /// The getters return the serialized lists themselves, so changing them changes the loaded
        /// asset.
        /// </summary>
        public List<int> Levels
        {
            get { return m_levels; }
        }

        public List<Sprite> Animation
        {
            get { return m_animation; }
        }

        public List<FamiliarData.AbilityData> Abilities
        {
            get { return m_abilities; }
        }

        #endregion
    }
}
