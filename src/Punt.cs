/*
 * Action task that hands the target entity, with a null second argument, to the static
 * DeathExt.Punt. It maps the boolean result straight to Success or Failure.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
    /// <summary>
    /// Punts the target.
    /// </summary>
    [TaskCategory("Landetor")]
    public class Punt : Action
    {
        [RequiredField]
        [SerializeField] private SharedEntity m_target;

        public override TaskStatus OnUpdate()
        {
            if(DeathExt.Punt(m_target.Value, null))
            {
                return TaskStatus.Success;
            }
            
            return TaskStatus.Failure;
        }
    }
}
