/*
 * Sorts a grass sprite by its height on screen each tick and, when a collider enters its trigger,
 * steps through m_sprites at 0.1 s per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class GrassExt : Extension
	{
		[UnityEngine.SerializeField]
		private SpriteRenderer m_sprite;

		[UnityEngine.SerializeField]
		private List<Sprite> m_sprites;

		public override void Process()
		{
			Vector3 position = Camera.main.WorldToViewportPoint( transform.position );
			// Lower on screen draws on top: a viewport y of 0.25 on a 1080-pixel screen gives
			// order 810.
			m_sprite.sortingOrder = Mathf.FloorToInt( Screen.height * ( 1 - position.y ) );
		}

		void OnTriggerEnter( Collider other )
		{
			StartCoroutine( AnimateCoroutine() );
		}

		IEnumerator AnimateCoroutine()
		{
			foreach( Sprite sprite in m_sprites )
			{
				m_sprite.sprite = sprite;
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
}
