/*
 * Reads one named field or property by reflection from an entity or from one of its extensions,
 * selected by type name. A missing extension logs an error and returns false. A member that is
 * neither a field nor a property logs an error and returns null. Otherwise the member's current
 * value is returned.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Landetor
{
    [Serializable]
    public class PropertyGetter
    {
        public string typeName;
        public string memberName;

        public object Get(Entity entity)
        {
            var type = Type.GetType(typeName);
            var ext = (object)entity;
            // Naming the Entity type reads the member from the entity itself. Any other resolved
            // type reads it from the extension of that type.
            if (type != typeof(Entity))
                ext = entity.GetExtensionByType(type);

            if (ext == null)
            {
                Debug.LogErrorFormat(entity, "Entity [{0}] does not have required Component [{1}], please check your PropertyGetter", entity.name, typeName);
                return false;
            }

            var member = Entity.GetMemberInfo(typeName, memberName);
            if (member is FieldInfo)
            {
                var info = (FieldInfo)member;
                return info.GetValue(ext);
            }

            if (member is PropertyInfo)
            {
                var info = (PropertyInfo)member;
                return info.GetValue(ext, null);
            }

            Debug.LogErrorFormat(entity, "Unable to find PropertyGetter member [{0}] on [{1}]", memberName, typeName);
            return null;
        }
    }
}
