// Stand-in for UnityEngine.UI's Graphic: colour, material and canvas renderer of a UI element; plain, no mesh is built or drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Cross-fades have no renderer to animate, so they set the CanvasRenderer colour to the final
	/// value at once.
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_DefaultUI;

		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		[NonSerialized] private CanvasRenderer m_CanvasRenderer;

		/// <summary>The shared material a graphic uses when none is assigned.</summary>
		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultUI == null)
				{
					s_DefaultUI = new Material(Shader.Find("UI/Default"));
					s_DefaultUI.name = "Default UI Material";
				}
				return s_DefaultUI;
			}
		}

		public virtual Material defaultMaterial
		{
			get { return defaultGraphicMaterial; }
		}

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
					return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		/// <summary>The assigned material, or the default UI material when none is assigned.</summary>
		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set
			{
				if (m_Material == value)
					return;
				m_Material = value;
				SetMaterialDirty();
			}
		}

		/// <summary>The material after every IMaterialModifier on this object has had its turn.</summary>
		public virtual Material materialForRendering
		{
			get
			{
				Material current = material;
				foreach (Component component in GetComponents<Component>())
				{
					IMaterialModifier modifier = component as IMaterialModifier;
					Behaviour behaviour = component as Behaviour;
					if (modifier == null || (behaviour != null && !behaviour.isActiveAndEnabled))
						continue;
					current = modifier.GetModifiedMaterial(current);
				}
				return current;
			}
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>The nearest Canvas above this graphic (or on it).</summary>
		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				if (m_CanvasRenderer == null)
				{
					m_CanvasRenderer = GetComponent<CanvasRenderer>();
					if (m_CanvasRenderer == null)
						m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
				}
				return m_CanvasRenderer;
			}
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		// No layout, mesh or material is rebuilt, so marking them dirty has nothing to schedule.
		public virtual void SetLayoutDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
		}

		public virtual void SetMaterialDirty()
		{
		}

		/// <summary>Sizes the rectangle to the graphic's own content; a plain graphic has none.</summary>
		public virtual void SetNativeSize()
		{
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			if (!useRGB && !useAlpha)
				return;
			Color current = canvasRenderer.GetColor();
			Color result = targetColor;
			if (!useRGB)
			{
				result.r = current.r;
				result.g = current.g;
				result.b = current.b;
			}
			if (!useAlpha)
				result.a = current.a;
			canvasRenderer.SetColor(result);
		}

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}
	}
}
