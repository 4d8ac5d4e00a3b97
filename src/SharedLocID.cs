/*
 * Behavior Designer shared variable holding a LocID, convertible from a LocID and printed by its
 * Id, or "null".
 */
using System;
using BehaviorDesigner.Runtime;

namespace Landetor
{
    [Serializable]
    public class SharedLocID : SharedVariable<LocID>
    {
        public override string ToString()
        {
            return (mValue != null ? mValue.Id.ToString() : "null");
        }

        public static implicit operator SharedLocID(LocID value)
        {
            return new SharedLocID { mValue = value };
        }
    }
}
