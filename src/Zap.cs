/*
 * Action that plays a zap effect between two entities' GameObjects, each with an offset, in a
 * given color. The size setting chooses between the FxManager's normal, field and large zap calls,
 * and only the large call takes the sorting value. The task succeeds in a single tick.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class Zap : Action
    {
        /// <summary>
        /// Chooses which FxManager zap method the update calls.
        /// </summary>
        enum SizeType
        {
            Normal,
            Field,
            Large
        }
        [SerializeField, RequiredField]
        private SharedEntity m_source = null;
        [SerializeField]
        private SharedVector3 m_sourceOffset = null;
        [SerializeField, RequiredField]
        private SharedEntity m_destination = null;
        [SerializeField]
        private SharedVector3 m_destinationOffset = null;
        /// <summary>
        /// Used only by the Large size and ignored by Normal and Field.
        /// </summary>
        [SerializeField]
        private SharedInt m_sortingFudge = null;
        /// <summary>
        /// Initialized from Color.black through the shared type's conversion, so black is the
        /// default color.
        /// </summary>
        [SerializeField]
        private SharedColor m_color = Color.black;
        [SerializeField]
        private SizeType m_size = SizeType.Normal;

        public override TaskStatus OnUpdate()
        {
            switch (m_size)
            {
                case SizeType.Normal:
                    Game.Instance.FxManager.Zap(m_source.Value.gameObject, m_destination.Value.gameObject, m_sourceOffset.Value, m_destinationOffset.Value, m_color.Value);
                    break;
                case SizeType.Field:
                    Game.Instance.FxManager.ZapField(m_source.Value.gameObject, m_destination.Value.gameObject, m_sourceOffset.Value, m_destinationOffset.Value, m_color.Value);
                    break;
                case SizeType.Large:
                    Game.Instance.FxManager.ZapLarge(m_source.Value.gameObject, m_destination.Value.gameObject, m_sourceOffset.Value, m_destinationOffset.Value, m_sortingFudge.Value, m_color.Value);
                    break;
            }
            // Returns Success even when the size matches no case and no effect is played.
            return TaskStatus.Success;
        }
    }
}
