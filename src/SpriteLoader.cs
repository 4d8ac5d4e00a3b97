/*
 * After TextureLoader's base Initialize, assigns a sprite loaded from Resources under the first
 * entry of sRoots. Nothing happens when that list is empty, and a missing asset leaves the current
 * sprite. With normal autoloading on, it also loads "<path>_Normal" from the same root into any
 * INormalMapSink component.
 */
using System.IO;
using UnityEngine;

namespace Landetor
{
	[ExecuteInEditMode]
	public class SpriteLoader : TextureLoader
	{
		public override void Initialize()
		{
			base.Initialize();

			if (sRoots.Count > 0)
			{
				SpriteRenderer sprit_renderer = GetComponent<SpriteRenderer>();
				if (sprit_renderer != null)
				{
					Sprite sprite = Resources.Load<Sprite>(Path.Combine(sRoots[0].Root, m_path));
					if (sprite != null)
					{
						sprit_renderer.sprite = sprite;
					}
				}

				if (m_autoloadNormals)
				{
					INormalMapSink sink = GetComponent<INormalMapSink>();
					if (sink != null)
					{
						Texture2D normal_map = Resources.Load<Texture2D>(Path.Combine(sRoots[0].Root, string.Format("{0}_Normal", m_path)));
						if (normal_map != null)
						{
							sink.NormalMap = normal_map;
						}
					}
				}
			}
		}

		[SerializeField]
		private bool m_autoloadNormals;
		[SerializeField]
		private string m_path;

	}
}
