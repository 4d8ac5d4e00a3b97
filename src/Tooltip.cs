using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Base of the tooltip panels TooltipManager opens for a UITooltipable; subclasses fill their
	/// texts from the owner in Initialize.
	/// </summary>
	public class Tooltip : MonoBehaviour
	{
		protected UITooltipable mOwner;

		public virtual void Initialize(UITooltipable owner)
		{
			mOwner = owner;
			gameObject.SetActive(true);
		}
	}
}
