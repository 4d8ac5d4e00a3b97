// Stand-in internals for Unity's JSON serialization: reads JSON into serialized fields and writes them out, shared by JsonUtility and the Resources loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>How references are read and problems reported; JsonUtility's own reads {"instanceID": n}.</summary>
	internal class JsonReadContext
	{
		/// <summary>The asset loader also sets public properties named in the JSON.</summary>
		internal virtual bool AllowProperties { get { return false; } }

		internal virtual Object ResolveReference(JsonElement element, Type type)
		{
			if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty("instanceID", out var id) && id.TryGetInt32(out int instanceId))
			{
				var found = Object.FindById(instanceId);
				return found != null && type.IsInstanceOfType(found) ? found : null;
			}
			return null;
		}

		internal virtual void Warn(string message)
		{
		}

		/// <summary>Keys already used elsewhere (constructor arguments, "enabled").</summary>
		internal virtual bool Skip(string key)
		{
			return false;
		}
	}

	internal static class JsonIO
	{
		internal static readonly JsonDocumentOptions kDocumentOptions = new JsonDocumentOptions
		{
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
		};

		// Reading -------------------------------------------------------------------------------------

		/// <summary>Sets the fields of target named by the JSON object; returns target (the box, for a struct).</summary>
		internal static object ReadInto(object target, Type type, JsonElement json, JsonReadContext context, int depth)
		{
			var layout = SerializedFields.Get(type);
			foreach (var property in json.EnumerateObject())
			{
				if (property.Name.StartsWith("$") || context.Skip(property.Name))
					continue;
				if (context.AllowProperties && SerializedFields.IsStubType(type) && TrySetProperty(target, type, property, context, depth))
					continue;
				var member = FindMember(layout, property.Name);
				if (member != null)
				{
					var field = member.Field;
					field.SetValue(target, ReadValue(property.Value, field.FieldType, field.GetValue(target), context, depth + 1));
					continue;
				}
				if (context.AllowProperties && TrySetProperty(target, type, property, context, depth))
					continue;
				context.Warn(type.FullName + " has no serialized field '" + property.Name + "'");
			}
			SerializedFields.EnsureDefaults(target, depth);
			(target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			return target;
		}

		static SerializedFields.Member FindMember(SerializedFields.Layout layout, string key)
		{
			if (layout.ByKey.TryGetValue(key, out var member))
				return member;
			// When no field has exactly this key, a field whose name differs only in letter case
			// is taken instead; Unity's JsonUtility matches field names exactly, so such a key
			// sets nothing there.
			foreach (var pair in layout.ByKey)
			{
				if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase))
					return pair.Value;
			}
			return null;
		}

		static bool TrySetProperty(object target, Type type, JsonProperty json, JsonReadContext context, int depth)
		{
			var property = type.GetProperty(json.Name, BindingFlags.Instance | BindingFlags.Public);
			if (property == null || !property.CanWrite || property.GetIndexParameters().Length > 0 || property.GetSetMethod() == null)
				return false;
			var current = property.CanRead ? property.GetValue(target) : null;
			property.SetValue(target, ReadValue(json.Value, property.PropertyType, current, context, depth + 1));
			return true;
		}

		internal static object ReadValue(JsonElement json, Type type, object existing, JsonReadContext context, int depth)
		{
			try
			{
				return ReadValueUnchecked(json, type, existing, context, depth);
			}
			catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException || e is InvalidOperationException)
			{
				context.Warn("can't read " + json.GetRawText() + " as " + type.Name + ": " + e.Message);
				return existing;
			}
		}

		static object ReadValueUnchecked(JsonElement json, Type type, object existing, JsonReadContext context, int depth)
		{
			var kind = json.ValueKind;
			if (type == typeof(string))
			{
				if (kind == JsonValueKind.String)
					return json.GetString();
				if (kind == JsonValueKind.Null)
					return null;
				if (kind == JsonValueKind.Number || kind == JsonValueKind.True || kind == JsonValueKind.False)
					return json.GetRawText();
				throw new FormatException("not a string");
			}
			if (type.IsEnum)
			{
				if (kind == JsonValueKind.Number)
					return Enum.ToObject(type, json.GetInt64());
				if (kind == JsonValueKind.String)
					return Enum.Parse(type, json.GetString(), true);
				throw new FormatException("not an enum value");
			}
			if (type.IsPrimitive)
				return ReadPrimitive(json, type);
			if (typeof(Object).IsAssignableFrom(type))
				return kind == JsonValueKind.Null ? null : context.ResolveReference(json, type);
			if (type.IsArray || SerializedFields.IsList(type))
			{
				var elementType = SerializedFields.ElementType(type);
				var items = new List<object>();
				if (kind == JsonValueKind.Array)
				{
					foreach (var item in json.EnumerateArray())
						items.Add(ReadValue(item, elementType, null, context, depth + 1));
				}
				else if (kind != JsonValueKind.Null)
				{
					throw new FormatException("not an array");
				}
				if (type.IsArray)
				{
					var array = Array.CreateInstance(elementType, items.Count);
					for (int i = 0; i < items.Count; ++i)
						array.SetValue(items[i] ?? (elementType.IsValueType ? Activator.CreateInstance(elementType) : null), i);
					return array;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in items)
					list.Add(item ?? (elementType.IsValueType ? Activator.CreateInstance(elementType) : null));
				return list;
			}
			if (kind == JsonValueKind.Null)
				return type.IsValueType ? existing ?? Activator.CreateInstance(type) : null;
			if (kind == JsonValueKind.Object && json.TryGetProperty("$type", out var named) && named.ValueKind == JsonValueKind.String)
			{
				// A [SerializeReference] value: the class it names, read with no depth limit of its own.
				var actual = AssetStore.ResolveType(named.GetString());
				if (actual == null || !type.IsAssignableFrom(actual) || actual.IsAbstract)
					throw new InvalidCastException("\"" + named.GetString() + "\" is no " + type.Name);
				return ReadInto(SerializedFields.CreateInstance(actual), actual, json, context, 0);
			}
			if (depth > SerializedFields.kMaxDepth)
				return existing;
			var target = existing ?? SerializedFields.CreateInstance(type);
			if (kind == JsonValueKind.Number && type.IsValueType)
			{
				// A one-number struct such as LayerMask may be written as the number alone.
				var members = SerializedFields.Get(type).Members;
				if (members.Length == 1 && members[0].Field.FieldType.IsPrimitive)
				{
					members[0].Field.SetValue(target, ReadPrimitive(json, members[0].Field.FieldType));
					return target;
				}
			}
			if (kind != JsonValueKind.Object)
				throw new FormatException("not an object");
			return ReadInto(target, type, json, context, depth);
		}

		static object ReadPrimitive(JsonElement json, Type type)
		{
			switch (json.ValueKind)
			{
				case JsonValueKind.True:
				case JsonValueKind.False:
					bool flag = json.ValueKind == JsonValueKind.True;
					return type == typeof(bool) ? flag : Convert.ChangeType(flag ? 1 : 0, type, CultureInfo.InvariantCulture);
				case JsonValueKind.Number:
					if (type == typeof(float))
						return (float)json.GetDouble();
					if (type == typeof(double))
						return json.GetDouble();
					if (type == typeof(bool))
						return json.GetDouble() != 0.0;
					if (type == typeof(char))
						return (char)json.GetInt32();
					if (type == typeof(ulong) && json.TryGetUInt64(out ulong unsigned))
						return unsigned;
					if (json.TryGetInt64(out long whole))
						return Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
					return Convert.ChangeType(Math.Round(json.GetDouble()), type, CultureInfo.InvariantCulture);
				case JsonValueKind.String:
					string text = json.GetString();
					if (type == typeof(char))
						return text.Length > 0 ? text[0] : '\0';
					if (type == typeof(bool))
						return bool.Parse(text);
					return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
				default:
					throw new FormatException("not a number");
			}
		}

		// Writing -------------------------------------------------------------------------------------

		internal static void WriteObject(Utf8JsonWriter writer, object value, Type type, int depth)
		{
			(value as ISerializationCallbackReceiver)?.OnBeforeSerialize();
			writer.WriteStartObject();
			if (depth <= SerializedFields.kMaxDepth)
			{
				foreach (var member in SerializedFields.Get(type).Members)
				{
					writer.WritePropertyName(member.Key);
					WriteValue(writer, member.Field.GetValue(value), member.Field.FieldType, depth + 1);
				}
			}
			writer.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
		{
			if (type == typeof(string))
			{
				writer.WriteStringValue((string)value ?? string.Empty);
			}
			else if (type == typeof(bool))
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (type.IsEnum)
			{
				writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else if (type == typeof(float) || type == typeof(double))
			{
				double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				if (double.IsNaN(number) || double.IsInfinity(number))
					writer.WriteStringValue(number.ToString(CultureInfo.InvariantCulture));
				else if (type == typeof(float))
					writer.WriteNumberValue((float)value);
				else
					writer.WriteNumberValue(number);
			}
			else if (type == typeof(char))
			{
				writer.WriteNumberValue((int)(char)value);
			}
			else if (type == typeof(ulong))
			{
				writer.WriteNumberValue((ulong)value);
			}
			else if (type.IsPrimitive)
			{
				writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			else if (typeof(Object).IsAssignableFrom(type))
			{
				writer.WriteStartObject();
				writer.WriteNumber("instanceID", value is Object reference && reference ? reference.GetInstanceID() : 0);
				writer.WriteEndObject();
			}
			else if (type.IsArray || SerializedFields.IsList(type))
			{
				var elementType = SerializedFields.ElementType(type);
				writer.WriteStartArray();
				if (value != null)
				{
					foreach (var item in (IEnumerable)value)
						WriteValue(writer, item, elementType, depth + 1);
				}
				writer.WriteEndArray();
			}
			else
			{
				WriteObject(writer, value ?? SerializedFields.CreateInstance(type), type, depth);
			}
		}
	}
}
