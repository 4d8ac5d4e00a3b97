// Stand-in internals for UnityEngine.Resources: indexes Host.ResourcesPath and builds assets from JSON (ScriptableObjects, GameObject prefab trees, other engine objects) and text files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Resources content is read here from the files under Host.ResourcesPath: JSON files that name
	/// their class in "$type", and plain text files. Unity instead loads assets that its editor has
	/// imported and serialized.
	/// </summary>
	internal static class AssetStore
	{
		/// <summary>
		/// Only these four extensions load as text, plus a .json file when a TextAsset is asked
		/// for. Unity also imports other text formats, such as .html and .yaml, as TextAssets.
		/// </summary>
		static readonly string[] kTextExtensions = { ".txt", ".csv", ".bytes", ".xml" };

		static string sIndexedRoot;
		static Dictionary<string, List<string>> sIndex;
		static List<string> sKeys;
		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Type> sHeaderTypes = new Dictionary<string, Type>();
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();
		static Dictionary<string, List<Type>> sShortNames;
		static int sShortNamesAssemblyCount;

		internal static void Clear()
		{
			sIndex = null;
			sKeys = null;
			sLoaded.Clear();
			sHeaderTypes.Clear();
		}

		internal static void Forget(Object asset)
		{
			var keys = new List<string>();
			foreach (var pair in sLoaded)
			{
				if (ReferenceEquals(pair.Value, asset) || (asset is Component component && ReferenceEquals(pair.Value, component.mGameObject)))
					keys.Add(pair.Key);
			}
			foreach (var key in keys)
				sLoaded.Remove(key);
		}

		// Index -------------------------------------------------------------------------------------

		static bool IsText(string extension) { return Array.IndexOf(kTextExtensions, extension) >= 0; }

		static string Normalize(string path)
		{
			path = (path ?? string.Empty).Replace('\\', '/').Trim().Trim('/');
			while (path.Contains("//"))
				path = path.Replace("//", "/");
			return path.ToLowerInvariant();
		}

		static void EnsureIndex()
		{
			string root = Host.ResourcesPath;
			if (sIndex != null && sIndexedRoot == root)
				return;
			sIndexedRoot = root;
			sIndex = new Dictionary<string, List<string>>();
			if (Directory.Exists(root))
			{
				foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
				{
					string extension = Path.GetExtension(file).ToLowerInvariant();
					if (extension != ".json" && !IsText(extension))
						continue;
					string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
					string key = relative.Substring(0, relative.Length - extension.Length).ToLowerInvariant();
					if (!sIndex.TryGetValue(key, out var files))
						sIndex[key] = files = new List<string>();
					files.Add(file);
				}
			}
			sKeys = new List<string>(sIndex.Keys);
			sKeys.Sort(StringComparer.Ordinal);
		}

		// Load --------------------------------------------------------------------------------------

		internal static Object Load(string path, Type type)
		{
			EnsureIndex();
			return sIndex.TryGetValue(Normalize(path), out var files) ? LoadFrom(files, type) : null;
		}

		/// <summary>Every asset of the type at or below the folder, in path order.</summary>
		internal static List<Object> LoadAll(string folder, Type type)
		{
			EnsureIndex();
			string prefix = Normalize(folder);
			var results = new List<Object>();
			foreach (var key in sKeys.ToArray())
			{
				if (prefix.Length > 0 && key != prefix && !key.StartsWith(prefix + "/", StringComparison.Ordinal))
					continue;
				var files = sIndex[key];
				if (!MayHold(files, type))
					continue;
				var asset = LoadFrom(files, type);
				if (asset != null)
					results.Add(asset);
			}
			return results;
		}

		static Object LoadFrom(List<string> files, Type type)
		{
			// In Unity a .json file under Resources is always a TextAsset. Here it becomes an
			// object of the class named by its "$type", and it is read as text only when a
			// TextAsset is requested or the object does not fit the requested type.
			string json = files.Find(f => f.EndsWith(".json", StringComparison.OrdinalIgnoreCase));
			string text = files.Find(f => IsText(Path.GetExtension(f).ToLowerInvariant()));
			if (type != typeof(TextAsset) && json != null)
			{
				var found = Extract(LoadJson(json), type);
				if (found != null)
					return found;
			}
			if (text != null || (type == typeof(TextAsset) && json != null))
				return Extract(LoadText(text ?? json), type);
			return null;
		}

		static Object Extract(Object asset, Type type)
		{
			if (asset == null)
				return null;
			if (type.IsInstanceOfType(asset))
				return asset;
			if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
				return go.GetComponent(type);
			return null;
		}

		static bool MayHold(List<string> files, Type type)
		{
			foreach (var file in files)
			{
				if (!file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
				{
					if (type.IsAssignableFrom(typeof(TextAsset)))
						return true;
					continue;
				}
				var assetType = HeaderType(file);
				if (assetType == null)
					continue;
				if (type.IsAssignableFrom(assetType))
					return true;
				if (assetType == typeof(GameObject) && (typeof(Component).IsAssignableFrom(type) || type.IsInterface))
					return true;
			}
			return false;
		}

		static Type HeaderType(string file)
		{
			if (sHeaderTypes.TryGetValue(file, out var type))
				return type;
			if (sLoaded.TryGetValue(file, out var loaded) && loaded != null)
				return sHeaderTypes[file] = loaded.GetType();
			try
			{
				using (var document = JsonDocument.Parse(File.ReadAllText(file), JsonIO.kDocumentOptions))
				{
					if (document.RootElement.ValueKind == JsonValueKind.Object && document.RootElement.TryGetProperty("$type", out var name) && name.ValueKind == JsonValueKind.String)
						type = ResolveType(name.GetString());
				}
			}
			catch (Exception)
			{
				type = null;
			}
			sHeaderTypes[file] = type;
			return type;
		}

		static string Relative(string file)
		{
			return Path.GetRelativePath(sIndexedRoot, file).Replace('\\', '/');
		}

		static Object LoadText(string file)
		{
			string key = file + "|text";
			if (sLoaded.TryGetValue(key, out var cached))
				return cached;
			var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file), mIsAsset = true };
			sLoaded[key] = asset;
			return asset;
		}

		static Object LoadJson(string file)
		{
			if (sLoaded.TryGetValue(file, out var cached))
				return cached;
			sLoaded[file] = null;
			string relative = Relative(file);
			string name = Path.GetFileNameWithoutExtension(file);
			try
			{
				using (var document = JsonDocument.Parse(File.ReadAllText(file), JsonIO.kDocumentOptions))
				{
					var root = document.RootElement;
					string typeName = root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$type", out var typeElement) ? typeElement.GetString() : null;
					if (typeName == null)
					{
						Debug.LogError("Resources/" + relative + ": the asset has no \"$type\".");
						return null;
					}
					if (typeName == "GameObject" || typeName == "UnityEngine.GameObject")
						return BuildPrefab(file, relative, name, root);
					var type = ResolveType(typeName);
					if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
					{
						Debug.LogError("Resources/" + relative + ": \"" + typeName + "\" is not an asset type.");
						return null;
					}
					var context = new AssetContext(relative, null);
					var asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateSilently(type) : CreateEngineObject(type, root, context);
					if (asset == null)
						return null;
					asset.name = name;
					asset.mIsAsset = true;
					sLoaded[file] = asset;
					JsonIO.ReadInto(asset, type, root, context, 0);
					if (asset is ScriptableObject scriptable)
						Engine.SendScriptableCreated(scriptable);
					return asset;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Resources/" + relative + ": " + e.Message);
				return sLoaded[file];
			}
		}

		/// <summary>A parameterless constructor if there is one, else the one whose parameters the JSON names (e.g. width, height).</summary>
		static Object CreateEngineObject(Type type, JsonElement json, AssetContext context)
		{
			// Unity builds engine objects such as textures from imported files. Here one is made
			// from its JSON. A parameterless constructor is tried first. Next comes the
			// constructor with the most parameters whose names all match JSON keys with primitive,
			// string or enum parameter types. The last resort is an instance on which no
			// constructor ran. For example, with JSON {"width": 4, "height": 2} and only a (width,
			// height) constructor, the call gets (4, 2), and both keys are marked consumed so
			// ReadInto skips them.
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			if (type.GetConstructor(flags, null, Type.EmptyTypes, null) != null)
				return (Object)Activator.CreateInstance(type, true);
			var constructors = type.GetConstructors(flags);
			Array.Sort(constructors, (a, b) => b.GetParameters().Length.CompareTo(a.GetParameters().Length));
			foreach (var constructor in constructors)
			{
				var parameters = constructor.GetParameters();
				var args = new object[parameters.Length];
				bool usable = true;
				for (int i = 0; i < parameters.Length && usable; ++i)
				{
					var value = FindProperty(json, parameters[i].Name);
					var parameterType = parameters[i].ParameterType;
					usable = value.HasValue && (parameterType.IsPrimitive || parameterType == typeof(string) || parameterType.IsEnum);
					if (usable)
						args[i] = JsonIO.ReadValue(value.Value, parameterType, parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null, context, 1);
				}
				if (!usable)
					continue;
				foreach (var parameter in parameters)
					context.Consumed.Add(parameter.Name.ToLowerInvariant());
				return (Object)constructor.Invoke(args);
			}
			var blank = (Object)RuntimeHelpers.GetUninitializedObject(type);
			blank.AssignId();
			return blank;
		}

		static JsonElement? FindProperty(JsonElement json, string name)
		{
			foreach (var property in json.EnumerateObject())
			{
				if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
					return property.Value;
			}
			return null;
		}

		// Prefabs -----------------------------------------------------------------------------------

		sealed class PendingComponent
		{
			public Component Component;
			public JsonElement Json;
		}

		static readonly HashSet<string> kNodeKeys = new HashSet<string>
		{
			"$type", "name", "active", "layer", "tag", "position", "localPosition", "rotation", "localRotation",
			"eulerAngles", "localEulerAngles", "scale", "localScale", "components", "children",
		};

		/// <summary>Builds the tree first, then fills the fields, so "#path" references find every node.</summary>
		static GameObject BuildPrefab(string file, string relative, string name, JsonElement json)
		{
			// Unity stores prefabs in its own serialized format and links objects inside them by
			// IDs. Here a prefab is a JSON tree of nodes with "components" and "children" lists.
			// Fields inside it point at other nodes of the same tree with "#" path strings.
			var context = new AssetContext(relative, null);
			var pending = new List<PendingComponent>();
			Engine.sCreatingAsset++;
			try
			{
				var root = BuildNode(json, null, name, pending, context);
				context.Root = root;
				sLoaded[file] = root;
				context.Consumed.Add("enabled");
				foreach (var entry in pending)
				{
					if (entry.Component is Behaviour behaviour && entry.Json.TryGetProperty("enabled", out var enabled) && (enabled.ValueKind == JsonValueKind.True || enabled.ValueKind == JsonValueKind.False))
						behaviour.mEnabled = enabled.ValueKind == JsonValueKind.True;
					JsonIO.ReadInto(entry.Component, entry.Component.GetType(), entry.Json, context, 0);
				}
				MarkAsset(root);
				return root;
			}
			finally
			{
				Engine.sCreatingAsset--;
			}
		}

		static GameObject BuildNode(JsonElement json, Transform parent, string name, List<PendingComponent> pending, AssetContext context)
		{
			if (name == null)
				name = json.TryGetProperty("name", out var nameElement) && nameElement.ValueKind == JsonValueKind.String ? nameElement.GetString() : "GameObject";
			var componentTypes = new List<KeyValuePair<Type, JsonElement>>();
			bool rect = false;
			if (json.TryGetProperty("components", out var components) && components.ValueKind == JsonValueKind.Array)
			{
				foreach (var entry in components.EnumerateArray())
				{
					string typeName = entry.ValueKind == JsonValueKind.Object && entry.TryGetProperty("$type", out var t) ? t.GetString() : null;
					var type = typeName != null ? ResolveType(typeName) : null;
					if (type == null || !typeof(Component).IsAssignableFrom(type))
					{
						context.Warn("\"" + typeName + "\" on " + name + " is not a component type");
						continue;
					}
					rect |= type == typeof(RectTransform);
					componentTypes.Add(new KeyValuePair<Type, JsonElement>(type, entry));
				}
			}

			var go = new GameObject(name, null, rect);
			if (parent != null)
				go.mTransform.Attach(parent);
			ReadNode(go, json, context);

			var autoAdded = new List<Component>();
			foreach (var pair in componentTypes)
			{
				Component component;
				if (typeof(Transform).IsAssignableFrom(pair.Key))
				{
					component = go.mTransform;
				}
				else
				{
					component = autoAdded.Find(c => c.GetType() == pair.Key);
					if (component != null)
					{
						autoAdded.Remove(component);
					}
					else
					{
						int before = go.mComponents.Count;
						component = go.AddComponent(pair.Key);
						for (int i = before; i < go.mComponents.Count; ++i)
						{
							if (!ReferenceEquals(go.mComponents[i], component))
								autoAdded.Add(go.mComponents[i]);
						}
					}
				}
				if (component != null)
					pending.Add(new PendingComponent { Component = component, Json = pair.Value });
			}

			if (json.TryGetProperty("children", out var children) && children.ValueKind == JsonValueKind.Array)
			{
				foreach (var child in children.EnumerateArray())
					BuildNode(child, go.mTransform, null, pending, context);
			}
			return go;
		}

		static void ReadNode(GameObject go, JsonElement json, AssetContext context)
		{
			var transform = go.mTransform;
			foreach (var property in json.EnumerateObject())
			{
				var value = property.Value;
				switch (property.Name)
				{
					case "active":
						go.mActiveSelf = value.ValueKind != JsonValueKind.False;
						break;
					case "layer":
						go.layer = (int)JsonIO.ReadValue(value, typeof(int), 0, context, 1);
						break;
					case "tag":
						go.tag = value.GetString();
						break;
					case "position":
					case "localPosition":
						transform.localPosition = (Vector3)JsonIO.ReadValue(value, typeof(Vector3), transform.localPosition, context, 1);
						break;
					case "rotation":
					case "localRotation":
						if (value.ValueKind == JsonValueKind.Object && value.TryGetProperty("w", out _))
							transform.localRotation = (Quaternion)JsonIO.ReadValue(value, typeof(Quaternion), transform.localRotation, context, 1);
						else
							transform.localEulerAngles = (Vector3)JsonIO.ReadValue(value, typeof(Vector3), new Vector3(0f, 0f, 0f), context, 1);
						break;
					case "eulerAngles":
					case "localEulerAngles":
						transform.localEulerAngles = (Vector3)JsonIO.ReadValue(value, typeof(Vector3), new Vector3(0f, 0f, 0f), context, 1);
						break;
					case "scale":
					case "localScale":
						transform.localScale = (Vector3)JsonIO.ReadValue(value, typeof(Vector3), transform.localScale, context, 1);
						break;
					default:
						if (!kNodeKeys.Contains(property.Name))
							context.Warn("unknown GameObject key '" + property.Name + "' on " + go.name);
						break;
				}
			}
		}

		static void MarkAsset(GameObject go)
		{
			go.mIsAsset = true;
			foreach (var component in go.mComponents)
				component.mIsAsset = true;
			foreach (var child in go.mTransform.mChildren)
				MarkAsset(child.mGameObject);
		}

		// Types -------------------------------------------------------------------------------------

		/// <summary>A type by full name ("Landetor.ZoneData", "UnityEngine.RectTransform") or by short name.</summary>
		internal static Type ResolveType(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (sTypes.TryGetValue(name, out var type))
				return type;
			if (name == "GameObject")
				return sTypes[name] = typeof(GameObject);
			type = Type.GetType(name, false);
			if (type == null)
			{
				foreach (var assembly in LoadedAssemblies())
				{
					type = assembly.GetType(name, false);
					if (type != null)
						break;
				}
			}
			if (type == null)
			{
				var assemblies = LoadedAssemblies();
				if (sShortNames == null || sShortNamesAssemblyCount != assemblies.Count)
				{
					sShortNamesAssemblyCount = assemblies.Count;
					sShortNames = new Dictionary<string, List<Type>>();
					foreach (var assembly in assemblies)
					{
						Type[] types;
						try
						{
							types = assembly.GetTypes();
						}
						catch (ReflectionTypeLoadException e)
						{
							types = e.Types;
						}
						foreach (var t in types)
						{
							if (t == null)
								continue;
							if (!sShortNames.TryGetValue(t.Name, out var list))
								sShortNames[t.Name] = list = new List<Type>();
							list.Add(t);
						}
					}
				}
				if (sShortNames.TryGetValue(name, out var candidates))
				{
					type = candidates.Find(t => typeof(Object).IsAssignableFrom(t)) ?? candidates[0];
					if (candidates.Count > 1)
						Debug.LogWarning("Resources: the short type name \"" + name + "\" is ambiguous; using " + type.FullName + ".");
				}
			}
			if (type != null)
				sTypes[name] = type;
			return type;
		}

		static List<Assembly> LoadedAssemblies()
		{
			var loaded = new List<Assembly>();
			var names = new HashSet<string>();
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (IsSystem(assembly.GetName().Name) || assembly.IsDynamic)
					continue;
				loaded.Add(assembly);
				names.Add(assembly.GetName().Name);
			}
			// Scripts not touched yet are not loaded: follow the references of what is.
			foreach (var assembly in loaded.ToArray())
			{
				foreach (var reference in assembly.GetReferencedAssemblies())
				{
					if (IsSystem(reference.Name) || names.Contains(reference.Name))
						continue;
					names.Add(reference.Name);
					try
					{
						loaded.Add(Assembly.Load(reference));
					}
					catch (Exception)
					{
					}
				}
			}
			return loaded;
		}

		static bool IsSystem(string name)
		{
			return name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft", StringComparison.Ordinal)
				|| name == "mscorlib" || name == "netstandard" || name.StartsWith("xunit", StringComparison.Ordinal);
		}

		// References --------------------------------------------------------------------------------

		/// <summary>Reads "@Resources/path" and "#child/path[:Type]" references and reports problems with the file name.</summary>
		sealed class AssetContext : JsonReadContext
		{
			readonly string mRelative;
			public GameObject Root;
			public readonly HashSet<string> Consumed = new HashSet<string>();

			public AssetContext(string relative, GameObject root)
			{
				mRelative = relative;
				Root = root;
			}

			internal override bool AllowProperties { get { return true; } }

			internal override bool Skip(string key) { return Consumed.Contains(key.ToLowerInvariant()); }

			internal override void Warn(string message)
			{
				Debug.LogWarning("Resources/" + mRelative + ": " + message);
			}

			internal override Object ResolveReference(JsonElement element, Type type)
			{
				if (element.ValueKind != JsonValueKind.String)
					return base.ResolveReference(element, type);
				string text = element.GetString();
				if (string.IsNullOrEmpty(text))
					return null;
				// Fields that point at another asset name it by its Resources path after "@".
				// Unity's serialized data links assets by asset references instead.
				if (text[0] == '@')
				{
					var found = Load(text.Substring(1), type);
					if (found == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type)))
						Warn("'" + text + "' is not a " + type.Name + " under Resources");
					return found;
				}
				if (text[0] == '#')
					return ResolveInTree(text, type);
				Warn("'" + text + "' is not a reference (\"@path\" or \"#path\")");
				return null;
			}

			Object ResolveInTree(string text, Type type)
			{
				if (Root == null)
				{
					Warn("'" + text + "': \"#\" references work only inside a prefab");
					return null;
				}
				string path = text.Substring(1);
				string typeName = null;
				int colon = path.LastIndexOf(':');
				if (colon >= 0)
				{
					typeName = path.Substring(colon + 1);
					path = path.Substring(0, colon);
				}
				var node = path.Length == 0 ? Root.mTransform : Root.mTransform.Find(path);
				if (node == null)
				{
					Warn("'" + text + "': no such child");
					return null;
				}
				Object found;
				if (typeName != null)
				{
					var componentType = ResolveType(typeName);
					found = componentType != null ? node.mGameObject.GetComponent(componentType) : null;
				}
				else if (type.IsAssignableFrom(typeof(GameObject)))
				{
					found = node.mGameObject;
				}
				else
				{
					found = typeof(Component).IsAssignableFrom(type) ? node.mGameObject.GetComponent(type) : null;
				}
				if (found == null || !type.IsInstanceOfType(found))
				{
					Warn("'" + text + "' is not a " + type.Name);
					return null;
				}
				return found;
			}
		}
	}
}
