/*
 * Entity data for a playable character: a gender value, an animator controller, a localization map
 * and an audio map for that character's overrides, and an FMOD event path, all read-only through
 * properties.
 */
using UnityEngine;

namespace Landetor
{
    public class PlayerCharacterData : EntityData
    {
        #region Types

        /// <summary>
        /// Explicit values keep already serialized choices stable if the members are reordered.
        /// </summary>
        public enum GenderType
        {
            Male = 0,
            Female = 1,
            Other = 2
        }

        #endregion

        #region Data

        [SerializeField]
        private GenderType m_gender = GenderType.Male;

        [SerializeField]
        private RuntimeAnimatorController m_animationController = null;

        [SerializeField]
        private LocMapData m_locMap = null;

        [SerializeField]
        private AudioMapData m_audioMap = null;

        /// <summary>
        /// EventRef marks the string as an FMOD event path in the inspector.
        /// </summary>
        [FMODUnity.EventRef, SerializeField]
        private string m_playAudio = null;

        #endregion

        #region Properties

        public GenderType Gender
        {
            get { return m_gender; }
        }

        public RuntimeAnimatorController AnimationController
        {
            get { return m_animationController; }
        }

        public LocMapData LocMap
        {
            get { return m_locMap; }
        }

        public AudioMapData AudioMap
        {
            get { return m_audioMap; }
        }

        public string PlayAudio
        {
            get { return m_playAudio; }
        }

        #endregion
    }
}
