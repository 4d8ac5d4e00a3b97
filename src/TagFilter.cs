/*
 * A conditional that writes the first entity in m_input carrying m_tag into m_output and succeeds,
 * or writes null and fails when none does.
 */
using BehaviorDesigner.Runtime.Tasks;


namespace Landetor
{
    [System.Serializable]
    [TaskCategory("Landetor/Filters")]
    public class TagFilter : Conditional
    {
        [RequiredField]
        [UnityEngine.SerializeField]
        private SharedEntityList m_input;

        [SharedRequired]
        [UnityEngine.SerializeField]
        protected SharedEntity m_output;

        [UnityEngine.SerializeField]
        private Tag m_tag;

        public override TaskStatus OnUpdate()
        {
            Entity entity = null;
            // Scans in list order and stops at the first match; an empty list leaves entity null.
            for (int i = 0; i < m_input.Value.Count; i++)
            {
                var e = m_input.Value[i];
                if (e.HasTag(m_tag.Value))
                {
                    entity = e;
                    break;
                }
            }

            m_output.Value = entity;

            if (m_output.Value != null) return TaskStatus.Success;
            else return TaskStatus.Failure;
        }
    }
}
