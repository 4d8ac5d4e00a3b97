/*
 * Serializes a list of ExtendedExternalBehaviorTree entries and exposes that same list object
 * through Behaviors.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
    public class BehaviorContainer : MonoBehaviour
    {
        [SerializeField]
        List<ExtendedExternalBehaviorTree> m_behaviors = new List<ExtendedExternalBehaviorTree>();

        public List<ExtendedExternalBehaviorTree> Behaviors     { get { return m_behaviors; } }
    }
}
