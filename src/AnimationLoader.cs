using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// The animator twin of SpriteLoader: on Initialize, loads the animator controller at m_path
	/// under the first TilesetRoot found on this object or its parents (inactive ones included)
	/// and gives it to the Animator here. With no root, no Animator, or nothing at the path, the
	/// current controller stays.
	/// </summary>
	public class AnimationLoader : MonoBehaviour
	{
		private static List<TilesetRoot> sRoots = new List<TilesetRoot>();

		[SerializeField]
		private string m_path;

		public void Initialize()
		{
			sRoots.Clear();
			GetComponentsInParent(true, sRoots);

			if (sRoots.Count > 0 && !string.IsNullOrEmpty(m_path))
			{
				Animator animator = GetComponent<Animator>();
				if (animator != null)
				{
					RuntimeAnimatorController controller = Resources.Load<RuntimeAnimatorController>(Path.Combine(sRoots[0].Root, m_path));
					if (controller != null)
					{
						animator.runtimeAnimatorController = controller;
					}
				}
			}
		}
	}
}
