// Stand-in for UnityEngine's Shader: named shaders, a stable property-id table and the global shader values (kept, never drawn with).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> sPropertyIds = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		static readonly Dictionary<int, float> sGlobalFloats = new Dictionary<int, float>();
		static readonly Dictionary<int, int> sGlobalInts = new Dictionary<int, int>();
		static readonly Dictionary<int, Color> sGlobalColors = new Dictionary<int, Color>();
		static readonly Dictionary<int, Vector4> sGlobalVectors = new Dictionary<int, Vector4>();
		static readonly Dictionary<int, Matrix4x4> sGlobalMatrices = new Dictionary<int, Matrix4x4>();
		static readonly Dictionary<int, Texture> sGlobalTextures = new Dictionary<int, Texture>();
		static readonly HashSet<string> sGlobalKeywords = new HashSet<string>();
		static readonly object sLock = new object();

		// Ids start well above zero so an id is never mistaken for an unset int.
		const int kFirstPropertyId = 1000;

		private Shader() { }

		/// <summary>The default shader of new materials.</summary>
		internal static Shader Default { get { return Find("Sprites/Default"); } }

		/// <summary>Every name finds a shader: the same object for the same name.</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (sLock)
			{
				Shader shader;
				// Any name not yet seen gets a new shader here, while Unity's Find returns null
				// for a shader it cannot find.
				if (!sShaders.TryGetValue(name, out shader) || shader == null)
				{
					shader = new Shader();
					shader.name = name;
					sShaders[name] = shader;
				}
				return shader;
			}
		}

		/// <summary>The same name always gives the same id for the life of the program.</summary>
		public static int PropertyToID(string name)
		{
			if (name == null) name = "";
			lock (sLock)
			{
				int id;
				if (!sPropertyIds.TryGetValue(name, out id))
				{
					id = kFirstPropertyId + sPropertyIds.Count;
					sPropertyIds.Add(name, id);
				}
				return id;
			}
		}

		/// <summary>The render queue this shader would draw in (geometry).</summary>
		public int renderQueue { get { return 2000; } }

		public static void SetGlobalFloat(int nameID, float value) { sGlobalFloats[nameID] = value; }
		public static void SetGlobalFloat(string name, float value) { SetGlobalFloat(PropertyToID(name), value); }
		public static float GetGlobalFloat(int nameID) { float v; return sGlobalFloats.TryGetValue(nameID, out v) ? v : 0f; }
		public static float GetGlobalFloat(string name) { return GetGlobalFloat(PropertyToID(name)); }

		public static void SetGlobalInt(int nameID, int value) { sGlobalInts[nameID] = value; }
		public static void SetGlobalInt(string name, int value) { SetGlobalInt(PropertyToID(name), value); }
		public static int GetGlobalInt(int nameID) { int v; return sGlobalInts.TryGetValue(nameID, out v) ? v : 0; }
		public static int GetGlobalInt(string name) { return GetGlobalInt(PropertyToID(name)); }

		public static void SetGlobalColor(int nameID, Color value) { sGlobalColors[nameID] = value; }
		public static void SetGlobalColor(string name, Color value) { SetGlobalColor(PropertyToID(name), value); }
		public static Color GetGlobalColor(int nameID) { Color v; return sGlobalColors.TryGetValue(nameID, out v) ? v : Color.clear; }
		public static Color GetGlobalColor(string name) { return GetGlobalColor(PropertyToID(name)); }

		public static void SetGlobalVector(int nameID, Vector4 value) { sGlobalVectors[nameID] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { SetGlobalVector(PropertyToID(name), value); }
		public static Vector4 GetGlobalVector(int nameID) { Vector4 v; return sGlobalVectors.TryGetValue(nameID, out v) ? v : Vector4.zero; }
		public static Vector4 GetGlobalVector(string name) { return GetGlobalVector(PropertyToID(name)); }

		public static void SetGlobalMatrix(int nameID, Matrix4x4 value) { sGlobalMatrices[nameID] = value; }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { SetGlobalMatrix(PropertyToID(name), value); }
		public static Matrix4x4 GetGlobalMatrix(int nameID) { Matrix4x4 v; return sGlobalMatrices.TryGetValue(nameID, out v) ? v : Matrix4x4.identity; }
		public static Matrix4x4 GetGlobalMatrix(string name) { return GetGlobalMatrix(PropertyToID(name)); }

		public static void SetGlobalTexture(int nameID, Texture value) { sGlobalTextures[nameID] = value; }
		public static void SetGlobalTexture(string name, Texture value) { SetGlobalTexture(PropertyToID(name), value); }
		public static Texture GetGlobalTexture(int nameID) { Texture v; return sGlobalTextures.TryGetValue(nameID, out v) ? v : null; }
		public static Texture GetGlobalTexture(string name) { return GetGlobalTexture(PropertyToID(name)); }

		public static void EnableKeyword(string keyword) { sGlobalKeywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { sGlobalKeywords.Remove(keyword); }
		public static bool IsKeywordEnabled(string keyword) { return sGlobalKeywords.Contains(keyword); }
	}
}
