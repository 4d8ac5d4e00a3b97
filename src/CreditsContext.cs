/*
 * Skips the CreditsEncounter on this object when either confirm or cancel is pressed. It never
 * calls base.Tick.
 */
using UnityEngine;
using Rewired;

namespace Landetor
{
	public class CreditsContext : InputContext
	{
		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_confirmAction = 35;

		[SerializeField]
		[ActionIdProperty(typeof(RewiredConsts.Action))]
		protected int m_cancelAction = 33;

		private CreditsEncounter mEncounter;

		/// <summary>
		/// Caches the encounter once; Tick uses it without a null check.
		/// </summary>
		protected override void Awake() {
			mEncounter = GetComponent<CreditsEncounter>();
		}

		public override void Tick(SimulationPlayer player) {
			if (player.Input.GetButtonDown(m_confirmAction) ||
				player.Input.GetButtonDown(m_cancelAction)) {
				mEncounter.Skip();
			}
		}
	}
}
