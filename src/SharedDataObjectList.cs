/*
 * Behavior Designer shared variable holding a DataObjectList, with count, add, remove-all and
 * clear passed straight through to the held list.
 */
using System;
using BehaviorDesigner.Runtime;

namespace Landetor
{
    [Serializable]
    public class SharedDataObjectList : SharedVariable<DataObjectList>
    {
        public int Count { get { return mValue.Count; } }

        public SharedDataObjectList()
        {
            // Starts with an empty list so the members work on a fresh variable.
            mValue = new DataObjectList();
        }

        public void Add(DataObject value)
        {
            mValue.Add(value);
        }

        public int RemoveAll(Predicate<DataObject> match)
        {
            return mValue.RemoveAll(match);
        }

        public void Clear()
        {
            mValue.Clear();
        }

        public override string ToString()
        {
            return (mValue != null ? mValue.Count + " DataObjects" : "null");
        }

        /// <summary>
        /// Wraps the given list in a new variable; the empty list made by the constructor is
        /// replaced.
        /// </summary>
        public static implicit operator SharedDataObjectList(DataObjectList value)
        {
            return new SharedDataObjectList { mValue = value };
        }
    }
}
