using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	/// <summary>
	/// One blessing on the prayer ring, with the cost multiplier and modifier keys its price is
	/// figured with; grayed out while the player can't afford it.
	/// </summary>
	public class AltarListItem : MonoBehaviour
	{
		[SerializeField]
		private Image m_icon = null;

		[SerializeField]
		private CanvasGroup m_canvasGroup = null;

		[SerializeField]
		private GrayscaleHelper m_grayscaleHelper = null;

		private int mPlayerID = -1;

		public ItemData Blessing { get; private set; }

		public float CostMultiplier { get; private set; }

		public List<string> ModifierKeys { get; private set; }

		public void Initialize(int playerID, ItemData blessing, float costMultiplier, List<string> modifierKeys)
		{
			mPlayerID = playerID;
			Blessing = blessing;
			CostMultiplier = costMultiplier;
			ModifierKeys = modifierKeys;

			gameObject.SetActive(true);

			// The tween starts first and the alpha is then zeroed, so the fade runs from 0 to 1.
			m_canvasGroup.DOFade(1f, 0.25f);
			m_canvasGroup.alpha = 0f;

			m_icon.sprite = Blessing.Icon;
			m_icon.SetNativeSize();
		}

		public void Shutdown()
		{
			// Only fades out; the object stays.
			m_canvasGroup.DOFade(0f, 0.25f);
		}

		private void Update()
		{
			if (Blessing == null)
			{
				return;
			}

			// Read every frame, since the player's resources change while the ring is open.
			SimulationPlayer player = Game.Instance.Simulation.GetPlayerByID(mPlayerID);
			if (player != null && player.Avatar != null && m_grayscaleHelper != null)
			{
				bool affordable = CostExt.CanAfford(player.Avatar, Blessing.GetCosts(CostExt.CostType.Alternate), CostMultiplier, ModifierKeys);
				m_grayscaleHelper.grayscale = affordable ? 0f : 1f;
			}
		}
	}
}
