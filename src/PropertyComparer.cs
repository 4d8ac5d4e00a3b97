/*
 * Evaluates a configured comparison. The left side is a member read from one entity. The right
 * side is either a member of another entity or a literal string. Initialize hashes the names and
 * pre-parses the right-hand literal. Compare first tries two hash-matched fast paths. Otherwise it
 * reads each side by reflection through GetMemberValue, converts one side to the other's type when
 * the comparison takes a right-hand value, and dispatches on comparisonName. Initialize must run
 * before Compare, because the fast paths test the cached hashes.
 */
using BehaviorDesigner.Runtime;
using System;
using System.Reflection;
using UnityEngine;

namespace Landetor
{
    [Serializable]
    public class PropertyComparer
    {
        /// <summary>
        /// comparisonName is matched against name. requiresComparator marks the comparisons whose
        /// right side is type-converted before comparing.
        /// </summary>
        public class Comparison
        {
            public string name { get; set; }
            public bool requiresComparator { get; set; }
        }

        public static Comparison EqualTo              = new Comparison { name = "==", requiresComparator = true };
        public static Comparison NotEqualTo           = new Comparison { name = "!=", requiresComparator = true };
        public static Comparison GreaterThan          = new Comparison { name = ">",  requiresComparator = true };
        public static Comparison GreaterThanOrEqualTo = new Comparison { name = ">=", requiresComparator = true };
        public static Comparison LessThan             = new Comparison { name = "<",  requiresComparator = true };
        public static Comparison LessThanOrEqualTo    = new Comparison { name = "<=", requiresComparator = true };

        public static Comparison IsEmpty    = new Comparison { name = "IsEmpty",    requiresComparator = false };
        public static Comparison IsNotEmpty = new Comparison { name = "IsNotEmpty", requiresComparator = false };

        public static Comparison Contains       = new Comparison { name = "Contains",       requiresComparator = true };
        public static Comparison DoesNotContain = new Comparison { name = "DoesNotContain", requiresComparator = true };

        /// <summary>
        /// RequiresComparator searches this table. A name that isn't listed counts as needing no
        /// conversion.
        /// </summary>
        private static readonly Comparison[] kComparisons = { EqualTo, NotEqualTo, GreaterThan, GreaterThanOrEqualTo, LessThan, LessThanOrEqualTo, IsEmpty, IsNotEmpty, Contains, DoesNotContain };

        /// <summary>
        /// Hashes of the names checked by Compare's fast paths, so those checks compare integers
        /// rather than strings.
        /// </summary>
        private readonly int  kEntityHash                = "Landetor.Entity".GetHashCode();
        private readonly int  kStatusEffectExtHash       = "Landetor.StatusEffectExt".GetHashCode();
        private readonly int  kTagsHash                  = "Tags".GetHashCode();
        private readonly int  kRemainingDurationHash     = "RemainingDuration".GetHashCode();
        private readonly int  kContains                  = "Contains".GetHashCode();
        private readonly int  kEquals                    = "==".GetHashCode();
        private static readonly Type kEntityType = typeof(Entity);

        /// <summary>
        /// Type names are resolved with Type.GetType. lhsValue and rhsValue are literals, used in
        /// place of a member whenever the entity on that side is null.
        /// </summary>
        public string lhsTypeName;
        public string rhsTypeName;

        public string lhsMemberName;
        public string rhsMemberName;

        public string lhsValue;
        public string rhsValue;

        public string comparisonName;

        public bool lhsDynamic = true;
        public bool rhsDynamic = true;

        private int mLhsTypeNameHash;
        private int mLhsMemberNameHash;
        private int mComparisonNameHash;

        /// <summary>
        /// Nullable so that a failed parse leaves null. For example, rhsValue "2.5" gives float 2.5
        /// and bool null, and "true" gives bool true and float null.
        /// </summary>
        private bool? mRhsBoolValue;
        private float? mRhsFloatValue;

        /// <summary>
        /// Initialize hashes and pre-cached values.
        /// </summary>
        public void Initialize()
        {
            // Null lhsTypeName, lhsMemberName or comparisonName throws here.
            mLhsTypeNameHash     = lhsTypeName.GetHashCode();
            mLhsMemberNameHash   = lhsMemberName.GetHashCode();
            mComparisonNameHash  = comparisonName.GetHashCode();

            try
            {
                // A parse failure, including a null rhsValue, is swallowed and leaves the cached
                // value null.
                mRhsBoolValue = bool.Parse(rhsValue);
            }
            catch (Exception)
            {
            }

            try
            {
                mRhsFloatValue = float.Parse(rhsValue, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Compares two properties together.
        /// </summary>
        /// <param name="lhs">Entity on the left-hand side of the operation.</param>
        /// <param name="rhs">Entity on the right-hand side of the operation.</param>
        public bool Compare(Entity lhs, Entity rhs)
        {
            if (lhs != null)
            {
                // Tag membership is answered by Entity.HasTag with the raw rhsValue, with no
                // reflection or conversion.
                if (mLhsTypeNameHash == kEntityHash && mLhsMemberNameHash == kTagsHash && mComparisonNameHash == kContains)
                    return lhs.HasTag(rhsValue);

                // Uses exact float equality against the pre-parsed value. Without the extension or
                // a parsable float, evaluation falls through to the reflection path.
                if (mLhsTypeNameHash == kStatusEffectExtHash && mLhsMemberNameHash == kRemainingDurationHash && mComparisonNameHash == kEquals)
                {
                    var ext = lhs.GetExtension<StatusEffectExt>();
                    if (ext != null && mRhsFloatValue != null)
                        return ext.RemainingDuration == mRhsFloatValue.Value;
                }
            }

            object lhsv = lhsValue;
            if (lhs != null)
            {
                lhsv = GetMemberValue(lhs, lhsTypeName, lhsMemberName);
                // A missing extension or a null member value makes the whole comparison false.
                if (lhsv == null)
                    return false;
            }

            object rhsv = rhsValue;
            if (rhs != null)
            {
                rhsv = GetMemberValue(rhs, rhsTypeName, rhsMemberName);
                if (rhsv == null)
                    return false;
            }

            // A generic type is reduced to its first type argument. For a List<int> left side, lt
            // becomes int, so a Contains check converts the right side to int.
            var lt = lhsv.GetType();
            if (lt.IsGenericType)
                lt = lt.GenericTypeArguments[0];

            var rt = rhsv.GetType();
            if (rt.IsGenericType)
                rt = rt.GenericTypeArguments[0];

            // For comparisons that take a right-hand value, first converts the right side to the
            // left's type; only if that throws is the left converted to the right's type.
            if (RequiresComparator())
            try
            {
                // Enum members are parsed from the other side's string form. For example, left
                // enum member and rhsValue "3": Enum.Parse accepts a name or its numeric text.
                if (lt.IsEnum)
                    rhsv = Enum.Parse(lt, Convert.ToString(rhsv));
                else rhsv = Convert.ChangeType(rhsv, lt, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                try
                {
                    if (rt.IsEnum)
                        lhsv = Enum.Parse(rt, Convert.ToString(lhsv));
                    else lhsv = Convert.ChangeType(lhsv, rt, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    // Reached only when both directions of conversion fail.
                    Debug.LogError("Unable to convert types!");
                    return false;
                }
            }

            // Ordering operators require lhsv to implement IComparable. For example, a left float
            // 3.0 and rhsValue "2.5" converted to 2.5f give CompareTo > 0, so ">" is true.
            switch (comparisonName)
            {
                case "==": return ((IComparable)lhsv).CompareTo(rhsv) == 0;
                case "!=": return ((IComparable)lhsv).CompareTo(rhsv) != 0;
                case "<": return ((IComparable)lhsv).CompareTo(rhsv) < 0;
                case "<=": return ((IComparable)lhsv).CompareTo(rhsv) <= 0;
                case ">": return ((IComparable)lhsv).CompareTo(rhsv) > 0;
                case ">=": return ((IComparable)lhsv).CompareTo(rhsv) >= 0;
                // Reads a Count property, or Length if there is none. An empty string therefore
                // has Length 0 and counts as empty.
                case "IsEmpty":
                    {
                        var prop = lhsv.GetType().GetProperty("Count");
                        if (prop == null)
                            prop = lhsv.GetType().GetProperty("Length");
                        return ((IComparable)prop.GetValue(lhsv, null)).CompareTo(0) == 0;
                    }
                case "IsNotEmpty":
                    {
                        var prop = lhsv.GetType().GetProperty("Count");
                        if (prop == null)
                            prop = lhsv.GetType().GetProperty("Length");
                        return ((IComparable)prop.GetValue(lhsv, null)).CompareTo(0) > 0;
                    }
                case "Contains":
                    {
                        // Calls the Contains method found on lhsv's runtime type, and compares its
                        // boolean result with true.
                        var method = lhsv.GetType().GetMethod("Contains");
                        return ((IComparable)method.Invoke(lhsv, new object[] { rhsv })).CompareTo(true) == 0;
                    }
                case "DoesNotContain":
                    {
                        var method = lhsv.GetType().GetMethod("Contains");
                        return ((IComparable)method.Invoke(lhsv, new object[] { rhsv })).CompareTo(true) != 0;
                    }
                // Any comparisonName not handled above yields false.
                default: return false;
            }
        }

        /// <summary>
        /// Linear search by name over kComparisons.
        /// </summary>
        private bool RequiresComparator()
        {
            foreach (var comparison in kComparisons)
            {
                if (comparison.name == comparisonName)
                    return comparison.requiresComparator;
            }

            return false;
        }

        private object GetMemberValue(Entity entity, string typeName, string memberName)
        {
            // The type name must resolve through Type.GetType, so it needs its namespace, e.g.
            // "Landetor.StatusEffectExt".
            var type = Type.GetType(typeName);
            // For Entity, the member is read from the entity itself. For any other type, it is
            // read from the entity's extension of that type.
            var obj = (object)entity;
            if (type != kEntityType)
                obj = entity.GetExtensionByType(type);

            // The entity lacks that extension. Compare treats the null as false.
            if (obj == null)
                return null;

            // Entity.GetMemberInfo maps the type and member names to the reflected member,
            // independently of obj.
            var member = Entity.GetMemberInfo(typeName, memberName);
            if (member is FieldInfo)
            {
                var info = (FieldInfo)member;
                var value = info.GetValue(obj);

                return value;
            }

            if (member is PropertyInfo)
            {
                var info = (PropertyInfo)member;
                var value = info.GetValue(obj, null);

                return value;
            }

            // Returning null here also makes Compare return false.
            Debug.LogErrorFormat(entity, "Extension member [{0}] on [{1}] is neither a Field nor Property", memberName, typeName);
            return null;
        }
    }
}
