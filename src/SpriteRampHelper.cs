/*
 * Drives ramp shader parameters on a SpriteRenderer, a UI Image, or both if they sit on this
 * object. Awake gives the Image its own material copy and sets the ramp texture once. It then
 * calls Update so speed and strength apply from the first frame. Update writes scroll speed every
 * frame, and strength only while the override is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	public class SpriteRampHelper : MonoBehaviour
	{
		public bool OverrideEnabled { get { return m_override; } set { m_override = value; } }
		public float Strength { get { return m_strength; } set { m_strength = value; } }
		public float ScrollSpeed { get { return m_scrollSpeed; } set { m_scrollSpeed = value; } }
		public Texture RampTexture { get { return m_rampTexture; } set { m_rampTexture = value; } }

		void Awake()
		{
			mSpriteRenderer = GetComponent<SpriteRenderer>();
			mImage = GetComponent<Image>();
			if (mImage != null)
			{
				mImage.material = Instantiate(mImage.material);
			}

			if (mSpriteRenderer != null)
			{
				// The ramp texture is only set here, so later RampTexture assignments do not reach
				// the material.
				mSpriteRenderer.material.SetTexture("_RampTex", m_rampTexture);
			}

			if (mImage != null)
			{
				mImage.material.SetTexture("_RampTex", m_rampTexture);
			}

			Update();
		}

		void Update()
		{
			if (mSpriteRenderer != null)
			{
				mSpriteRenderer.material.SetFloat("_RampSpeed", m_scrollSpeed);
				if (m_override)
				{
					mSpriteRenderer.material.SetFloat("_RampStrength", m_strength);
				}
			}
			if (mImage != null)
			{
				mImage.material.SetFloat("_RampSpeed", m_scrollSpeed);
				if (m_override)
				{
					mImage.material.SetFloat("_RampStrength", m_strength);
				}
			}
		}

		[SerializeField]
		private bool m_override;
		[SerializeField, Range(0, 1)]
		private float m_strength;
		[SerializeField]
		private float m_scrollSpeed;
		[SerializeField]
		private Texture m_rampTexture;

		private SpriteRenderer mSpriteRenderer;
		private Image mImage;
	}
}
