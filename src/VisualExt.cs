/*
 * Drives an entity's visual, a SortingGroup, and its optional shadow through the Extension
 * lifecycle. Initialize gathers the renderers, root particle emitters and shadow renderers. Setup
 * and every Process then reapply sorting order, sorting layer and render layer. PostProcess
 * counter-rotates and moves the visual, then places and scales the shadow over the highest floor
 * found below; the floor it sets feeds the next sorting-order pass. Shutdown hands emitters to the
 * FxManager, and RestoreEmitter takes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace Landetor
{
	[ExecuteInEditMode]
	public class VisualExt : Extension
	{
		/// <summary>
		/// SetSortingLayer writes the member names verbatim as sorting layer names, so renaming one
		/// changes the layer chosen.
		/// </summary>
		public enum SortingLayerType
		{
			Default = 0,
			DefaultFX = 1,
			Static = 2,
			StaticFX = 3,
			Dynamic = 4,
			DynamicFX = 5,
			Foreground = 6,
			ForegroundFX = 7
		}

		public static int kReflectionOffsetID = Shader.PropertyToID("_ReflectionOffset");

		public static int kReflectionSrcBlendID = Shader.PropertyToID("_ReflectionSrcBlend");

		public static int kReflectionDstBlendID = Shader.PropertyToID("_ReflectionDstBlend");

		public static int kReflectionDisplacementMagnitudeID = Shader.PropertyToID("_ReflectionDisplacementMagnitude");

		private static Dictionary<Collider, bool> sTriggerMap = new Dictionary<Collider, bool>();

		/// <summary>
		/// Layers the shadow sphere cast can hit.
		/// </summary>
		private static readonly LayerMask kShadowCastMask = LayerHelper.CreateLayerMask(Layer.Default, Layer.Dynamic, Layer.Wall);

		private static readonly Type kSortingLayerType = typeof(SortingLayerType);

		[Restorable]
		[SerializeField]
		private bool m_autoAdjust = true;

		/// <summary>
		/// Added as-is to the computed sorting order.
		/// </summary>
		[Restorable]
		[SerializeField]
		private int m_sortOrderFudge;

		[Restorable]
		[SerializeField]
		private bool m_autoAdjustSortingOrder = true;

		[Restorable]
		[SerializeField]
		private bool m_autoAdjustSortingLayer = true;

		[Restorable]
		[SerializeField]
		private bool m_instantShutdown;

		[Restorable]
		[SerializeField]
		private bool m_hidden;

		[Restorable]
		[SerializeField]
		private bool m_floating;

		[Restorable]
		[SerializeField]
		private SortingLayerType m_sortingLayer;

		[Restorable]
		[SerializeField]
		private bool m_counterRotate = true;

		[SerializeField]
		private SortingGroup m_visual;

		[Restorable]
		[SerializeField]
		private Vector3 m_pivot;

		[Restorable]
		[SerializeField]
		private bool m_topmost;

		[Restorable]
		[SerializeField]
		private bool m_ignoreGrayscale;

		[Restorable]
		[SerializeField]
		private bool m_reflectionEnabled = true;

		[Restorable]
		[SerializeField]
		private float m_reflectionOffset = 0.08f;

		[Header("Shadow")]
		[SerializeField]
		private GameObject m_shadow;

		[Restorable]
		[SerializeField]
		private bool m_simpleShadow;

		[Restorable]
		[SerializeField]
		private bool m_shadowHidden;

		[Restorable]
		[SerializeField]
		private float m_shadowOffset;

		[Header("Refraction")]
		[Restorable]
		[SerializeField]
		private bool m_refractionEnabled;

		[Header("Occlusion")]
		[Restorable]
		[SerializeField]
		private bool m_occlude;

		[Restorable]
		[SerializeField]
		private bool m_occluded;

		[Header("Reflection")]
		[Restorable]
		[SerializeField]
		private bool m_isReflective;

		[Restorable]
		[SerializeField]
		private bool m_rightsideUpReflection;

		/// <summary>
		/// Last layer applied; the name is written only when m_sortingLayer differs from it. Both
		/// start at Default, so a Default setting writes nothing.
		/// </summary>
		[Restorable]
		private SortingLayerType mSortingLayer;

		[Restorable]
		private float mSize = 1f;

		/// <summary>
		/// Object found below the entity by the last shadow cast, reset on every PostProcess; null
		/// means sorting uses the entity's own position.
		/// </summary>
		[Restorable]
		private Transform mFloor;

		private List<Renderer> mRenderers = new List<Renderer>();

		private List<Renderer> mShadowRenderers = new List<Renderer>();

		private List<ParticleSystem> mEmitters = new List<ParticleSystem>();

		private ColliderExt mColliderExt;

		/// <summary>
		/// Holds at most five hits; further hits are dropped.
		/// </summary>
		private static RaycastHit[] sShadowCastHitInfos = new RaycastHit[5];

		/// <summary>
		/// Entity rotation at the last counter-rotation, so the visual is re-rotated only when it
		/// changes.
		/// </summary>
		[Restorable]
		private Quaternion mRotation;

		public bool AutoAdjustSortingOrder
		{
			get
			{
				return m_autoAdjustSortingOrder;
			}
			set
			{
				m_autoAdjustSortingOrder = value;
			}
		}

		public bool AutoAdjustSortingLayer
		{
			get
			{
				return m_autoAdjustSortingLayer;
			}
			set
			{
				m_autoAdjustSortingLayer = value;
			}
		}

		[BehaviorProperty]
		public bool Hidden
		{
			get
			{
				return m_hidden;
			}
			set
			{
				m_hidden = value;
				UpdateRenderVisibility();
			}
		}

		[BehaviorProperty]
		[ModifiableValue]
		public bool Floating
		{
			get
			{
				// Reads the serialized value through the entity's modifier system; the setter
				// changes only the base value.
				return Entity.GetModifiedValue(typeof(VisualExt), "Floating", m_floating);
			}
			set
			{
				m_floating = value;
			}
		}

		[BehaviorProperty]
		public SortingLayerType SortingLayer
		{
			get
			{
				return m_sortingLayer;
			}
			set
			{
				m_sortingLayer = value;
			}
		}

		public SortingGroup Visual
		{
			get
			{
				return m_visual;
			}
		}

		[BehaviorProperty]
		public bool Topmost
		{
			get
			{
				return m_topmost;
			}
			set
			{
				m_topmost = value;
			}
		}

		[BehaviorProperty]
		public bool IgnoreGrayscale
		{
			get
			{
				return m_ignoreGrayscale;
			}
			set
			{
				m_ignoreGrayscale = value;
			}
		}

		public GameObject Shadow
		{
			get
			{
				return m_shadow;
			}
		}

		[BehaviorProperty]
		public bool ShadowHidden
		{
			get
			{
				return m_shadowHidden;
			}
			set
			{
				m_shadowHidden = value;
				UpdateRenderVisibility();
			}
		}

		[BehaviorProperty]
		public Vector3 Position
		{
			get
			{
				return Visual.transform.position;
			}
		}

		public float Size
		{
			get
			{
				return mSize;
			}
			set
			{
				mSize = value;
				Visual.transform.localScale = Vector3.one * mSize;
			}
		}

		public List<Renderer> Renderers
		{
			get
			{
				return mRenderers;
			}
		}

		public List<Renderer> ShadowRenderers
		{
			get
			{
				return mShadowRenderers;
			}
		}

		/// <summary>
		/// Must run before Setup, since the lists stay empty until then.
		/// </summary>
		public override void Initialize()
		{
			mColliderExt = Entity.GetExtension<ColliderExt>();
			mRenderers = Visual.GetComponentsInChildren<Renderer>(true).ToList();
			mEmitters = Visual.GetComponentsInChildren<ParticleSystem>(true).ToList();
			// Emitters whose parent is itself a particle system are dropped, leaving only the top
			// system of each nested group.
			mEmitters.RemoveAll((ParticleSystem element) => element.transform.parent.GetComponent<ParticleSystem>() != null);
			if (m_shadow != null)
			{
				mShadowRenderers = m_shadow.GetComponentsInChildren<Renderer>(true).ToList();
				foreach (Renderer shadowRenderer in mShadowRenderers)
				{
					// Shadow renderers may sit under the visual; removing them keeps the two lists
					// disjoint, so each follows its own visibility rule.
					mRenderers.Remove(shadowRenderer);
				}
			}
			// Occlusion and reflection settings reach each sprite's material container only here,
			// so later changes to those fields take effect only when Initialize runs again.
			foreach (Renderer renderer in mRenderers)
			{
				if (renderer is SpriteRenderer)
				{
					SpriteMaterialContainer component = renderer.gameObject.GetComponent<SpriteMaterialContainer>();
					if (component != null)
					{
						component.Occlude = m_occlude;
						component.Occluded = m_occluded;
						component.Reflection = m_reflectionEnabled;
						component.RightsideUpReflection = m_rightsideUpReflection;
						component.ReflectionOffset = m_reflectionOffset;
					}
				}
			}
		}

		public override void Setup()
		{
			UpdateRenderVisibility();
			SetVisualPosition();
			SetSortingOrder();
			SetSortingLayer();
			SetLayer();
		}

		public override void Shutdown()
		{
			if (m_instantShutdown)
			{
				return;
			}
			// Read once, so every emitter is offered the entity's original recycle state even
			// after an earlier one clears it.
			bool isRecycleable = Entity.IsRecycleable;
			foreach (ParticleSystem emitter in mEmitters)
			{
				// When the FxManager takes an emitter, its renderer leaves the list and the entity
				// stops being recycleable until RestoreEmitter sets it back.
				if (Game.Instance.FxManager.KillGracefully(this, emitter, isRecycleable))
				{
					Renderer emitterRenderer = emitter.GetComponent<Renderer>();
					mRenderers.Remove(emitterRenderer);
					Entity.IsRecycleable = false;
				}
			}
		}

		public override void Process()
		{
			SetSortingOrder();
			SetSortingLayer();
			SetLayer();
			Entity.SetAnimationState("floating", Floating);
		}

		public override void PostProcess()
		{
			// Runs only when the entity's rotation has changed since the last pass.
			if (m_counterRotate && mRotation != transform.rotation)
			{
				mRotation = transform.rotation;
				Visual.transform.rotation = Quaternion.Inverse(mRotation);
				Visual.transform.LookAt(new Vector3(Visual.transform.position.x, -100f, Visual.transform.position.z));
			}
			SetVisualPosition();
			mFloor = null;
			if (m_shadow != null)
			{
				m_shadow.transform.position = Entity.Position.Flatten(Axis.Y);
				int hitCount = 0;
				int index = 0;
				if (!m_simpleShadow)
				{
					// Casts a sphere of radius 0.25 straight down from one unit above the entity,
					// ignoring triggers, with no distance limit.
					hitCount = Physics.SphereCastNonAlloc(base.transform.position + Vector3.up, 0.25f, Vector3.down, sShadowCastHitInfos, float.PositiveInfinity, kShadowCastMask, QueryTriggerInteraction.Ignore);
					if (hitCount > 0)
					{
						float floorHeight = float.NegativeInfinity;
						// With a single hit the loop is skipped and floorHeight stays negative infinity,
						// so no floor is chosen and the shadow is not offset.
						if (hitCount > 1)
						{
							for (int i = 0; i < hitCount; i++)
							{
								RaycastHit raycastHit = sShadowCastHitInfos[i];
								// Hits on the entity's own colliders are skipped, and the highest
								// remaining hit becomes the floor.
								if (!(raycastHit.transform.GetComponentInParent<Entity>() == Entity) && raycastHit.point.y > floorHeight)
								{
									floorHeight = raycastHit.point.y;
									index = i;
								}
							}
						}
						// Only a floor above y 0 is used. The shadow moves along +z by floor
						// height times m_shadowOffset, so height 2 and offset 0.5 give +1.
						if (floorHeight > 0f)
						{
							mFloor = sShadowCastHitInfos[index].transform;
							m_shadow.transform.position += Vector3.forward * sShadowCastHitInfos[index].point.y * m_shadowOffset;
						}
					}
				}
				// Shrinks linearly with height above the hit, reaching zero at 20 units: an entity
				// at 5 over a hit at 1 gives 1 - 4/20 = 0.8. With no hits, or a simple shadow, the
				// entity's raw y is used. When there are hits but none became the floor, the first
				// hit's height is used.
				float shadowScale = Mathf.Clamp(1f - ((hitCount > 0) ? (Entity.Position.y - sShadowCastHitInfos[index].point.y) : Entity.Position.y) / 20f, 0f, 1f);
				m_shadow.transform.localScale = new Vector3(shadowScale, shadowScale, shadowScale);
				m_shadow.transform.SetLayer(Visual.gameObject.layer);
			}
		}

		public override void Enable()
		{
			UpdateRenderVisibility();
		}

		public override void Disable()
		{
			UpdateRenderVisibility();
		}

		public void RestoreEmitter(ParticleSystem emitter)
		{
			Entity.IsRecycleable = true;
			// Reparents without keeping the world position, then zeroes local position and
			// rotation, so the emitter sits at the visual's origin.
			emitter.transform.SetParent(Visual.transform, false);
			emitter.transform.localPosition = Vector3.zero;
			emitter.transform.localRotation = Quaternion.identity;
			Renderer emitterRenderer = emitter.GetComponent<Renderer>();
			mRenderers.Add(emitterRenderer);
		}

		private void SetVisualPosition()
		{
			if (m_autoAdjust)
			{
				// Pushes the visual along +z by half the entity's height, ignoring negative
				// heights: y 4 gives +2.
				Visual.transform.position = new Vector3(Entity.Position.x, Entity.Position.y, Entity.Position.z + Mathf.Max(Entity.Position.y, 0f) / 2f);
			}
		}

		private void SetSortingOrder()
		{
			if (m_autoAdjustSortingOrder && mRenderers.Count > 0)
			{
				// Sorting order counts screen rows from the top, so points lower on screen draw
				// over higher ones: Screen.height 1080 and viewport y 0.25 give 810. When standing
				// on a floor, the floor's position is used and the entity's height times ten is
				// added, so y 1.5 adds 15.
				Vector3 viewportPoint = Camera.main.WorldToViewportPoint(((mFloor == null) ? base.transform.position : mFloor.position) + m_pivot);
				int heightOrder = ((mFloor != null) ? ((int)(base.transform.position.y * 10f)) : 0);
				m_visual.sortingOrder = Mathf.FloorToInt((float)Screen.height * (1f - viewportPoint.y)) + heightOrder + m_sortOrderFudge;
			}
		}

		private void SetSortingLayer()
		{
			if (m_autoAdjustSortingLayer && m_sortingLayer != mSortingLayer)
			{
				mSortingLayer = m_sortingLayer;
				m_visual.sortingLayerName = Enum.GetName(kSortingLayerType, mSortingLayer);
			}
		}

		private void SetLayer()
		{
			for (int i = 0; i < mRenderers.Count; i++)
			{
				// Layer precedence is topmost, then refraction, then reflective, otherwise 0. It
				// is reapplied on every Process, overwriting any other layer set on these objects.
				mRenderers[i].gameObject.layer = (m_topmost ? 26 : (m_refractionEnabled ? 25 : (m_isReflective ? 23 : 0)));
				SpriteMaterialContainer component = mRenderers[i].gameObject.GetComponent<SpriteMaterialContainer>();
				if (component != null)
				{
					component.IgnoreGrayscale = m_ignoreGrayscale;
				}
			}
		}

		/// <summary>
		/// Renderers show unless hidden or the entity is disabled, and shadow renderers also need
		/// ShadowHidden off. Called from both setters, Setup, Enable and Disable.
		/// </summary>
		private void UpdateRenderVisibility()
		{
			for (int i = 0; i < mRenderers.Count; i++)
			{
				mRenderers[i].enabled = !m_hidden && !Entity.IsDisabled;
			}
			for (int j = 0; j < mShadowRenderers.Count; j++)
			{
				mShadowRenderers[j].enabled = !m_hidden && !m_shadowHidden && !Entity.IsDisabled;
			}
		}
	}
}
