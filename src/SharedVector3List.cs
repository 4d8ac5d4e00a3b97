/*
 * Behavior Designer shared variable holding a list of Vector3, with count, add, clear and
 * remove-all forwarded to that list.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [Serializable]
    public class SharedVector3List : SharedVariable<List<Vector3>>
    {
        /// <summary>
        /// The variable keeps the caller's list itself, so later changes through either reference
        /// show up in both.
        /// </summary>
        public static implicit operator SharedVector3List(List<Vector3> value)
        {
            return new SharedVector3List { mValue = value };
        }

        public SharedVector3List()
        {
            // Starts empty so Add works without a prior assignment.
            mValue = new List<Vector3>();
        }

        public int Count { get { return mValue.Count; } }

        public void Add(Vector3 value)
        {
            mValue.Add(value);
        }

        public void Clear()
        {
            mValue.Clear();
        }

        public int RemoveAll(Predicate<Vector3> match)
        {
            return mValue.RemoveAll(match);
        }

        public override string ToString()
        {
            return (mValue != null ? mValue.Count + " Vector3" : "null");
        }
    }
}
