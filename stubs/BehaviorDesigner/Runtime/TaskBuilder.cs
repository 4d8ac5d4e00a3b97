// Stand-in for Behavior Designer's task inspector: sets task fields by name when a tree is built in code.
using System.Reflection;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// Task fields are mostly private [SerializeField]s that the editor fills in; these set them from
	/// code. A path may walk into nested objects ("m_data.min"), which are created when null.
	/// </summary>
	public static class TaskBuilder
	{
		const BindingFlags kFieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Sets the field to the value. A plain value for a shared-variable field is stored in a new,
		/// unnamed variable of the field's type; numbers and enum names are converted to the field's type.
		/// </summary>
		public static T With<T>(this T task, string path, object value) where T : Task
		{
			FieldInfo field = Resolve(task, path, out object owner);
			System.Type fieldType = field.FieldType;
			if (typeof(SharedVariable).IsAssignableFrom(fieldType) && !(value is SharedVariable))
			{
				var variable = (SharedVariable)System.Activator.CreateInstance(fieldType.IsAbstract ? typeof(NamedVariable) : fieldType, true);
				variable.SetValue(value);
				value = variable;
			}
			else if (value != null && !fieldType.IsInstanceOfType(value))
			{
				value = SharedVariable.ConvertValue(value, fieldType);
			}

			field.SetValue(owner, value);
			return task;
		}

		/// <summary>
		/// Points a shared-variable field at the Behavior's variable of that name (or the global one),
		/// bound when a Behavior takes the tree.
		/// </summary>
		public static T Ref<T>(this T task, string path, string variableName, bool global = false) where T : Task
		{
			FieldInfo field = Resolve(task, path, out object owner);
			if (!typeof(SharedVariable).IsAssignableFrom(field.FieldType))
			{
				throw new System.ArgumentException(string.Format("{0}.{1} is not a shared variable", task.GetType().Name, path));
			}

			var variable = (SharedVariable)System.Activator.CreateInstance(field.FieldType.IsAbstract ? typeof(NamedVariable) : field.FieldType, true);
			variable.Name = variableName;
			if (global)
			{
				variable.IsGlobal = true;
			}
			else
			{
				variable.IsShared = true;
			}

			field.SetValue(owner, variable);
			return task;
		}

		static FieldInfo Resolve(object root, string path, out object owner)
		{
			string[] names = path.Split('.');
			owner = root;
			for (int i = 0; i < names.Length - 1; ++i)
			{
				FieldInfo step = Find(owner.GetType(), names[i]);
				object next = step.GetValue(owner);
				if (next == null)
				{
					next = System.Activator.CreateInstance(step.FieldType, true);
					step.SetValue(owner, next);
				}

				owner = next;
			}

			return Find(owner.GetType(), names[names.Length - 1]);
		}

		static FieldInfo Find(System.Type type, string name)
		{
			for (System.Type current = type; current != null; current = current.BaseType)
			{
				FieldInfo field = current.GetField(name, kFieldFlags);
				if (field != null)
				{
					return field;
				}
			}

			throw new System.MissingFieldException(type.FullName, name);
		}
	}
}
