using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Kickers are the short words and numbers that pop off entities: DamagePopup and
	/// StatusPopup, made through PopupManager like any popup and closed with it. Game brings this
	/// manager up and down with the others; it keeps no state of its own.
	/// </summary>
	public class KickerManager : MonoBehaviour
	{
		public void Initialize()
		{
		}

		public void Shutdown()
		{
		}
	}
}
