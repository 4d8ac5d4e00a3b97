/*
 * Behavior-tree action that builds a vector whose x, y and z are each drawn separately with
 * Rand.Range between the matching components of m_minimum and m_maximum. It stores the vector in
 * m_output, normalized if m_normalize is set.
 */
using UnityEngine;
using BehaviorDesigner;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class GetRandomDirection : Action
    {
        [SerializeField]
        SharedVector3 m_minimum;
        [SerializeField]
        SharedVector3 m_maximum;
        [SerializeField]
        SharedBool m_normalize;
        [SharedRequired, SerializeField]
        SharedVector3 m_output;

        public override TaskStatus OnUpdate()
        {
            var direction = new Vector3(
                Rand.Range(m_minimum.Value.x, m_maximum.Value.x),
                Rand.Range(m_minimum.Value.y, m_maximum.Value.y),
                Rand.Range(m_minimum.Value.z, m_maximum.Value.z)
                );

            // Normalizing keeps only the direction. A zero vector stays zero under Unity's
            // normalized.
            m_output.SetValue(m_normalize.Value ? direction.normalized : direction);
            return TaskStatus.Success;
        }
    }
}
