/*
 * Wraps a TargetData.TargetType in a BehaviorDesigner shared variable. ToString prints the wrapped
 * value, and a plain value converts implicitly into a new wrapper.
 */
using System;
using Landetor;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class SharedTargetType : SharedVariable<TargetData.TargetType>
    {
        public override string ToString()
        {
            return mValue.ToString();
        }

        public static implicit operator SharedTargetType(TargetData.TargetType value)
        {
            return new SharedTargetType { mValue = value };
        }
    }
}
