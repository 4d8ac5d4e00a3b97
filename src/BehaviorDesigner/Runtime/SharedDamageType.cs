/*
 * Wraps a HealthExt.DamageType in a BehaviorDesigner shared variable. ToString prints the wrapped
 * value, and a plain value converts implicitly into a new wrapper.
 */
using System;
using Landetor;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class SharedDamageType : SharedVariable<HealthExt.DamageType>
    {
        public override string ToString()
        {
            return mValue.ToString();
        }

        public static implicit operator SharedDamageType(HealthExt.DamageType value)
        {
            return new SharedDamageType { mValue = value };
        }
    }
}
