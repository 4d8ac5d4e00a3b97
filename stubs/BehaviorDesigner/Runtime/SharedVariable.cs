// Stand-in for Behavior Designer's shared variables: named values that tasks, trees and the global set share.
using System.Globalization;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
	/// <summary>
	/// A value a task reads or writes through a field. A variable with a Name is shared by name:
	/// when a tree is bound to a Behavior, the task field is pointed at the Behavior's variable of
	/// that name (or, with IsGlobal, at the GlobalVariables one). A variable without a name belongs
	/// to the task alone. A task field left null is filled with a placeholder whose IsNone is true.
	/// </summary>
	[System.Serializable]
	public abstract class SharedVariable
	{
		[SerializeField] string mName;
		[SerializeField] bool mIsShared;
		[SerializeField] bool mIsGlobal;
		[SerializeField] bool mIsNone;

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		/// <summary>True when the variable belongs to a Behavior's (or the global) named set.</summary>
		public bool IsShared
		{
			get { return mIsShared || mIsGlobal; }
			set { mIsShared = value; }
		}

		public bool IsGlobal
		{
			get { return mIsGlobal; }
			set { mIsGlobal = value; }
		}

		/// <summary>True for the placeholder put into a task field that the tree left unset.</summary>
		public bool IsNone
		{
			get { return mIsNone; }
			internal set { mIsNone = value; }
		}

		public abstract object GetValue();

		public abstract void SetValue(object value);

		/// <summary>Number / enum / string conversion used when a value of another type is stored.</summary>
		internal static object ConvertValue(object value, System.Type type)
		{
			if (type.IsEnum)
			{
				return value is string text ? System.Enum.Parse(type, text) : System.Enum.ToObject(type, value);
			}

			if (value is System.IConvertible && typeof(System.IConvertible).IsAssignableFrom(type))
			{
				return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}

			throw new System.InvalidCastException(string.Format("Cannot store a {0} as a {1}", value.GetType().Name, type.Name));
		}

		internal void CopySettingsFrom(SharedVariable other)
		{
			mName = other.mName;
			mIsShared = other.mIsShared;
			mIsGlobal = other.mIsGlobal;
			mIsNone = other.mIsNone;
		}
	}

	[System.Serializable]
	public abstract class SharedVariable<T> : SharedVariable
	{
		[SerializeField] protected T mValue;

		public T Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		public override object GetValue()
		{
			return mValue;
		}

		/// <summary>
		/// Accepts a T, null (the default of T), or a number / enum / string convertible to T.
		/// </summary>
		public override void SetValue(object value)
		{
			if (value == null)
			{
				mValue = default(T);
			}
			else if (value is T typed)
			{
				mValue = typed;
			}
			else
			{
				mValue = (T)ConvertValue(value, typeof(T));
			}
		}

		public override string ToString()
		{
			object value = mValue;
			return value == null ? "null" : value.ToString();
		}
	}

	[System.Serializable]
	public class SharedBool : SharedVariable<bool>
	{
		public static implicit operator SharedBool(bool value) { return new SharedBool { mValue = value }; }
	}

	[System.Serializable]
	public class SharedInt : SharedVariable<int>
	{
		public static implicit operator SharedInt(int value) { return new SharedInt { mValue = value }; }
	}

	[System.Serializable]
	public class SharedFloat : SharedVariable<float>
	{
		public static implicit operator SharedFloat(float value) { return new SharedFloat { mValue = value }; }
	}

	[System.Serializable]
	public class SharedString : SharedVariable<string>
	{
		public static implicit operator SharedString(string value) { return new SharedString { mValue = value }; }
	}

	[System.Serializable]
	public class SharedVector2 : SharedVariable<Vector2>
	{
		public static implicit operator SharedVector2(Vector2 value) { return new SharedVector2 { mValue = value }; }
	}

	[System.Serializable]
	public class SharedVector3 : SharedVariable<Vector3>
	{
		public static implicit operator SharedVector3(Vector3 value) { return new SharedVector3 { mValue = value }; }
	}

	[System.Serializable]
	public class SharedColor : SharedVariable<Color>
	{
		public static implicit operator SharedColor(Color value) { return new SharedColor { mValue = value }; }
	}

	[System.Serializable]
	public class SharedGameObject : SharedVariable<GameObject>
	{
		public static implicit operator SharedGameObject(GameObject value) { return new SharedGameObject { mValue = value }; }
	}

	[System.Serializable]
	public class SharedTransform : SharedVariable<Transform>
	{
		public static implicit operator SharedTransform(Transform value) { return new SharedTransform { mValue = value }; }
	}

	/// <summary>
	/// Holder made by TaskBuilder.Ref for a field typed as the abstract SharedVariable; binding
	/// replaces it with the named variable (or keeps it as an object-valued one).
	/// </summary>
	[System.Serializable]
	internal sealed class NamedVariable : SharedVariable<object>
	{
	}
}
