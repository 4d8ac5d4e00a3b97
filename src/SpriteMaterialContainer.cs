/*
 * Builds a SpriteRenderer's material list from a fixed set of pass materials and keeps their
 * shader settings current. Awake fetches the pass materials from the game's MaterialManager and
 * preallocates one array per possible pass count. Each LateUpdate pushes palette, HSV, ramp,
 * reflection and stencil settings into those materials. It reassigns sharedMaterials only when the
 * enabled set of passes changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Landetor
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class SpriteMaterialContainer : MonoBehaviour, IPaletteSink
	{
		public Texture2D Palette { get { return m_palette; } set { m_palette = value; } }
		public bool RightsideUpReflection { get { return m_rightsideUpReflection; } set { m_rightsideUpReflection = value; } }
		public float ReflectionOffset { get { return m_reflectionOffset; } set { m_reflectionOffset = value; } }
		public bool Reflection { get { return m_reflection; } set { m_reflection = value; } }
		public bool Occlude { get { return m_occlude; } set { m_occlude = value; } }
		public bool Occluded { get; set; }
		public bool IgnoreGrayscale { get; set; }

		private SpriteRenderer SpriteRenderer { get { return mSpriteRenderer ?? (mSpriteRenderer = GetComponent<SpriteRenderer>()); } }

		public void Awake()
		{
			// The store is indexed by the DEFAULT to OCCLUDE constants, so PopulateMaterials must
			// supply at least seven entries in that order.
			mMaterialStore = new List<Material>();
			Game.Instance.MaterialManager.PopulateMaterials(mMaterialStore);

			mMaterialMap = new Material[kMaterialCount][];
			// Slot i holds an array of length i + 1, one per possible pass count, so a change of
			// passes reuses an array instead of allocating a new one.
			for (int i = 0; i < kMaterialCount; i++)
			{
				mMaterialMap[i] = new Material[i + 1];
			}

			if (m_flipChance > 0.0f)
			{
				// The flip roll uses the Default stream inside a scope, so the sequences of other
				// streams are left untouched.
				using (Rand.Scope scope = new Rand.Scope(Rand.StateType.Default))
				{
					if (Rand.Chance(m_flipChance))
					{
						SpriteRenderer.flipX = true;
					}
				}
			}
		}

		private void LateUpdate()
		{
			// Forcing the default pass on keeps pass_count at least 1, so mMaterialMap[pass_count
			// - 1] is always a valid slot.
			m_default = true;

			if (m_palette != null)
			{
				// The palette keyword and texture go to both the default and reflection materials,
				// so the reflection uses the same palette as the sprite.
				mMaterialStore[DEFAULT].EnableKeyword(kPaletteSwapOn);
				mMaterialStore[REFLECTION].EnableKeyword(kPaletteSwapOn);

                mMaterialStore[DEFAULT].SetTexture(kPaletteTexID, m_palette);
				mMaterialStore[REFLECTION].SetTexture(kPaletteTexID, m_palette);
			}
			else
			{
				mMaterialStore[DEFAULT].DisableKeyword(kPaletteSwapOn);
				mMaterialStore[REFLECTION].DisableKeyword(kPaletteSwapOn);
			}

			// Written every frame, even when the HSV pass is off.
			mMaterialStore[HSV].SetVector(kHSVAdjustID, m_hsvAdjust);

			// Without a ramp texture, the ramp material keeps whatever values it last had.
			if (m_rampTexture != null)
			{
				mMaterialStore[RAMP].SetTexture(kRampTexID, m_rampTexture);
				mMaterialStore[RAMP].SetFloat(kRampStrengthID, m_rampStrength);
				mMaterialStore[RAMP].SetFloat(kRampSpeedID, m_rampSpeed);
			}

			if (m_rightsideUpReflection)
			{
				mMaterialStore[REFLECTION].EnableKeyword(kRightsideUpReflectionOn);
			}
			else
			{
				mMaterialStore[REFLECTION].DisableKeyword(kRightsideUpReflectionOn);
			}
			mMaterialStore[REFLECTION].SetFloat(kReflectionOffsetID, m_reflectionOffset);

			if (Occluded)
			{
				// Bits 64 and 128 of the stencil write mask are only ORed in here and never
				// cleared, so once set they stay on the default material.
				int mask = mMaterialStore[DEFAULT].GetInt(kStencilWriteMask);
				mask |= 64;
				mMaterialStore[DEFAULT].SetInt(kStencilWriteMask, mask);
			}

			if (IgnoreGrayscale)
			{
				mMaterialStore[DEFAULT].EnableKeyword(kIgnoreGrayscaleOn);
			}
			else
			{
				mMaterialStore[DEFAULT].DisableKeyword(kIgnoreGrayscaleOn);
			}

			if (m_overdrawProjectiles)
			{
				int mask = mMaterialStore[DEFAULT].GetInt(kStencilWriteMask);
				mask |= 128;
				mMaterialStore[DEFAULT].SetInt(kStencilWriteMask, mask);
			}

			// The flag set only detects changes. Its bit values are unrelated to the store
			// indices, and materials are added below in a fixed order.
			PassType pass_type = 0;
			pass_type |= m_default ? PassType.Default : 0;
			pass_type |= m_reflection ? PassType.Reflection : 0;
			pass_type |= m_outline ? PassType.Outline : 0;
			pass_type |= m_hsv ? PassType.HSV : 0;
			pass_type |= m_ramp ? PassType.Ramp : 0;
			pass_type |= m_color ? PassType.Color : 0;
			pass_type |= m_occlude ? PassType.Occlude : 0;

			if (pass_type != mPassType)
			{
				mPassType = pass_type;

				int pass_count = m_default ? 1 : 0;
				pass_count += m_reflection ? 1 : 0;
				pass_count += m_outline ? 1 : 0;
				pass_count += m_hsv ? 1 : 0;
				pass_count += m_ramp ? 1 : 0;
				pass_count += m_color ? 1 : 0;
				pass_count += m_occlude ? 1 : 0;

				// For example, the default, reflection and HSV passes give a pass_count of 3, so
				// slot 2 is filled with the DEFAULT, REFLECTION and HSV materials in that order.
				Material[] material = mMaterialMap[pass_count - 1];

				int index = 0;
				if (m_default)
				{
					material[index++] = mMaterialStore[DEFAULT];
				}
				if (m_reflection)
				{
					material[index++] = mMaterialStore[REFLECTION];
				}
				if (m_outline)
				{
					material[index++] = mMaterialStore[OUTLINE];
				}
				if (m_hsv)
				{
					material[index++] = mMaterialStore[HSV];
				}
				if (m_ramp)
				{
					material[index++] = mMaterialStore[RAMP];
				}
				if (m_color)
				{
					material[index++] = mMaterialStore[COLOR];
				}
				if (m_occlude)
				{
					material[index++] = mMaterialStore[OCCLUDE];
				}

				SpriteRenderer.sharedMaterials = material;
			}
		}

		/// <summary>
		/// Indices into mMaterialStore; kMaterialCount also sizes mMaterialMap.
		/// </summary>
		const int DEFAULT = 0;
		const int REFLECTION = 1;
		const int OUTLINE = 2;
		const int HSV = 3;
		const int RAMP = 4;
		const int COLOR = 5;
		const int OCCLUDE = 6;
		const int kMaterialCount = 7;

		/// <summary>
		/// Shader property IDs are looked up once per type and reused by every instance.
		/// </summary>
		static int kPaletteTexID = Shader.PropertyToID("_PaletteTex");
		static int kRampTexID = Shader.PropertyToID("_RampTex");
		static int kRampStrengthID = Shader.PropertyToID("_RampStrength");
		static int kRampSpeedID = Shader.PropertyToID("_RampSpeed");
		static int kHSVAdjustID = Shader.PropertyToID("_HSVAdjust");
		static int kReflectionOffsetID = Shader.PropertyToID("_ReflectionOffset");
		static int kStencilWriteMask = Shader.PropertyToID("_StencilWriteMask");

		/// <summary>
		/// Shader keywords that are toggled on the store materials each frame.
		/// </summary>
		const string kPaletteSwapOn = "PALETTESWAP_ON";
		const string kRightsideUpReflectionOn = "RIGHTSIDEUP_REFLECTION_ON";
		const string kIgnoreGrayscaleOn = "IGNOREGRAYSCALE_ON";

		private enum PassType
		{
			Default		= 1 << 0,
			Reflection	= 1 << 1,
			Outline		= 1 << 2,
			Color		= 1 << 3,
			Ramp		= 1 << 4,
			HSV			= 1 << 5,
			Occlude		= 1 << 8,
		}

		[Header("Palette")]
		[SerializeField]
		private Texture2D m_palette = null;

		[Header("HSV")]
		[SerializeField]
		private Vector4 m_hsvAdjust = Vector4.zero;

		[Header("Ramp")]
		[SerializeField]
		private Texture2D m_rampTexture = null;
		[SerializeField]
		private float m_rampStrength = 1.0f;
		[SerializeField]
		private float m_rampSpeed = 1.0f;

		[Header("Reflection")]
		[SerializeField]
		private bool m_rightsideUpReflection = false;
		[SerializeField]
		private float m_reflectionOffset = 0.08f;

		[Header("Misc")]
		[SerializeField]
		private bool m_overdrawProjectiles = false;
		[SerializeField, Range(0,1)]
		private float m_flipChance = 0.0f;

		[Header("Material Passes")]
		[SerializeField]
		private bool m_default = true;
		[SerializeField]
		private bool m_reflection = false;
		[SerializeField]
		private bool m_outline = false;
		[SerializeField]
		private bool m_hsv = false;
		[SerializeField]
		private bool m_ramp = false;
		[SerializeField]
		private bool m_color = false;
		[SerializeField]
		private bool m_occlude = false;

		private SpriteRenderer						mSpriteRenderer		= null;

		/// <summary>
		/// Starting with no passes means the first LateUpdate always assigns the materials.
		/// </summary>
		private PassType							mPassType			= 0;

		private List<Material>						mMaterialStore		= null;
		private Material[][]						mMaterialMap		= null;
	}

}
