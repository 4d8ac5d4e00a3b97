/*
 * Shared variable for a DataObject that prints as its name or "null" and converts implicitly from
 * a plain DataObject.
 */
using System;
using UnityEngine;
using BehaviorDesigner.Runtime;

namespace Landetor
{
    [Serializable]
    public class SharedDataObject : SharedVariable<DataObject>
    {
        public override string ToString()
        {
            return mValue == null ? "null" : mValue.name;
        }

        public static implicit operator SharedDataObject(DataObject value) { return new SharedDataObject { mValue = value }; }
    }
}
