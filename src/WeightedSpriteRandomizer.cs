/*
 * On Awake, assigns a sprite chosen by weight from the list. The pick draws from whichever Rand
 * stream is current, since no Scope is opened. Without a renderer, or with an empty list, the
 * sprite is left unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class WeightedSpriteRandomizer : MonoBehaviour
	{
		[Serializable]
		public struct WeightedSprite : IWeighted
		{
			public int Weight { get { return weight; } }

			public int weight;
			public Sprite sprite;
		}

		void Awake()
		{
			SpriteRenderer sprite_renderer = GetComponent<SpriteRenderer>();
			WeightedSprite chosen = default(WeightedSprite);
			if (sprite_renderer != null && Rand.GetWeightedElement(m_sprites, out chosen))
			{
				sprite_renderer.sprite = chosen.sprite;
			}
		}

		[SerializeField]
		private List<WeightedSprite> m_sprites;
	}
}
