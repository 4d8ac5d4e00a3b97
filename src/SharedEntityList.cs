/*
 * Behavior Designer shared variable holding an EntityList; the count, add, add-range, contains,
 * clear and remove-all members all pass straight through to that list.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

namespace Landetor
{
    [Serializable]
    public class SharedEntityList : SharedVariable<EntityList>
    {
        public int Count { get { return mValue.Count; } }

        public SharedEntityList()
        {
            // An empty list is created up front so a new variable can be filled at once.
            mValue = new EntityList();
        }

        public void Add(Entity entity)
        {
            mValue.Add(entity);
        }

        public void AddRange(List<Entity> entities)
        {
            mValue.AddRange(entities);
        }

        public bool Contains(Entity entity)
        {
            return mValue.Contains(entity);
        }

        public void Clear()
        {
            mValue.Clear();
        }

        public int RemoveAll(Predicate<Entity> match)
        {
            return mValue.RemoveAll(match);
        }

        public override string ToString()
        {
            return (mValue != null ? mValue.Count + " Entities" : "null");
        }

        /// <summary>
        /// The conversion wraps the caller's list in place of the constructor's empty one.
        /// </summary>
        public static implicit operator SharedEntityList(EntityList value)
        {
            return new SharedEntityList { mValue = value };
        }
    }
}
