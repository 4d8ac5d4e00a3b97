// Stand-in for TextMesh Pro's TMP_SpriteAsset: a named list of sprites that <sprite name="..."> tags refer to.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
	[Serializable]
	public class TMP_Sprite
	{
		public string name;
		public Sprite sprite;
	}

	public class TMP_SpriteAsset : TMP_Asset
	{
		public Texture spriteSheet;
		public List<TMP_Sprite> spriteInfoList = new List<TMP_Sprite>();

		/// <summary>The index of the sprite with that exact name, or -1 when the asset has none.</summary>
		public int GetSpriteIndexFromName(string name)
		{
			if (spriteInfoList == null || name == null)
				return -1;
			for (int i = 0; i < spriteInfoList.Count; i++)
			{
				TMP_Sprite sprite = spriteInfoList[i];
				if (sprite != null && string.Equals(sprite.name, name, StringComparison.Ordinal))
					return i;
			}
			return -1;
		}
	}
}
