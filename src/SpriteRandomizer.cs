/*
 * On Awake, picks one sprite from the list with equal odds, using the Default stream inside a
 * scope. Range's exclusive upper bound keeps the index inside the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetor
{
	public class SpriteRandomizer : MonoBehaviour
	{
		void Awake()
		{
			SpriteRenderer sprite_renderer = GetComponent<SpriteRenderer>();
			if (sprite_renderer != null)
			{
				using (Rand.Scope scope = new Rand.Scope(Rand.StateType.Default))
				{
					sprite_renderer.sprite = m_sprites[Rand.Range(0, m_sprites.Count)];
				}
			}
		}

		[SerializeField]
		private List<Sprite> m_sprites;
	}
}
