/*
 * Writes to a named field or property of an entity, or of one of its extensions, according to
 * operatorName. Initialize caches hashes of the names and must precede Set, which uses them for a
 * hard-coded PetExt.Mode fast path. Otherwise Set resolves the target and the member by
 * reflection. It then assigns from the typed shared value that matches the member type, applies
 * arithmetic to properties, or calls the member's own Add or Remove method through InvokeMethod.
 * Set returns false when the entity, extension, operator or conversion doesn't apply.
 */
using System;
using System.Reflection;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [Serializable]
    public class PropertySetter
    {
        /// <summary>
        /// Set's switch matches operatorName against these names.
        /// </summary>
        public class Operator
        {
            public string name { get; set; }
        }

        public static Operator Assign         = new Operator { name = "=" };
        public static Operator Addition       = new Operator { name = "+=" };
        public static Operator Subtraction    = new Operator { name = "-=" };
        public static Operator Multiplication = new Operator { name = "*=" };
        /// <summary>
        /// The name here and the division case in Set use the same character, so both must stay
        /// identical.
        /// </summary>
        public static Operator Division       = new Operator { name = "∕=" };

        /// <summary>
        /// Add and Remove call the member value's own method of that name, with mValue converted to
        /// the element type.
        /// </summary>
        public static Operator Add            = new Operator { name = "Add" };
        public static Operator Remove         = new Operator { name = "Remove" };

        public string typeName;
        public string memberName;
        public string operatorName;

        /// <summary>
        /// Plain string used when stringValue is empty. It feeds enum parsing, the
        /// Convert.ChangeType fallback and Add or Remove.
        /// </summary>
        public string value;
        /// <summary>
        /// For "=" and arithmetic, the typed value matching the member's type is used instead of
        /// value. For example, an int member reads intValue.
        /// </summary>
        public SharedString stringValue = new SharedString();
        public SharedBool boolValue;
        public SharedInt intValue;
        public SharedFloat floatValue;
        public SharedVector3 vector3Value;
        public SharedEntity entityValue;
        public SharedDataObject dataObjectValue;

        /// <summary>
        /// Cached by Initialize. Only the PetExt.Mode fast path reads them.
        /// </summary>
        private int mTypeNameHash;
        private int mMemberNameHash;
        private int mOperatorNameHash;
        private string mValue;

        private readonly int kPetExtHash = "Landetor.PetExt".GetHashCode();
        private readonly int kModeHash   = "Mode".GetHashCode();
        private readonly int kEqualsHash = "=".GetHashCode();

        public void Initialize()
        {
            mTypeNameHash = typeName.GetHashCode();
            mMemberNameHash = memberName.GetHashCode();
            mOperatorNameHash = operatorName.GetHashCode();
        }

        public bool Set(Entity entity)
        {
            if (entity == null)
                return false;

            // For example, an empty stringValue and value "Follow" give mValue "Follow".
            mValue = string.IsNullOrEmpty(stringValue.Value) ? value : stringValue.Value;

            // Mode names are mapped explicitly instead of via reflection. An unmatched name leaves
            // Mode unchanged, but Set still returns true.
            if (mTypeNameHash == kPetExtHash && mMemberNameHash == kModeHash && mOperatorNameHash == kEqualsHash)
            {
                var ext = entity.GetExtension<PetExt>();
                switch (mValue)
                {
                    case "None": ext.Mode        = PetExt.ModeType.None; break;
                    case "Follow": ext.Mode      = PetExt.ModeType.Follow; break;
                    case "AutoTarget": ext.Mode  = PetExt.ModeType.AutoTarget; break;
                    case "Stick": ext.Mode       = PetExt.ModeType.Stick; break;
                }

                return true;
            }

            var type = Type.GetType(typeName);
            var obj = (object)entity;
            // Naming the Entity type writes to the entity itself. Any other type writes to its
            // extension of that type, and a missing extension returns false.
            if (type != typeof(Entity))
                obj = entity.GetExtensionByType(type);

            if (obj == null)
                return false;

            var member = Entity.GetMemberInfo(typeName, memberName);
            if (member is FieldInfo)
            {
                var info = (FieldInfo)member;

                switch (operatorName)
                {
                    // Checks run in order, and the first match picks the source. Enums are parsed
                    // from mValue by name. Anything no check matches gets mValue converted with
                    // Convert.ChangeType.
                    case "=":
                        if (info.FieldType.IsEnum)
                            info.SetValue(obj, Enum.Parse(info.FieldType, mValue));
                        else if (info.FieldType.IsBool())
                            info.SetValue(obj, boolValue.Value);
                        else if (info.FieldType.IsInteger())
                            info.SetValue(obj, intValue.Value);
                        else if (info.FieldType.IsFloatingPoint())
                            info.SetValue(obj, floatValue.Value);
                        else if (info.FieldType.IsVector3())
                            info.SetValue(obj, vector3Value.Value);
                        else if (info.FieldType.IsEntity())
                            info.SetValue(obj, entityValue.Value);
                        else if (info.FieldType.IsDataObject())
                            info.SetValue(obj, dataObjectValue.Value);
                        else info.SetValue(obj, Convert.ChangeType(mValue, info.FieldType));
                        break;
                    // Fields support only "=", Add and Remove. Arithmetic operators on fields
                    // reach the default branch and return false.
                    case "Add":
                    case "Remove":
                        {
                            var ivalue = info.GetValue(obj);
                            return InvokeMethod(info.FieldType, ivalue);
                        }
                    default:
                        return false;
                }

                return true;
            }

            if (member is PropertyInfo)
            {
                var info = (PropertyInfo)member;

                switch (operatorName)
                {
                    case "=":
                        if (info.PropertyType.IsEnum)
                            info.SetValue(obj, Enum.Parse(info.PropertyType, mValue), null);
                        else if (info.PropertyType.IsBool())
                            info.SetValue(obj, boolValue.Value, null);
                        else if (info.PropertyType.IsInteger())
                            info.SetValue(obj, intValue.Value, null);
                        else if (info.PropertyType.IsFloatingPoint())
                            info.SetValue(obj, floatValue.Value, null);
                        else if (info.PropertyType.IsVector3())
                            info.SetValue(obj, vector3Value.Value, null);
                        else if (info.PropertyType.IsEntity())
                            info.SetValue(obj, entityValue.Value, null);
                        else if (info.PropertyType.IsDataObject())
                            info.SetValue(obj, dataObjectValue.Value, null);
                        else info.SetValue(obj, Convert.ChangeType(mValue, info.PropertyType), null);
                        return true;
                    // The current value is converted, combined with the typed operand and written
                    // back. For example, an int property at 10 with intValue 3 becomes 13. A type
                    // no branch handles is left unchanged, and the case still returns true.
                    case "+=":
                        if (info.PropertyType.IsInteger())
                            info.SetValue(obj, Convert.ToInt32(info.GetValue(obj, null)) + intValue.Value, null);
                        else if (info.PropertyType.IsFloatingPoint())
                            info.SetValue(obj, Convert.ToSingle(info.GetValue(obj, null)) + floatValue.Value, null);
                        else if (info.PropertyType.IsVector3())
                        {
                            var ivector3Value = (Vector3)info.GetValue(obj, null);
                            info.SetValue(obj, ivector3Value + vector3Value.Value, null);
                        }
                        return true;
                    // Unlike "+=", there is no Vector3 branch here or in "*=" and the division
                    // case.
                    case "-=":
                        if (info.PropertyType.IsInteger())
                            info.SetValue(obj, Convert.ToInt32(info.GetValue(obj, null)) - intValue.Value, null);
                        else if (info.PropertyType.IsFloatingPoint())
                            info.SetValue(obj, Convert.ToSingle(info.GetValue(obj, null)) - floatValue.Value, null);
                        return true;
                    case "*=":
                        if (info.PropertyType.IsInteger())
                            info.SetValue(obj, Convert.ToInt32(info.GetValue(obj, null)) * intValue.Value, null);
                        else if (info.PropertyType.IsFloatingPoint())
                            info.SetValue(obj, Convert.ToSingle(info.GetValue(obj, null)) * floatValue.Value, null);
                        return true;
                    // Integer properties use integer division, so 7 divided by intValue 2 stores
                    // 3.
                    case "∕=":
                        if (info.PropertyType.IsInteger())
                            info.SetValue(obj, Convert.ToInt32(info.GetValue(obj, null)) / intValue.Value, null);
                        else if (info.PropertyType.IsFloatingPoint())
                            info.SetValue(obj, Convert.ToSingle(info.GetValue(obj, null)) / floatValue.Value, null);
                        return true;
                    case "Add":
                    case "Remove":
                        {
                            var ivalue = info.GetValue(obj, null);
                            return InvokeMethod(info.PropertyType, ivalue);
                        }
                }
            }

            // Reached when the member is neither a field nor a property, or when a property gets
            // an operator no case handles.
            return false;
        }

        /// <summary>
        /// A generic member type is reduced to its first type argument. For example, a
        /// List&lt;int&gt; member with mValue "5" calls Add(5). The method is looked up on the
        /// declared type. Any failure to find it, convert the value or invoke it is caught, logged,
        /// and returned as false.
        /// </summary>
        private bool InvokeMethod(Type type, object memberValue)
        {
            var sourceType = type;
            if (sourceType.IsGenericType)
                sourceType = sourceType.GenericTypeArguments[0];
            
            try
            {
                if (sourceType.IsEnum)
                    type.GetMethod(operatorName).Invoke(memberValue, new[] { Enum.Parse(sourceType, mValue) });
                else type.GetMethod(operatorName).Invoke(memberValue, new[] { Convert.ChangeType(mValue, sourceType) });
            }
            catch (Exception)
            {
                Debug.LogErrorFormat("Unable to convert {0} to type {1} while performing '{2}' operation!", mValue, type, operatorName);
                return false;
            }

            return true;
        }
    }
}
