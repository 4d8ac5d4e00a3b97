/*
 * Cycles a SpriteRenderer through a list of sprites on a countdown timer, moving one frame each
 * time the timer runs out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class SpriteAnimator : MonoBehaviour
	{
		/// <summary>
		/// Fetches the renderer on first access and caches it.
		/// </summary>
		public SpriteRenderer SpriteRenderer { get { return mSpriteRenderer ?? (mSpriteRenderer = GetComponent<SpriteRenderer>()); } }

		[SerializeField] private List<Sprite> m_sprites;
		[SerializeField] private float m_fps = 8;

		private SpriteRenderer mSpriteRenderer;
		private int mIndex = 0;
		private float mTimer = 0;
		
		void Update ()
		{
			mTimer -= Time.deltaTime;
			if(mTimer <= 0)
			{
				// The interval is m_fps / 60 seconds, so the default of 8 gives about 0.133 s per
				// frame. Larger m_fps values slow the animation down.
				mTimer = m_fps / 60.0f;
				// The index is pre-incremented, so the first sprite shown is element 1. An empty
				// list makes the modulo divide by zero.
				SpriteRenderer.sprite = m_sprites[++mIndex % m_sprites.Count];
			}
		}
	}
}
