/*
 * Fills one row of an enemy's attack list with the name, damage type and damage amount of the
 * attack at the given index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	public class AttackListItem : MonoBehaviour
	{
		[SerializeField]
		private LocalizedText m_nameText;

		[SerializeField]
		private LocalizedText m_damageAmountText;

		[SerializeField]
		private LocalizedText m_damageTypeText;

		public void Initialize(EnemyData data, int index)
		{
			EnemyData.AttackData attackData = data.Attacks[index];
			m_nameText.LocID = attackData.displayName;
			int amount = attackData.amount;
			// Rogue mode replaces the amount only when a damage category exists at the same index;
			// otherwise the attack's own amount stays.
			if (Game.Instance.Mode == Game.GameMode.Rogue && index < data.DamageCategories.Count)
			{
				EnemyData.DamageCategoryPair damageCategoryPair = data.DamageCategories[index];
				amount = Mathf.FloorToInt(Game.Instance.Simulation.Zone.Data.RogueModeDamageScale * GameData.Instance.GetRogueModeDamage(damageCategoryPair.tier));
			}
			m_damageAmountText.Text = string.Format("{0}", amount);
			m_damageTypeText.LocID = attackData.damageType;
		}
	}
}
