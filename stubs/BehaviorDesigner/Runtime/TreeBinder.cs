// Stand-in for Behavior Designer's tree loading: gives a Behavior its own copy of a tree's tasks and variables.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// Copies a BehaviorSource for one Behavior. Tasks are copied with their serialized fields
	/// (public or [SerializeField]; the rest keep their initial values, as after loading in Unity);
	/// nested data objects, lists and arrays are copied too; Unity objects, engine and system
	/// classes and strings are shared.
	/// Variables with a name bind to the Behavior's variable of that name (globals to
	/// GlobalVariables), others are copied. Null variable fields become IsNone placeholders, null
	/// lists / arrays / [Serializable] data objects become empty ones. BehaviorReference tasks are
	/// replaced by copies of the trees they name.
	/// </summary>
	internal static class TreeBinder
	{
		const int kMaxReferenceDepth = 10;
		const int kMaxFillDepth = 8;
		const BindingFlags kFieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Unset required fields are reported once per tree and field, not once per Behavior.</summary>
		static readonly HashSet<string> sReported = new HashSet<string>();

		internal static void Bind(Behavior behavior, BehaviorSource source)
		{
			var binder = new Binder(behavior);
			foreach (var variable in source.Variables)
			{
				binder.Declare(variable);
			}

			Task root = source.RootTask != null ? binder.CloneTask(source.RootTask) : null;
			behavior.mRoot = root != null ? binder.Expand(root, 0) : null;

			Collect(behavior.mRoot, behavior.mTasks);
			foreach (var task in behavior.mTasks)
			{
				task.Attach(behavior);
			}

			foreach (var variable in behavior.mVariables)
			{
				behavior.mInitialValues.Add(new Binder(behavior).Copy(variable.GetValue(), typeof(object)));
			}
		}

		/// <summary>Puts the variables back to the values they had when the tree was bound.</summary>
		internal static void ResetValues(Behavior behavior)
		{
			for (int i = 0; i < behavior.mInitialValues.Count && i < behavior.mVariables.Count; ++i)
			{
				behavior.mVariables[i].SetValue(new Binder(behavior).Copy(behavior.mInitialValues[i], typeof(object)));
			}
		}

		static void Collect(Task task, List<Task> tasks)
		{
			if (task == null)
			{
				return;
			}

			tasks.Add(task);
			if (task is ParentTask parent)
			{
				foreach (var child in parent.children)
				{
					Collect(child, tasks);
				}
			}
		}

		static object Create(System.Type type)
		{
			return System.Activator.CreateInstance(type, true);
		}

		static bool HasDefaultConstructor(System.Type type)
		{
			return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null;
		}

		static bool IsSerialized(FieldInfo field)
		{
			return !field.IsInitOnly && !field.IsLiteral && !field.IsDefined(typeof(System.NonSerializedAttribute), false)
				&& (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
				&& !typeof(System.Delegate).IsAssignableFrom(field.FieldType);
		}

		/// <summary>Engine value classes (curves, gradients...) are shared, as their state is not all in serialized fields.</summary>
		static bool IsEngineType(System.Type type)
		{
			return type.Namespace != null && (type.Namespace == "UnityEngine" || type.Namespace.StartsWith("UnityEngine."));
		}

		static bool IsSystemType(System.Type type)
		{
			return type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System."));
		}

		sealed class Binder
		{
			readonly Behavior mBehavior;
			readonly Dictionary<object, object> mCopies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			int mFillDepth;

			public Binder(Behavior behavior)
			{
				mBehavior = behavior;
			}

			/// <summary>Gives the Behavior a copy of a variable the tree declares, unless it has one of that name.</summary>
			public void Declare(SharedVariable variable)
			{
				if (variable == null || variable.IsGlobal || string.IsNullOrEmpty(variable.Name) || mBehavior.mVariables.Exists(v => v.Name == variable.Name))
				{
					return;
				}

				var copy = CloneVariable(variable);
				copy.IsShared = true;
				mBehavior.mVariables.Add(copy);
			}

			public Task CloneTask(Task task)
			{
				if (mCopies.TryGetValue(task, out object done))
				{
					return (Task)done;
				}

				if (!HasDefaultConstructor(task.GetType()))
				{
					throw new System.MissingMethodException(string.Format("Task type {0} needs a parameterless constructor to be copied into a Behavior", task.GetType().FullName));
				}

				var copy = (Task)Create(task.GetType());
				mCopies[task] = copy;
				CopyFields(task, copy);
				return copy;
			}

			public object Copy(object value, System.Type declaredType)
			{
				if (value == null)
				{
					return FillNull(declaredType);
				}

				if (value is SharedVariable variable)
				{
					return BindVariable(variable);
				}

				if (value is Task task)
				{
					return CloneTask(task);
				}

				System.Type type = value.GetType();
				// Structs are returned as they are, so a struct field that holds a list or a data
				// object still points at the source's list or object after the copy; a
				// deserialized tree gives each Behavior its own.
				if (type.IsValueType || value is string || value is Object || value is System.Type || value is MemberInfo || value is System.Delegate)
				{
					return value;
				}

				if (mCopies.TryGetValue(value, out object done))
				{
					return done;
				}

				if (value is System.Array array)
				{
					System.Type elementType = type.GetElementType();
					var arrayCopy = System.Array.CreateInstance(elementType, array.Length);
					mCopies[value] = arrayCopy;
					for (int i = 0; i < array.Length; ++i)
					{
						arrayCopy.SetValue(Copy(array.GetValue(i), elementType), i);
					}

					return arrayCopy;
				}

				// A class with no parameterless constructor is shared with the source here, not
				// copied, so every Behavior bound to this tree holds the same instance; a
				// deserialized tree gives each Behavior a new one.
				if (!HasDefaultConstructor(type))
				{
					return value;
				}

				if (value is IList list)
				{
					var listCopy = (IList)Create(type);
					mCopies[value] = listCopy;
					System.Type elementType = ElementType(type);
					foreach (var item in list)
					{
						listCopy.Add(Copy(item, elementType));
					}

					return listCopy;
				}

				if (value is IDictionary dictionary)
				{
					var dictionaryCopy = (IDictionary)Create(type);
					mCopies[value] = dictionaryCopy;
					foreach (DictionaryEntry entry in dictionary)
					{
						dictionaryCopy[entry.Key] = Copy(entry.Value, typeof(object));
					}

					return dictionaryCopy;
				}

				// Engine and system classes such as AnimationCurve or Gradient are shared by
				// reference here. A change made through one Behavior's task shows in every other
				// Behavior built from the same tree. Deserializing builds a separate object for
				// each Behavior.
				if (IsSystemType(type) || IsEngineType(type))
				{
					return value;
				}

				object copy = Create(type);
				mCopies[value] = copy;
				CopyFields(value, copy);
				return copy;
			}

			/// <summary>Called with source == target to process a freshly made object in place.</summary>
			void CopyFields(object source, object target)
			{
				for (System.Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
				{
					foreach (var field in type.GetFields(kFieldFlags))
					{
						if (!IsSerialized(field))
						{
							continue;
						}

						object value = Copy(field.GetValue(source), field.FieldType);
						field.SetValue(target, value);

						if (target is Task task && field.IsDefined(typeof(RequiredFieldAttribute), true) && IsUnset(value))
						{
							string warning = string.Format("Behavior '{0}': task {1} has its required field {2} unset", mBehavior.BehaviorName, task.FriendlyName, field.Name);
							if (sReported.Add(warning))
							{
								Debug.LogWarning(warning);
							}
						}
					}
				}
			}

			static bool IsUnset(object value)
			{
				if (value == null)
				{
					return true;
				}

				if (value is Object unityObject)
				{
					return unityObject == null;
				}

				return value is SharedVariable variable && variable.IsNone;
			}

			SharedVariable BindVariable(SharedVariable variable)
			{
				if (mCopies.TryGetValue(variable, out object done))
				{
					return (SharedVariable)done;
				}

				SharedVariable bound;
				if (string.IsNullOrEmpty(variable.Name))
				{
					bound = CloneVariable(variable);
				}
				else if (variable.IsGlobal)
				{
					bound = GlobalVariables.Instance.GetVariable(variable.Name);
					if (bound == null)
					{
						bound = variable;
						GlobalVariables.Instance.SetVariable(variable.Name, variable);
					}
				}
				else
				{
					bound = mBehavior.mVariables.Find(v => v.Name == variable.Name);
					if (bound == null)
					{
						bound = CloneVariable(variable);
						bound.IsShared = true;
						mBehavior.mVariables.Add(bound);
					}
				}

				mCopies[variable] = bound;
				return bound;
			}

			SharedVariable CloneVariable(SharedVariable variable)
			{
				var copy = (SharedVariable)Create(variable.GetType());
				mCopies[variable] = copy;
				copy.CopySettingsFrom(variable);
				copy.SetValue(Copy(variable.GetValue(), typeof(object)));
				return copy;
			}

			object FillNull(System.Type declaredType)
			{
				if (declaredType == null || declaredType == typeof(object) || declaredType.IsAbstract || declaredType.IsInterface || declaredType.ContainsGenericParameters)
				{
					return null;
				}

				if (typeof(SharedVariable).IsAssignableFrom(declaredType))
				{
					var none = (SharedVariable)Create(declaredType);
					none.IsNone = true;
					return none;
				}

				if (declaredType.IsArray)
				{
					return System.Array.CreateInstance(declaredType.GetElementType(), 0);
				}

				if (declaredType.IsGenericType && declaredType.GetGenericTypeDefinition() == typeof(List<>))
				{
					return Create(declaredType);
				}

				if (declaredType.IsClass && declaredType.IsDefined(typeof(System.SerializableAttribute), false) && !IsSystemType(declaredType)
					&& !typeof(Object).IsAssignableFrom(declaredType) && !typeof(Task).IsAssignableFrom(declaredType)
					&& HasDefaultConstructor(declaredType) && mFillDepth < kMaxFillDepth)
				{
					mFillDepth++;
					try
					{
						object fresh = Create(declaredType);
						CopyFields(fresh, fresh);
						return fresh;
					}
					finally
					{
						mFillDepth--;
					}
				}

				return null;
			}

			static System.Type ElementType(System.Type listType)
			{
				for (System.Type type = listType; type != null; type = type.BaseType)
				{
					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
					{
						return type.GetGenericArguments()[0];
					}
				}

				return typeof(object);
			}

			public Task Expand(Task task, int depth)
			{
				if (task is BehaviorReference reference)
				{
					reference.Attach(mBehavior);
					ExternalBehavior[] externals = null;
					try
					{
						externals = reference.GetExternalBehaviors();
					}
					catch (System.Exception exception)
					{
						Debug.LogException(exception);
					}

					var roots = new List<Task>();
					if (externals != null)
					{
						if (depth >= kMaxReferenceDepth)
						{
							Debug.LogWarning(string.Format("Behavior '{0}': references nested deeper than {1}, {2} left unexpanded", mBehavior.BehaviorName, kMaxReferenceDepth, reference.FriendlyName));
							return reference;
						}

						foreach (var external in externals)
						{
							if (external != null && external.BehaviorSource.RootTask != null)
							{
								var binder = new Binder(mBehavior);
								foreach (var variable in external.BehaviorSource.Variables)
								{
									binder.Declare(variable);
								}

								roots.Add(binder.CloneTask(external.BehaviorSource.RootTask));
							}
						}
					}

					if (roots.Count == 0)
					{
						return reference;
					}

					Task replacement = roots[0];
					if (roots.Count > 1)
					{
						var sequence = new Sequence();
						sequence.children.AddRange(roots);
						replacement = sequence;
					}

					return Expand(replacement, depth + 1);
				}

				if (task is ParentTask parent)
				{
					for (int i = 0; i < parent.children.Count; ++i)
					{
						parent.children[i] = Expand(parent.children[i], depth);
					}
				}

				return task;
			}
		}
	}
}
