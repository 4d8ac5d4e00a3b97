// Stand-in for UnityEngine's Camera: real view and projection math (orthographic or perspective) from the transform and settings; it renders nothing.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		[SerializeField] private bool m_Orthographic;
		[SerializeField] private float m_OrthographicSize = 5f;
		[SerializeField] private float m_FieldOfView = 60f;
		[SerializeField] private float m_NearClipPlane = 0.3f;
		[SerializeField] private float m_FarClipPlane = 1000f;
		[SerializeField] private Rect m_NormalizedViewPortRect = new Rect(0f, 0f, 1f, 1f);
		[SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		[SerializeField] private Color m_BackGroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
		[SerializeField] private int m_CullingMask = -1;
		[SerializeField] private float m_Depth;
		[SerializeField] private RenderTexture m_TargetTexture;
		float mAspect;
		bool mAspectSet;

		static Camera sMain;
		static Camera sFoundMain;

		/// <summary>
		/// The camera the example or a test named, while it lives; otherwise the first enabled
		/// camera tagged "MainCamera" that is active in a loaded scene, or null.
		/// </summary>
		public static Camera main
		{
			get
			{
				if (sMain != null) return sMain;
				// The last camera found stays the answer while it is still an enabled MainCamera in a scene.
				if (sFoundMain != null && sFoundMain.isActiveAndEnabled && sFoundMain.CompareTag("MainCamera") && sFoundMain.gameObject.scene.IsValid())
				{
					return sFoundMain;
				}
				sFoundMain = null;
				foreach (Camera camera in allCameras)
				{
					if (camera.CompareTag("MainCamera"))
					{
						sFoundMain = camera;
						break;
					}
				}
				return sFoundMain;
			}
			set { sMain = value; }
		}

		/// <summary>The camera being rendered (set during Render), or the one a caller named.</summary>
		public static Camera current { get; set; }

		/// <summary>Every enabled camera active in a loaded scene, lowest depth first.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
				{
					if (camera != null && camera.isActiveAndEnabled) cameras.Add(camera);
				}
				cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
				return cameras.ToArray();
			}
		}

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public Color backgroundColor { get { return m_BackGroundColor; } set { m_BackGroundColor = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

		/// <summary>The viewport rectangle in 0..1 of the target.</summary>
		public Rect rect { get { return m_NormalizedViewPortRect; } set { m_NormalizedViewPortRect = value; } }

		/// <summary>The viewport rectangle in pixels of the target (the screen, or targetTexture).</summary>
		public Rect pixelRect
		{
			get
			{
				float w, h;
				if (m_TargetTexture != null)
				{
					w = m_TargetTexture.width;
					h = m_TargetTexture.height;
				}
				else
				{
					w = Screen.width;
					h = Screen.height;
				}
				Rect r = m_NormalizedViewPortRect;
				float x0 = Mathf.Clamp01(r.xMin) * w, y0 = Mathf.Clamp01(r.yMin) * h;
				float x1 = Mathf.Clamp01(r.xMax) * w, y1 = Mathf.Clamp01(r.yMax) * h;
				return new Rect(x0, y0, Mathf.Max(0f, x1 - x0), Mathf.Max(0f, y1 - y0));
			}
			set
			{
				float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
				float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
				m_NormalizedViewPortRect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		/// <summary>Width over height: the pixel rectangle's, unless set.</summary>
		public float aspect
		{
			get
			{
				if (mAspectSet) return mAspect;
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set
			{
				mAspect = value;
				mAspectSet = true;
			}
		}

		/// <summary>World to camera space; camera space looks down -z.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_Orthographic)
				{
					float halfH = m_OrthographicSize, halfW = m_OrthographicSize * aspect;
					return Matrix4x4.Ortho(-halfW, halfW, -halfH, halfH, m_NearClipPlane, m_FarClipPlane);
				}
				return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
			}
		}

		/// <summary>Half the view's width and height at the given distance in front of the camera.</summary>
		void HalfExtents(float distance, out float halfW, out float halfH)
		{
			if (m_Orthographic)
			{
				halfH = m_OrthographicSize;
			}
			else
			{
				halfH = distance * (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad * 0.5f);
			}
			halfW = halfH * aspect;
		}

		/// <summary>(0,0) bottom left to (1,1) top right of the view; z is the distance in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			float distance = -v.z;
			float halfW, halfH;
			HalfExtents(distance, out halfW, out halfH);
			return new Vector3(v.x / halfW * 0.5f + 0.5f, v.y / halfH * 0.5f + 0.5f, distance);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float distance = position.z;
			float halfW, halfH;
			HalfExtents(distance, out halfW, out halfH);
			Vector3 v = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, -distance);
			return cameraToWorldMatrix.MultiplyPoint3x4(v);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		/// <summary>Pixels from the bottom left of the target; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, m_FarClipPlane));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

		/// <summary>
		/// Draws nothing. As in Unity, the camera's own scripts get OnPreRender and OnPostRender,
		/// with current set to this camera meanwhile.
		/// </summary>
		public void Render()
		{
			Camera previous = current;
			current = this;
			try
			{
				SendToScripts("OnPreRender");
				SendToScripts("OnPostRender");
			}
			finally
			{
				current = previous;
			}
		}

		void SendToScripts(string message)
		{
			foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
			{
				if (script == null || !script.enabled) continue;
				for (Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				{
					MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method == null) continue;
					try
					{
						method.Invoke(script, null);
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e);
					}
					break;
				}
			}
		}
	}
}
