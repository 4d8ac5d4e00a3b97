/*
 * After TextureLoader's base Initialize, and only if sRoots is not empty, picks an entry by weight
 * and loads its sprite from Resources under the first root. With normal autoloading on, it also
 * loads the matching "_Normal" texture into an INormalMapSink. Missing assets leave the current
 * values unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Landetor
{
	[ExecuteInEditMode]
	public class WeightedSpriteLoader : TextureLoader
	{
		[Serializable]
		public struct Data : IWeighted
		{
			public int Weight { get { return weight; } }

			public int weight;
			public string path;
		}

		public override void Initialize()
		{
			base.Initialize();

			if (sRoots.Count > 0)
			{
				SpriteRenderer sprit_renderer = GetComponent<SpriteRenderer>();
				Data chosen = default(Data);
				// No Scope is opened here, so the pick draws from whichever Rand stream the caller
				// left current.
				if (sprit_renderer != null && Rand.GetWeightedElement(m_data, out chosen))
				{
					Sprite sprite = Resources.Load<Sprite>(Path.Combine(sRoots[0].Root, chosen.path));
					if (sprite != null)
					{
						sprit_renderer.sprite = sprite;
					}

					if (m_autoloadNormals)
					{
						INormalMapSink sink = GetComponent<INormalMapSink>();
						if (sink != null)
						{
							Texture2D normal_map = Resources.Load<Texture2D>(Path.Combine(sRoots[0].Root, string.Format("{0}_Normal", chosen.path)));
							if (normal_map != null)
							{
								sink.NormalMap = normal_map;
							}
						}
					}
				}
			}
		}

		[SerializeField]
		private bool m_autoloadNormals;

		[SerializeField]
		private List<Data> m_data;
	}
}
