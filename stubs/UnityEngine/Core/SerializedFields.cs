// Stand-in internals for Unity's serializer: which fields of a type are serialized (public or [SerializeField], Unity's type rules), shared by JsonUtility, Instantiate and the asset loader.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Serialization;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		internal sealed class Member
		{
			public FieldInfo Field;
			public string Key;
		}

		internal sealed class Layout
		{
			public Member[] Members;
			public Dictionary<string, Member> ByKey;
		}

		internal const int kMaxDepth = 10;

		static readonly Dictionary<Type, Layout> sLayouts = new Dictionary<Type, Layout>();
		static readonly Dictionary<Type, bool> sSerializable = new Dictionary<Type, bool>();
		static readonly Assembly sStubAssembly = typeof(Object).Assembly;

		/// <summary>Types of the stand-in libraries themselves: their value types and classes count as serializable, and their fields also answer to names without m_/m prefixes.</summary>
		internal static bool IsStubType(Type type)
		{
			return type.Assembly == sStubAssembly;
		}

		static bool IsCoreBase(Type type)
		{
			return type == typeof(object) || type == typeof(ValueType) || type == typeof(Object) || type == typeof(Component)
				|| type == typeof(Behaviour) || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject)
				|| type == typeof(Transform) || type == typeof(RectTransform) || type == typeof(GameObject);
		}

		internal static Layout Get(Type type)
		{
			if (sLayouts.TryGetValue(type, out var layout))
				return layout;
			var chain = new List<Type>();
			for (var t = type; t != null && !IsCoreBase(t); t = t.BaseType)
				chain.Insert(0, t);
			var members = new List<Member>();
			var byKey = new Dictionary<string, Member>();
			foreach (var t in chain)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				foreach (var field in t.GetFields(flags))
				{
					if (!IsSerializedField(field))
						continue;
					var member = new Member { Field = field, Key = IsStubType(t) ? StubKey(field.Name) : field.Name };
					members.Add(member);
					byKey[member.Key] = member;
					byKey.TryAdd(field.Name, member);
					foreach (FormerlySerializedAsAttribute old in field.GetCustomAttributes(typeof(FormerlySerializedAsAttribute), false))
						byKey.TryAdd(old.oldName, member);
				}
			}
			layout = new Layout { Members = members.ToArray(), ByKey = byKey };
			sLayouts[type] = layout;
			return layout;
		}

		static bool IsSerializedField(FieldInfo field)
		{
			if (field.IsStatic || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (field.IsInitOnly)
				return false;
			if (field.IsDefined(typeof(SerializeReference), true))
				return !field.FieldType.IsValueType && !typeof(Object).IsAssignableFrom(field.FieldType);
			if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
				return false;
			// A task's field of the abstract SharedVariable holds the class its value names with "$type", as Behavior Designer's own serializer keeps it.
			if (field.FieldType == typeof(BehaviorDesigner.Runtime.SharedVariable))
				return true;
			return IsSerializableType(field.FieldType);
		}

		/// <summary>"m_Color", "mColor", "_color" and an auto-property's backing field all read as "color".</summary>
		static string StubKey(string name)
		{
			if (name.StartsWith("<"))
			{
				int end = name.IndexOf('>');
				return end > 1 ? name.Substring(1, end - 1) : name;
			}
			string rest = null;
			if (name.StartsWith("m_") && name.Length > 2)
				rest = name.Substring(2);
			else if (name.Length > 1 && name[0] == 'm' && char.IsUpper(name[1]))
				rest = name.Substring(1);
			else if (name.StartsWith("_") && name.Length > 1)
				rest = name.Substring(1);
			return rest == null ? name : char.ToLowerInvariant(rest[0]) + rest.Substring(1);
		}

		internal static bool IsList(Type type)
		{
			return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static Type ElementType(Type type)
		{
			return type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
		}

		/// <summary>Unity's rules: primitives, strings, enums, object references, Unity value types, [Serializable] classes and structs, and one level of arrays/lists of those.</summary>
		internal static bool IsSerializableType(Type type)
		{
			if (sSerializable.TryGetValue(type, out bool result))
				return result;
			sSerializable[type] = false;
			result = Compute(type);
			sSerializable[type] = result;
			return result;
		}

		static bool Compute(Type type)
		{
			if (type.IsPrimitive)
				return type != typeof(IntPtr) && type != typeof(UIntPtr);
			if (type == typeof(string) || type.IsEnum || typeof(Object).IsAssignableFrom(type))
				return true;
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer || type.IsByRef)
				return false;
			if (type.IsArray || IsList(type))
			{
				if (type.IsArray && type.GetArrayRank() != 1)
					return false;
				var element = ElementType(type);
				return !element.IsArray && !IsList(element) && IsSerializableType(element);
			}
			if (type.IsInterface || type.IsAbstract || type.IsGenericTypeDefinition || type.ContainsGenericParameters)
				return false;
			if (type.Assembly == typeof(object).Assembly || (type.Namespace != null && type.Namespace.StartsWith("System")))
				return false;
			if (IsStubType(type))
				return true;
			return type.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static object CreateInstance(Type type)
		{
			if (type.IsValueType)
				return Activator.CreateInstance(type);
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		/// <summary>Unity never leaves a serialized field null unless it is an object reference: strings read "", lists and arrays empty, nested serializable data a new instance.</summary>
		internal static void EnsureDefaults(object target, int depth)
		{
			if (target == null || depth > kMaxDepth)
				return;
			foreach (var member in Get(target.GetType()).Members)
			{
				var type = member.Field.FieldType;
				if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum)
					continue;
				var value = member.Field.GetValue(target);
				if (value == null)
				{
					if (type == typeof(string))
						value = string.Empty;
					else if (type.IsArray)
						value = Array.CreateInstance(type.GetElementType(), 0);
					else if (IsList(type))
						value = Activator.CreateInstance(type);
					else if (!type.IsValueType && !type.IsAbstract)
						value = CreateInstance(type);
					member.Field.SetValue(target, value);
				}
				if (value != null && !type.IsValueType && value is not string && value is not System.Collections.IEnumerable)
					EnsureDefaults(value, depth + 1);
			}
		}

		/// <summary>A copy of a serialized value: references stay (or map to their clones), nested data is copied.</summary>
		internal static object CloneValue(object value, Dictionary<Object, Object> remap, int depth)
		{
			if (value == null)
				return null;
			if (value is Object reference)
				return remap != null && remap.TryGetValue(reference, out var mapped) ? mapped : reference;
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string)
				return value;
			if (depth > kMaxDepth)
				return null;
			if (type.IsArray)
			{
				var source = (Array)value;
				var copy = Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; ++i)
					copy.SetValue(CloneValue(source.GetValue(i), remap, depth + 1), i);
				return copy;
			}
			if (IsList(type))
			{
				var source = (System.Collections.IList)value;
				var copy = (System.Collections.IList)Activator.CreateInstance(type, source.Count);
				foreach (var item in source)
					copy.Add(CloneValue(item, remap, depth + 1));
				return copy;
			}
			if (type.IsValueType && IsStubType(type))
				return value;
			var clone = type.IsValueType ? RuntimeHelpers.GetObjectValue(value) : CreateInstance(type);
			CopyFields(value, clone, type, remap, depth + 1);
			return clone;
		}

		/// <summary>Copies every serialized field of source into target (the same type), with the serialization callbacks.</summary>
		internal static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> remap, int depth)
		{
			(source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			foreach (var member in Get(type).Members)
				member.Field.SetValue(target, CloneValue(member.Field.GetValue(source), remap, depth));
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
		}
	}
}
