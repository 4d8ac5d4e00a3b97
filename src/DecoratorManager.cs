using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Makes and removes the decorators of entities. Each frame it drops decorators whose entity
	/// is gone and hides those whose entity is switched off (a pooled or unloaded entity).
	/// </summary>
	public class DecoratorManager : MonoBehaviour
	{
		/// <summary>
		/// The layer decorators are made under; this object when unset.
		/// </summary>
		[SerializeField]
		private Transform m_container;

		private readonly List<Decorator> mDecorators = new List<Decorator>();

		private Transform Container { get { return m_container != null ? m_container : transform; } }

		public void Initialize()
		{
			foreach (Decorator decorator in mDecorators)
			{
				if (decorator != null)
				{
					Destroy(decorator.gameObject);
				}
			}
			mDecorators.Clear();
		}

		public void Process()
		{
			for (int i = mDecorators.Count - 1; i >= 0; --i)
			{
				Decorator decorator = mDecorators[i];
				if (decorator == null)
				{
					mDecorators.RemoveAt(i);
				}
				else if (decorator.Target == null)
				{
					Destroy(decorator.gameObject);
					mDecorators.RemoveAt(i);
				}
				else
				{
					bool visible = decorator.Target.gameObject.activeInHierarchy;
					if (decorator.gameObject.activeSelf != visible)
					{
						decorator.gameObject.SetActive(visible);
					}
				}
			}
		}

		/// <summary>
		/// Clones prefab onto the decorator layer for target; null when either is missing.
		/// </summary>
		public Decorator CreateDecorator(Entity target, Decorator prefab)
		{
			if (target == null || prefab == null)
			{
				return null;
			}

			Decorator decorator = Instantiate(prefab, Container, false);
			mDecorators.Add(decorator);
			decorator.Initialize(target);
			return decorator;
		}

		public void DestroyDecorators(Entity target)
		{
			for (int i = mDecorators.Count - 1; i >= 0; --i)
			{
				Decorator decorator = mDecorators[i];
				if (decorator == null || decorator.Target == target)
				{
					if (decorator != null)
					{
						Destroy(decorator.gameObject);
					}
					mDecorators.RemoveAt(i);
				}
			}
		}
	}
}
