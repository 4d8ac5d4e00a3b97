using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Decor variation: on Initialize the GameObject is switched off with probability
	/// m_chanceToDisable (0 keeps it, 1 always hides it). Draws from the Layout stream, like
	/// WeightedChooser, so a room's look follows its layout seed.
	/// </summary>
	public class ChanceDisable : MonoBehaviour
	{
		[SerializeField, Range(0, 1)]
		private float m_chanceToDisable = 0.5f;

		public void Initialize()
		{
			using (Rand.Scope scope = new Rand.Scope(Rand.StateType.Layout))
			{
				if (Rand.Chance(m_chanceToDisable))
				{
					gameObject.SetActive(false);
				}
			}
		}
	}
}
