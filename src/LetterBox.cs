/*
 * Action task that passes the shared show/hide flag and speed to the HUD's Letterbox call and
 * returns Success at once. It does not wait for any transition to finish.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tactical;

namespace Landetor
{
    /// <summary>
	/// Shows or hides the HUD letterbox.
	/// Always returns Success
	/// </summary>
    [TaskCategory("Landetor")]
    public class LetterBox : Action
    {
        [SerializeField] private SharedBool m_state;
        [SerializeField] private SharedFloat m_speed;

        public override TaskStatus OnUpdate()
        {
            Game.Instance.Hud.Letterbox(m_state.Value, m_speed.Value);            

            return TaskStatus.Success;
        }
    }
}
