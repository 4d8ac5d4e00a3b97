// Stand-in for UnityEngine.Serialization.FormerlySerializedAsAttribute: an old field name the serializer also accepts.
using System;

namespace UnityEngine.Serialization
{
	/// <summary>Older names under which a field's value may be found in serialized data.</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		readonly string mOldName;

		public FormerlySerializedAsAttribute(string oldName) { mOldName = oldName; }

		public string oldName { get { return mOldName; } }
	}
}
