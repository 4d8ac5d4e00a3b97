// Stand-in for UnityEngine's Material: a shader and a bag of named properties and keywords; nothing is drawn with it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		static readonly int kColorId = Shader.PropertyToID("_Color");
		static readonly int kMainTexId = Shader.PropertyToID("_MainTex");
		static readonly int kMainTexStId = Shader.PropertyToID("_MainTex_ST");

		[SerializeField] private Shader m_Shader;
		[SerializeField] private int m_CustomRenderQueue = -1;

		readonly Dictionary<int, float> mFloats = new Dictionary<int, float>();
		readonly Dictionary<int, int> mInts = new Dictionary<int, int>();
		readonly Dictionary<int, Color> mColors = new Dictionary<int, Color>();
		readonly Dictionary<int, Vector4> mVectors = new Dictionary<int, Vector4>();
		readonly Dictionary<int, Matrix4x4> mMatrices = new Dictionary<int, Matrix4x4>();
		readonly Dictionary<int, Texture> mTextures = new Dictionary<int, Texture>();
		readonly HashSet<string> mKeywords = new HashSet<string>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			if ((object)source == null) throw new System.ArgumentNullException("source");
			name = source.name;
			CopyPropertiesFromMaterial(source);
			m_Shader = source.m_Shader;
			m_CustomRenderQueue = source.m_CustomRenderQueue;
		}

		/// <summary>For the asset loader and Instantiate: a material with the default shader.</summary>
		internal Material() : this(Shader.Default) { }

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return GetColor(kColorId); }
			set { SetColor(kColorId, value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture(kMainTexId); }
			set { SetTexture(kMainTexId, value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset(kMainTexId); }
			set { SetTextureOffset(kMainTexId, value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale(kMainTexId); }
			set { SetTextureScale(kMainTexId, value); }
		}

		public int renderQueue
		{
			get { return m_CustomRenderQueue >= 0 ? m_CustomRenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
			set { m_CustomRenderQueue = value; }
		}

		public string[] shaderKeywords
		{
			get { return new List<string>(mKeywords).ToArray(); }
			set
			{
				mKeywords.Clear();
				if (value != null) foreach (string k in value) mKeywords.Add(k);
			}
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			Copy(mat.mFloats, mFloats);
			Copy(mat.mInts, mInts);
			Copy(mat.mColors, mColors);
			Copy(mat.mVectors, mVectors);
			Copy(mat.mMatrices, mMatrices);
			Copy(mat.mTextures, mTextures);
			mKeywords.Clear();
			foreach (string k in mat.mKeywords) mKeywords.Add(k);
		}

		static void Copy<T>(Dictionary<int, T> from, Dictionary<int, T> to)
		{
			to.Clear();
			foreach (var pair in from) to[pair.Key] = pair.Value;
		}

		/// <summary>True once the property has a value on this material.</summary>
		public bool HasProperty(int nameID)
		{
			// Unity answers HasProperty from the shader's declared properties, so a declared
			// property counts before it is set, and an undeclared one stays false after a Set
			// call.
			return mFloats.ContainsKey(nameID) || mInts.ContainsKey(nameID) || mColors.ContainsKey(nameID) || mVectors.ContainsKey(nameID) || mMatrices.ContainsKey(nameID) || mTextures.ContainsKey(nameID);
		}

		public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }

		public void SetFloat(int nameID, float value) { mFloats[nameID] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public float GetFloat(int nameID)
		{
			float f;
			if (mFloats.TryGetValue(nameID, out f)) return f;
			int i;
			return mInts.TryGetValue(nameID, out i) ? i : 0f;
		}
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }

		public void SetInt(int nameID, int value) { mInts[nameID] = value; mFloats[nameID] = value; }
		public void SetInt(string name, int value) { SetInt(Shader.PropertyToID(name), value); }
		public int GetInt(int nameID)
		{
			int i;
			if (mInts.TryGetValue(nameID, out i)) return i;
			float f;
			return mFloats.TryGetValue(nameID, out f) ? (int)f : 0;
		}
		public int GetInt(string name) { return GetInt(Shader.PropertyToID(name)); }

		public void SetColor(int nameID, Color value) { mColors[nameID] = value; mVectors[nameID] = value; }
		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public Color GetColor(int nameID)
		{
			Color c;
			if (mColors.TryGetValue(nameID, out c)) return c;
			Vector4 v;
			return mVectors.TryGetValue(nameID, out v) ? (Color)v : (nameID == kColorId ? Color.white : Color.clear);
		}
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }

		public void SetVector(int nameID, Vector4 value) { mVectors[nameID] = value; mColors[nameID] = value; }
		public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
		public Vector4 GetVector(int nameID) { Vector4 v; return mVectors.TryGetValue(nameID, out v) ? v : Vector4.zero; }
		public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }

		public void SetMatrix(int nameID, Matrix4x4 value) { mMatrices[nameID] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { SetMatrix(Shader.PropertyToID(name), value); }
		public Matrix4x4 GetMatrix(int nameID) { Matrix4x4 m; return mMatrices.TryGetValue(nameID, out m) ? m : Matrix4x4.identity; }
		public Matrix4x4 GetMatrix(string name) { return GetMatrix(Shader.PropertyToID(name)); }

		public void SetTexture(int nameID, Texture value) { mTextures[nameID] = value; }
		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public Texture GetTexture(int nameID) { Texture t; return mTextures.TryGetValue(nameID, out t) ? t : null; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }

		// Offset and scale are kept as the "<name>_ST" vector: (scale.x, scale.y, offset.x, offset.y).
		Vector4 GetST(int nameID)
		{
			int stId = nameID == kMainTexId ? kMainTexStId : Shader.PropertyToID(PropertyName(nameID) + "_ST");
			Vector4 v;
			return mVectors.TryGetValue(stId, out v) ? v : new Vector4(1f, 1f, 0f, 0f);
		}

		void SetST(int nameID, Vector4 st)
		{
			int stId = nameID == kMainTexId ? kMainTexStId : Shader.PropertyToID(PropertyName(nameID) + "_ST");
			mVectors[stId] = st;
		}

		static string PropertyName(int nameID) { return "#" + nameID; }

		public Vector2 GetTextureOffset(int nameID) { Vector4 st = GetST(nameID); return new Vector2(st.z, st.w); }
		public Vector2 GetTextureOffset(string name) { return GetTextureOffset(Shader.PropertyToID(name)); }
		public void SetTextureOffset(int nameID, Vector2 value) { Vector4 st = GetST(nameID); st.z = value.x; st.w = value.y; SetST(nameID, st); }
		public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
		public Vector2 GetTextureScale(int nameID) { Vector4 st = GetST(nameID); return new Vector2(st.x, st.y); }
		public Vector2 GetTextureScale(string name) { return GetTextureScale(Shader.PropertyToID(name)); }
		public void SetTextureScale(int nameID, Vector2 value) { Vector4 st = GetST(nameID); st.x = value.x; st.y = value.y; SetST(nameID, st); }
		public void SetTextureScale(string name, Vector2 value) { SetTextureScale(Shader.PropertyToID(name), value); }

		public void EnableKeyword(string keyword) { mKeywords.Add(keyword); }
		public void DisableKeyword(string keyword) { mKeywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) { return mKeywords.Contains(keyword); }
	}
}
