/*
 * Action task that sets the target entity's agent-type override from an inspector enum. Each
 * non-default choice maps to the matching agent type ID constant on MoverExt. Returns Success in
 * every case.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;


namespace Landetor
{
    [TaskCategory("Landetor")]
    public class OverrideAgentTypeID : Action
    {
        /// <summary>
        /// The choice is fixed per task instance in the inspector. Default maps to -1 rather than
        /// to a MoverExt constant.
        /// </summary>
        public enum AgentType
        {
            Default,
            GroundSmall,
            GroundLarge,
            GroundHuge,
            Air,
        }

        [SerializeField] private AgentType m_type = AgentType.Default;
        [RequiredField]
        [SerializeField] private SharedEntity m_target;

        public override TaskStatus OnUpdate()
        {
            switch (m_type)
            {
                case AgentType.Default:
                    m_target.Value.AgentTypeIDOverride = -1;
                    break;
                case AgentType.GroundSmall:
                    m_target.Value.AgentTypeIDOverride = MoverExt.GroundSmallAgentTypeID;
                    break;
                case AgentType.GroundLarge:
                    m_target.Value.AgentTypeIDOverride = MoverExt.GroundLargeAgentTypeID;
                    break;
                case AgentType.GroundHuge:
                    m_target.Value.AgentTypeIDOverride = MoverExt.GroundHugeAgentTypeID;
                    break;
                case AgentType.Air:
                    m_target.Value.AgentTypeIDOverride = MoverExt.AirAgentTypeID;
                    break;
            }

            // Reached after whichever assignment ran, so the result does not depend on the chosen
            // type.
            return TaskStatus.Success;
        }
    }
}
