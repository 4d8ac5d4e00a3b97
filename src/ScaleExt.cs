/*
 * Scales an entity's health and damage at setup, according to game mode. Story mode multiplies
 * them by the owned level of an upgrade. Rogue mode assigns fixed values from zone scales and
 * per-entity rogue tables, and other modes add no modifiers.
 */
using UnityEngine;

namespace Landetor
{
    public class ScaleExt : Extension
    {
        [Upgrade]
        [SerializeField]
        private string m_upgrade = Upgrade.summon_count;

        [SerializeField]
        private float m_hpScaleFactor = 0.15f;

        [SerializeField]
        private float m_damageScaleFactor = 0.15f;

        [SerializeField]
        private float m_rogueModeHPScaleFactor = 1.0f;

        [SerializeField]
        private float m_rogueModeDamageScaleFactor = 1.0f;

        public override void Setup()
        {
            base.Setup();

            if (Game.Instance.Mode == Game.GameMode.Story)
            {
                int upgradeValue = GameData.Instance.GetUpgradeValue(m_upgrade);

                // Story example: upgrade level 2 with factors of 0.15 gives a Multiply modifier of
                // 0.3 on MaxHP and on damage categories 1 to 4. Level 0 adds nothing.
                if (upgradeValue > 0)
                {
                    float healthFactor = (float)upgradeValue * m_hpScaleFactor;

                    if (healthFactor > 0.0f)
                    {
                        Entity.AddModifier(Modifier.Create<HealthExt>("MaxHP", Modifier.Multiply, healthFactor));
                    }

                    float damageFactor = (float)upgradeValue * m_damageScaleFactor;

                    Entity.AddModifier(Modifier.Create<DamageExt>("damageCategory1", Modifier.Multiply, damageFactor));
                    Entity.AddModifier(Modifier.Create<DamageExt>("damageCategory2", Modifier.Multiply, damageFactor));
                    Entity.AddModifier(Modifier.Create<DamageExt>("damageCategory3", Modifier.Multiply, damageFactor));
                    Entity.AddModifier(Modifier.Create<DamageExt>("damageCategory4", Modifier.Multiply, damageFactor));
                }
            }
            else if (Game.Instance.Mode == Game.GameMode.Rogue)
            {
                // Rogue health replaces MaxHP outright: zone scale 2, rogue HP 50 and factor 1
                // give 100. A result of 0 or less leaves MaxHP untouched.
                float hp = ((float)Game.Instance.Simulation.Zone.Data.RogueModeHPScale * (float)GameData.Instance.GetRogueModeHP(Entity.Data)) * m_rogueModeHPScaleFactor;

                if (hp > 0.0f)
                {
                    Entity.AddModifier(Modifier.Create<HealthExt>("MaxHP", Modifier.Assign, hp));
                }

                // Rogue mode covers five damage categories, one more than story mode.
                AddDamageModifier(DamageExt.DamageCategory.Category1, "damageCategory1");
                AddDamageModifier(DamageExt.DamageCategory.Category2, "damageCategory2");
                AddDamageModifier(DamageExt.DamageCategory.Category3, "damageCategory3");
                AddDamageModifier(DamageExt.DamageCategory.Category4, "damageCategory4");
                AddDamageModifier(DamageExt.DamageCategory.Category5, "damageCategory5");
            }
        }

        private void AddDamageModifier(DamageExt.DamageCategory damageCategory, string propertyName)
        {
            // Only enemy data carries damage tiers, so other entities get no rogue damage
            // modifiers.
            EnemyData enemyData = Entity.Data as EnemyData;

            if (enemyData != null)
            {
                EnemyData.DamageTierType tier = enemyData.GetDamageTier(damageCategory);
                // Zone damage scale times the tier's rogue damage times the factor, assigned only
                // when positive.
                float damage = ((float)Game.Instance.Simulation.Zone.Data.RogueModeDamageScale * (float)GameData.Instance.GetRogueModeDamage(tier) * m_rogueModeDamageScaleFactor);

                if (damage > 0.0f)
                {
                    Entity.AddModifier(Modifier.Create<DamageExt>(propertyName, Modifier.Assign, damage));
                }
            }
        }
    }

}
