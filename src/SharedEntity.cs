/*
 * Behavior Designer shared variable holding an Entity, convertible from an Entity and printed by
 * the entity's name or "null".
 */
using System;
using BehaviorDesigner.Runtime;

namespace Landetor
{
    [Serializable]
    public class SharedEntity : SharedVariable<Entity>
    {
        public override string ToString()
        {
            return (mValue != null ? mValue.name : "null");
        }

        public static implicit operator SharedEntity(Entity value)
        {
            return new SharedEntity { mValue = value };
        }
    }
}
