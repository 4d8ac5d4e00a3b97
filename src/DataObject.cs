/*
 * Gives Unity ScriptableObject assets an identity based on a stored guid string: equality,
 * hashing, ordering and the == operators all compare m_guid rather than object references. A
 * static constructor also scans every loaded assembly once to collect the types that derive
 * directly from DataObject.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Landetor
{
    public class DataObject : ScriptableObject, IEquatable<DataObject>, IComparable
    {
        public static List<Type> DataObjectTypes;

        static DataObject()
        {
            DataObjectTypes = new List<Type>();

            foreach (var assemblyItem in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var classItem in assemblyItem.GetTypes())
                {
                    // Only direct subclasses match, because a type deriving from a DataObject
                    // subclass has that subclass as its BaseType and is skipped.
                    if (classItem.BaseType == typeof(DataObject))
                    {
                        DataObjectTypes.Add(classItem);
                    }
                }
            }
        }

        [GUIDAttribute] [SerializeField] protected string m_guid = string.Empty;

        public string guid => m_guid;

        /// <summary>
        /// A null other sorts first; otherwise the order follows the guid strings, and a
        /// non-DataObject argument throws.
        /// </summary>
        public int       CompareTo(object other)
        {
            if (other == null)
            {
                return 1;
            }

            if (other is DataObject otherData)
            {
                return m_guid.CompareTo(otherData.guid);
            }
            else
            {
                throw new ArgumentException("Object is not a DataObject");
            }
        }

        public bool Equals(DataObject other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return m_guid.Equals(other.guid);
        }

        public override bool Equals(object other)
        {
            return Equals(other as DataObject);
        }

        public override int GetHashCode()
        {
            return m_guid.GetHashCode();
        }
        
        /// <summary>
        /// References are checked first, so two nulls are equal and a null side never reaches guid;
        /// two distinct assets with the same guid compare equal.
        /// </summary>
        public static bool operator ==(DataObject lhs, DataObject rhs)
        {
            if (ReferenceEquals(lhs, rhs))
            {
                return true;
            }

            if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
            {
                return false;
            }

            return lhs.guid == rhs.guid;
        }

        public static bool operator !=(DataObject lhs, DataObject rhs)
        {
            return !(lhs == rhs);
        }       
    }
}
