/*
 * Changes one Behavior Designer shared variable by an operator. The operand is either the constant
 * shared variable or, in Property mode, a field or property read by reflection from an entity or
 * from one of its extensions chosen by type name; Set then applies the operator named by
 * operatorName to the variable's current value. Set returns false when a property target is
 * missing or lacks the extension, or when the operator name matches no case.
 */
using System;
using System.Reflection;
using BehaviorDesigner.Runtime;
using UnityEngine;

namespace Landetor
{
    [Serializable]
    public class VariableSetter
    {
        public class Operator
        {
            public string name { get; set; }
        }

        /// <summary>
        /// Set compares operatorName against these same strings, so a name changed here must change
        /// in its switch case too; the divide name uses the same slash character as its case.
        /// </summary>
        public static Operator Assign = new Operator { name = "=" };
        public static Operator Increment = new Operator { name = "+=" };
        public static Operator Decrement = new Operator { name = "-=" };
        public static Operator Multiply = new Operator { name = "*=" };
        public static Operator Divide = new Operator { name = "∕=" };
        public static Operator Power = new Operator { name = "^=" };

        public enum SetterType
        {
            Constant,
            Property,
        }

        #region Data

        /// <summary>
        /// The variable being changed; its VariableType picks which arithmetic branch runs.
        /// </summary>
        public SharedVariable sharedVariable;
        public string operatorName;
        public SetterType setterType;

        public SharedEntity propertyTarget;
        public string propertyTypeName;
        public string propertyMemberName;

        public SharedVariable constantValue;

        #endregion

        public bool Set()
        {
            // Get constant value
            object value = (constantValue != null ? constantValue.GetValue() : null);

            // Override by a dynamic target property
            if (setterType == SetterType.Property)
            {
                // Type.GetType finds types outside the calling assembly and mscorlib only by
                // assembly-qualified name, so propertyTypeName must be written that way for such
                // types.
                Type propertyType = Type.GetType(propertyTypeName);

                if (propertyTarget == null)
                {
                    Debug.LogError("Property-based VariableSetters require a Target");
                    return false;
                }

                Entity entity = propertyTarget.Value;
                if (entity == null)
                {
                    Debug.LogError("Property-based VariableSetters require a non-null Target");
                    return false;
                }

                object propertyTargetObject = entity;
                // Asking for Entity itself reads the member straight off the entity; any other
                // type selects the extension of that type.
                if (propertyType != typeof(Entity))
                {
                    propertyTargetObject = entity.GetExtensionByType(propertyType);
                    if (propertyTargetObject == null)
                    {
                        Debug.LogErrorFormat(entity, "Entity [{0}] does not have required Component [{1}], please check your VariableSetter", entity.name, propertyTypeName);
                        return false;
                    }
                }

                // The member is found from the type name string; if it is neither a field nor a
                // property, value keeps the constant operand.
                MemberInfo propertyMemberInfo = Entity.GetMemberInfo(propertyTypeName, propertyMemberName);
                if (propertyMemberInfo is FieldInfo)
                {
                    FieldInfo fieldInfo = (FieldInfo)propertyMemberInfo;
                    value = fieldInfo.GetValue(propertyTargetObject);
                }
                else if (propertyMemberInfo is PropertyInfo)
                {
                    PropertyInfo fieldInfo = (PropertyInfo)propertyMemberInfo;
                    value = fieldInfo.GetValue(propertyTargetObject, null);
                }
            }

            // Apply as a modifier
            Type type = sharedVariable.VariableType();
            switch (operatorName)
            {
                case "=":
                    // Converts the operand to the variable's type; for example 2.7f into an int
                    // variable gives 3.
                    sharedVariable.SetValue(Convert.ChangeType(value, type));
                    return true;
                case "+=":
                    // Only float, integer and Vector3 types are handled; for any other type
                    // nothing changes and true is still returned.
                    if (type.IsFloatingPoint())
                        sharedVariable.SetValue(Convert.ToSingle(sharedVariable.GetValue()) + Convert.ToSingle(value));
                    else if (type.IsInteger())
                        sharedVariable.SetValue(Convert.ToInt32(sharedVariable.GetValue()) + Convert.ToInt32(value));
                    else if (type.IsVector3())
                        sharedVariable.SetValue((Vector3)sharedVariable.GetValue() + (Vector3)value);
                    return true;
                case "-=":
                    if (type.IsFloatingPoint())
                        sharedVariable.SetValue(Convert.ToSingle(sharedVariable.GetValue()) - Convert.ToSingle(value));
                    else if (type.IsInteger())
                        sharedVariable.SetValue(Convert.ToInt32(sharedVariable.GetValue()) - Convert.ToInt32(value));
                    else if (type.IsVector3())
                        sharedVariable.SetValue((Vector3)sharedVariable.GetValue() - (Vector3)value);
                    return true;
                case "*=":
                    // Vector3 multiplies component by component: (1,2,3) times (2,2,0) gives
                    // (2,4,0).
                    if (type.IsVector3())
                    {
                        Vector3 v = (Vector3)sharedVariable.GetValue();
                        v.Scale((Vector3)value);
                        sharedVariable.SetValue(v);
                    }
                    else if (type.IsInteger())
                    {
                        float product = Convert.ToSingle(sharedVariable.GetValue()) * Convert.ToSingle(value);
                        // Rounds away from zero: 3 * 0.5 = 1.5 becomes 2, -3 * 0.5 becomes -2, and
                        // an exact 0 stays 0.
                        int integerProduct = (product > 0) ? Mathf.CeilToInt(product) : ((product < 0) ? Mathf.FloorToInt(product) : 0);
                        sharedVariable.SetValue(integerProduct);
                    }
                    else
                    {
                        float product = Convert.ToSingle(sharedVariable.GetValue()) * Convert.ToSingle(value);
                        sharedVariable.SetValue(product);
                    }
                    return true;
                case "∕=":
                    if (type.IsInteger())
                    {
                        float raw = Convert.ToSingle(sharedVariable.GetValue()) / Convert.ToSingle(value);
                        // Same rounding away from zero: 7 / 2 = 3.5 becomes 4 and -7 / 2 becomes
                        // -4; whole results such as 8 / 2 stay 4.
                        int quotient = (raw > 0) ? Mathf.CeilToInt(raw) : ((raw < 0) ? Mathf.FloorToInt(raw) : 0);
                        sharedVariable.SetValue(quotient);
                    }
                    else
                    {
                        float quotient = Convert.ToSingle(sharedVariable.GetValue()) / Convert.ToSingle(value);
                        sharedVariable.SetValue(quotient);
                    }
                    return true;
                case "^=":
                    // Integer powers go through Math.Pow on doubles and back to int, so 3 ^= 2
                    // gives 9; other types use the float Mathf.Pow.
                    if (type.IsInteger())
                        sharedVariable.SetValue(Convert.ToInt32(Math.Pow(Convert.ToInt32(sharedVariable.GetValue()), Convert.ToInt32(value))));
                    else
                        sharedVariable.SetValue(Mathf.Pow(Convert.ToSingle(sharedVariable.GetValue()), Convert.ToSingle(value)));
                    return true;
                default:
                    // An operator name that matches no case leaves the variable untouched and
                    // reports failure.
                    return false;
            }
        }
    }

}
