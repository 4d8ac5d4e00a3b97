/*
 * Describes one change to a named member of a type, stored as a type name, member name and
 * operator symbol, and computes the changed value for bool, short, int and float inputs. Modifiers
 * come from the Create helpers or from the copying constructor, which attaches them to an Entity
 * owner. Sort orders a list by operator, and the static list overloads fold a starting value
 * through that list. The int and float folds record each step's absolute change in Delta, and a
 * modifier whose link names another modifier of the same owner uses that Delta as its own amount.
 * Equality and hashing ignore id, so two separately created modifiers with matching type, member,
 * operator and float amount compare equal.
 */
namespace Landetor {
    using System;
    using System.Reflection;

    using BehaviorDesigner.Runtime;

    using UnityEngine;

    [System.Serializable]
    public class Modifier {

        /// <summary>
        /// Operator symbols stored in operatorName; every switch and comparison below matches these
        /// exact strings, so a serialized modifier holding an older symbol would no longer match
        /// after a change.
        /// </summary>
        public const string Eq = "=";
        public const string PlusEq = "+=";
        public const string MinusEq = "-=";
        public const string TimesEq = "*=";
        public const string OverEq = "∕=";
        public const string PlusPlusEq = "++=";
        public const string MinusMinusEq = "--=";
        public const string OrEq = "|=";
        public const string NoEq = "~=";
        public const string AND = "AND";
        public const string OR = "OR";

        /// <summary>
        /// Shared Operator instances passed to Create&lt;T&gt;; only their name is read, and it is
        /// copied into operatorName.
        /// </summary>
        public static Operator Assign = new Operator { name = Eq };
        public static Operator Increment = new Operator { name = PlusEq };
        public static Operator Decrement = new Operator { name = MinusEq };
        public static Operator Multiply = new Operator { name = TimesEq };
        public static Operator Divide = new Operator { name = OverEq };
        public static Operator PostIncrement = new Operator { name = PlusPlusEq };
        public static Operator PostDecrement = new Operator { name = MinusMinusEq };
        public static Operator BitwiseOr = new Operator { name = OrEq };
        public static Operator BitwiseNot = new Operator { name = NoEq };
        public static Operator And = new Operator { name = AND };
        public static Operator Or = new Operator { name = OR };

        public string id, typeName, memberName, operatorName;
        /// <summary>
        /// Amount for AND and OR, while the numeric operators read floatAmount; both are Behavior
        /// Designer shared variables built here from plain literals.
        /// </summary>
        public SharedBool boolAmount = false;
        public SharedFloat floatAmount = 0f;
        /// <summary>
        /// Tie-breaker when Sort compares two modifiers with the same operator.
        /// </summary>
        public int order;
        /// <summary>
        /// Id of another modifier on the same owner whose Delta replaces floatAmount in the float
        /// computation.
        /// </summary>
        public string link;
        public bool autosave;
        
        /// <summary>
        /// Names the target type by its FullName, which Key later resolves through Type.GetType.
        /// </summary>
        public static Modifier Create<T>(string memberName, Operator op, bool value) {
            var m = new Modifier();
            m.id = GUID.get();
            m.typeName = typeof(T).FullName;
            m.memberName = memberName;
            m.operatorName = op.name;
            m.boolAmount = value;
            return m;
        }
        
        public static Modifier Create<T>(string memberName, Operator op, float amount) {
            var m = new Modifier();
            m.id = GUID.get();
            m.typeName = typeof(T).FullName;
            m.memberName = memberName;
            m.operatorName = op.name;
            m.floatAmount = amount;
            return m;
        }
        
        /// <summary>
        /// Rebuilds a modifier from stored values; link, order and autosave keep their defaults,
        /// and the id passed in replaces the one the constructor generated.
        /// </summary>
        public static Modifier Create(
            string id,
            string typeName, 
            string memberName, 
            string op, 
            bool value,
            float amount
        ) {
            return new Modifier {
                id = id,
                typeName = typeName,
                memberName = memberName,
                operatorName = op,
                boolAmount = value,
                floatAmount = amount,
            };
        }
        
        /// <summary>
        /// Sums the two hash codes, wrapping on overflow in the default unchecked context, so
        /// distinct type and member pairs can share a key.
        /// </summary>
        public static int GetKey(Type type, string memberName) {
            return type.GetHashCode() + memberName.GetHashCode();
        }

        /// <summary>
        /// Comparison for List.Sort: += and -= come first, then *= and ∕=, then the rest, with =
        /// last, so [=, *=, +=] sorts to [+=, *=, =]. Different operators in one group, such as +=
        /// against -= or ++= against |=, compare as 0, which leaves their relative order to the
        /// sort.
        /// </summary>
        public static int Sort(Modifier lhs, Modifier rhs) {
            string ops = lhs.operatorName, ops2 = rhs.operatorName;
            // Same operator, so the order field decides.
            if (ops == ops2) {
                return lhs.order.CompareTo(rhs.order);
            }
            
            // Increment-likes go first
            if (ops == PlusEq || ops == MinusEq) {
                if (ops2 != PlusEq && ops2 != MinusEq) {
                    return -1;
                }
            }
            if (ops2 == PlusEq || ops2 == MinusEq) {
                if (ops != PlusEq && ops != MinusEq) {
                    return 1;
                }
            }
            
            // Times/Divide go once increment/decrement are done
            if (ops == TimesEq || ops == OverEq) {
                if (ops2 != PlusEq && ops2 != MinusEq && ops2 != TimesEq && ops2 != OverEq) {
                    return -1;
                }
            }
            if (ops2 == TimesEq || ops2 == OverEq) {
                if (ops != PlusEq && ops != MinusEq && ops != TimesEq && ops != OverEq) {
                    return 1;
                }
            }
            
            // Assignment goes after all other operations
            if (ops == Eq && ops2 != Eq) {
                return 1;
            }
            if (ops2 == Eq && ops != Eq) {
                return -1;
            }
            
            return 0;
        }

        /// <summary>
        /// Resolves typeName on every read; Type.GetType returns null for a name it cannot find,
        /// and GetKey then throws.
        /// </summary>
        public int Key {
            get {
                return GetKey(Type.GetType(typeName), memberName);
            }
        }

        /// <summary>
        /// Absolute change recorded the last time the int or float list fold applied this modifier;
        /// modifiers linking here read it.
        /// </summary>
        public float Delta { get; set; }

        /// <summary>
        /// Set only by the copying constructor, and needed to resolve link.
        /// </summary>
        public Entity Owner { get; private set; }

        public Modifier() {
            id = GUID.get();
        }

        /// <summary>
        /// Copies every serialized field and attaches the copy to owner, while Delta starts at
        /// zero.
        /// </summary>
        public Modifier(Modifier source, Entity owner) {
            id = source.id;
            typeName = source.typeName;
            memberName = source.memberName;
            operatorName = source.operatorName;
            boolAmount = source.boolAmount;
            floatAmount = source.floatAmount;
            link = source.link;
            order = source.order;
            autosave = source.autosave;
            Owner = owner;
        }

        /// <summary>
        /// Only AND and OR apply; any other operator logs a warning and returns value unchanged.
        /// </summary>
        public bool GetModifiedValue(bool value) {
            switch (operatorName) {

                case AND: return value && boolAmount.Value;
                case OR: return value || boolAmount.Value;

                default: 
                    Debug.LogWarningFormat("Unknown Modification: {0}", operatorName);
                    return value;
            }
        }

        /// <summary>
        /// Treats floatAmount as a bit mask: |= sets its bits and ~= clears them, so 6 with ~= 2
        /// gives 6 &amp; ~2 = 4. Convert.ToInt16 rounds to the nearest integer, ties to even, and
        /// throws OverflowException outside the short range.
        /// </summary>
        public short GetModifiedValue(short value) {
            switch (operatorName) {
                case Eq: return Convert.ToInt16(floatAmount.Value);
                case OrEq: return (short)(value | Convert.ToInt16(floatAmount.Value));
                case NoEq: return (short)(value & ~Convert.ToInt16(floatAmount.Value));

                default:
                    Debug.LogWarningFormat("Unknown Modification: {0}", operatorName);
                    return value;
            }
        }

        /// <summary>
        /// Runs the float computation, then rounds away from zero unless the result is already
        /// whole: 10 ∕= 4 gives 2.5 and returns 3, and -2.3 returns -3.
        /// </summary>
        public int GetModifiedValue(int value) {
            float f = GetModifiedValue((float)value);
            // Approximately absorbs float error, so 3.0000002 returns 3 instead of CeilToInt's 4.
            if (Mathf.Approximately(f, Mathf.Round(f))) {
                return Mathf.RoundToInt(f);
            }
            return f > 0f
                ? Mathf.CeilToInt(f)
                : f < 0f ? Mathf.FloorToInt(f) : 0;
        }

        /// <summary>
        /// Starts with floatAmount as the amount; ++= and --= act exactly like += and -= here, and
        /// ∕= by zero follows float rules, giving infinity or NaN.
        /// </summary>
        public float GetModifiedValue(float value) {
            
            float current = value;
            float delta = floatAmount.Value;
            // A link to a different id (compared case-insensitively) on a known owner swaps the
            // amount for that modifier's last Delta; a link to this modifier itself, or one the
            // owner cannot find, leaves floatAmount in use.
            if (!string.IsNullOrEmpty(link) && string.Compare(id, link, true) != 0 && Owner != null) {
                var other = Owner.GetModifier(link);
                if (other != null) {
                    var sourceType = Type.GetType(other.typeName);
                    var source = Owner.GetExtensionByType(sourceType);
                    // Finds the linked modifier's member by case-insensitive name on the owner's
                    // extension of that type, stopping at the first name match.
                    foreach (var m in sourceType.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
                        if (string.Compare(m.Name, other.memberName, true) == 0) {
                            if (m.MemberType == MemberTypes.Field) {
                                var field = m as FieldInfo;
                                field.GetValue(source);
                                break;
                            }
            
                            if (m.MemberType != MemberTypes.Property) break;
                            var prop = m as PropertyInfo;
                            prop.GetValue(source);
                            break;
                        }
                    }
                    // If the linked modifier last changed its value by 5, a += here adds 5
                    // whatever floatAmount holds.
                    delta = other.Delta;
                }
            }
            
            switch (operatorName) {
                case Eq: current = delta; break;
                case PlusEq: 
                case PlusPlusEq: current = value + delta; break;
                case MinusEq: 
                case MinusMinusEq: current = value - delta; break;
                case TimesEq: current = value * delta; break;
                case OverEq: current = value / delta; break;

                // AND, OR, |= and ~= land here and return value unchanged after the warning.
                default:
                    Debug.LogWarningFormat("Unknown Modification: {0}", operatorName);
                    break;
            }
            return current;
        }

        /// <summary>
        /// Applies modifiers in list order, each seeing the previous result; the list is not sorted
        /// here, so its existing order decides the outcome.
        /// </summary>
        public static bool GetModifiedValue(bool value, System.Collections.Generic.List<Modifier> modifiers) {
            for (int i = 0; i < modifiers.Count; ++i) {
                value = modifiers[i].GetModifiedValue(value);
            }
            return value;
        }
        
        public static short GetModifiedValue(short value, System.Collections.Generic.List<Modifier> modifiers) {
            for (int i = 0; i < modifiers.Count; ++i) {
                value = modifiers[i].GetModifiedValue(value);
            }
            return value;
        }
        
        /// <summary>
        /// Folds value through the list, keeping old as the running result and current as the value
        /// from the latest = or additive step. Operators outside these six, such as |= or AND, are
        /// skipped.
        /// </summary>
        public static int GetModifiedValue(int value, System.Collections.Generic.List<Modifier> modifiers) {
            var old = value;
            int current = value;
            foreach (var m in modifiers) {
                if (m.operatorName == Eq) {
                    // Passing old selects the instance int overload, so each step is rounded as
                    // described there.
                    current = m.GetModifiedValue(old);
                    // Delta records the size of the change, so 15 followed by = 3 gives Delta 12.
                    m.Delta = Mathf.Abs(old - current);
                    old = current;
                }
                else if (m.operatorName == PlusEq || m.operatorName == MinusEq || m.operatorName == PlusPlusEq || m.operatorName == MinusMinusEq) {
                    current = m.GetModifiedValue(old);
                    m.Delta = Mathf.Abs(old - current);
                    old = current;
                }
                else if (m.operatorName == TimesEq) {
                    // *= adds the product of current and the amount to old: after 10 += 5, current
                    // is 15, so *= 2 makes old 15 + 30 = 45 and Delta 30.
                    old = old + m.GetModifiedValue(current);
                    m.Delta = Mathf.Abs(old - current);
                }
                else if (m.operatorName == OverEq) {
                    // ∕= subtracts current divided by the amount, so with current 15, ∕= 3 takes 5
                    // off old.
                    old = old - m.GetModifiedValue(current);
                    m.Delta = Mathf.Abs(old - current);
                }
            }
            return old;
        }

        /// <summary>
        /// Same fold as the int version without per-step rounding; both write Delta on every
        /// modifier they apply.
        /// </summary>
        public static float GetModifiedValue(float value, System.Collections.Generic.List<Modifier> modifiers) {
            var old = value;
            float current = value;
            foreach (var m in modifiers) {
                if (m.operatorName == Eq) {
                    current = m.GetModifiedValue(old);
                    m.Delta = Mathf.Abs(old - current);
                    old = current;
                }
                else if (m.operatorName == PlusEq || m.operatorName == MinusEq || m.operatorName == PlusPlusEq || m.operatorName == MinusMinusEq) {
                    current = m.GetModifiedValue(old);
                    m.Delta = Mathf.Abs(old - current);
                    old = current;
                }
                else if (m.operatorName == TimesEq) {
                    old = old + m.GetModifiedValue(current);
                    m.Delta = Mathf.Abs(old - current);
                }
                else if (m.operatorName == OverEq) {
                    old = old - m.GetModifiedValue(current);
                    m.Delta = Mathf.Abs(old - current);
                }
            }
            return old;
        }

        /// <summary>
        /// Compares type, member, operator and an approximately equal float amount, so id,
        /// boolAmount, link and order play no part. object.Equals does the null checks because lhs
        /// == null would call this operator again.
        /// </summary>
        public static bool operator == (Modifier lhs, Modifier rhs) {
            if (object.Equals(lhs, null) && object.Equals(rhs, null)) return true;
            if (object.Equals(lhs, null) || object.Equals(rhs, null)) return false;

            return 
                lhs.typeName == rhs.typeName &&
                lhs.memberName == rhs.memberName &&
                lhs.operatorName == rhs.operatorName &&
                Mathf.Approximately(lhs.floatAmount.Value, rhs.floatAmount.Value);
        }

        public static bool operator != (Modifier lhs, Modifier rhs) {
            return !(lhs == rhs);
        }
        
        public override bool Equals(object obj) {
            return obj != null && this == (Modifier)obj;
        }

        /// <summary>
        /// Mixes the same four fields as == with the 17 and 23 multiply-and-add pattern.
        /// </summary>
        public override int GetHashCode() {
            int hash = 17;
            hash = hash * 23 + typeName.GetHashCode();
            hash = hash * 23 + memberName.GetHashCode();
            hash = hash * 23 + operatorName.GetHashCode();
            hash = hash * 23 + floatAmount.Value.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Shows the bool amount for AND and OR, the linked modifier's Delta when link resolves,
        /// and otherwise the float amount followed by this modifier's own Delta in parentheses,
        /// such as "health += 5 (5)".
        /// </summary>
        public override string ToString() {
            if (operatorName == AND || operatorName == OR) {
                return string.Format(
                    "{0} {1} {2}", 
                    memberName, 
                    operatorName, 
                    boolAmount.Value
                );
            }
            if (!string.IsNullOrEmpty(link) && Owner != null) {
                var other = Owner.GetModifier(link);
                if (other != null) {
                    return string.Format(
                        "{0} {1} {2}", 
                        memberName, 
                        operatorName, 
                        other.Delta
                    );
                }
            }
            return string.Format(
                "{0} {1} {2} ({3})", 
                memberName, 
                operatorName, 
                floatAmount.Value, 
                Delta
            );
        }
        
        /// <summary>
        /// Wraps an operator symbol; only name is read.
        /// </summary>
        public class Operator {
            public string name { get; set; }
        }
    }
}
