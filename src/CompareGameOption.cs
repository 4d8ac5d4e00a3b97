/*
 * Behavior-tree condition that succeeds when the game-data flag picked by the option field is on,
 * and fails otherwise.
 */
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [TaskCategory("Landetor")]
    public class CompareGameOption : Conditional
    {
        [SerializeField] public GameOption m_option;

        public override TaskStatus OnUpdate()
        {
            switch (m_option)
            {
                case GameOption.FullHealthPickup:
                    if (GameData.Instance.FullHealthPickup)
                    {
                        return TaskStatus.Success;
                    }
                    break;

                case GameOption.SpeedBoots:
                    if (GameData.Instance.SpeedBoots)
                    {
                        return TaskStatus.Success;
                    }
                    break;

                // An option without its own case falls through to failure, so a new enum value
                // needs a case here before it can ever succeed.
                default:
                    break;
            }
            return TaskStatus.Failure;
        }

        /// <summary>
        /// Each value maps to one boolean on the game data singleton in the switch above.
        /// </summary>
        public enum GameOption
        {
            FullHealthPickup,
            SpeedBoots,
        }
    }
}
