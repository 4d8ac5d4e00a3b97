/*
 * Check activates this object when its requirements pass. Otherwise it destroys the object
 * immediately and returns false, so callers must drop it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetor
{
	public class GameCondition : MonoBehaviour
	{
		[SerializeField]
		private List<Requirement> m_requirements;

		public bool Check() {
			if (!Requirement.CheckAll(m_requirements)) {
				DestroyImmediate(gameObject);
				return false;
			}

			gameObject.SetActive(true);
			return true;
		}
	}
}
