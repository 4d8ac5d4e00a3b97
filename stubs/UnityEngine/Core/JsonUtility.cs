// Stand-in for UnityEngine.JsonUtility: real JSON of an object's serialized fields (public and [SerializeField], nested [Serializable] types, lists, arrays; enums as numbers).
using System;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		/// <summary>The object's serialized fields as JSON; pretty printing indents by four spaces.</summary>
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return string.Empty;
			var options = new JsonWriterOptions
			{
				Indented = prettyPrint,
				IndentSize = 4,
				Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			};
			using (var stream = new MemoryStream())
			{
				using (var writer = new Utf8JsonWriter(stream, options))
					JsonIO.WriteObject(writer, obj, obj.GetType(), 0);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static T FromJson<T>(string json)
		{
			return (T)FromJson(json, typeof(T));
		}

		public static object FromJson(string json, Type type)
		{
			if (type == null)
				throw new ArgumentNullException(nameof(type));
			if (typeof(Object).IsAssignableFrom(type))
				throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			if (string.IsNullOrWhiteSpace(json))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			return Read(json, SerializedFields.CreateInstance(type), type);
		}

		static object Read(string json, object target, Type type)
		{
			JsonDocument document;
			try
			{
				document = JsonDocument.Parse(json, JsonIO.kDocumentOptions);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			using (document)
			{
				if (document.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				return JsonIO.ReadInto(target, type, document.RootElement, new JsonReadContext(), 0);
			}
		}
	}
}
