/*
 * Wraps a HealthExt.ChangeHPResult in a BehaviorDesigner shared variable. ToString prints the
 * wrapped value, and a plain value converts implicitly into a new wrapper.
 */
using System;
using Landetor;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public class SharedChangeHPResult : SharedVariable<HealthExt.ChangeHPResult>
    {
        public override string ToString()
        {
            return mValue.ToString();
        }

        public static implicit operator SharedChangeHPResult(HealthExt.ChangeHPResult value)
        {
            return new SharedChangeHPResult { mValue = value };
        }
    }
}
