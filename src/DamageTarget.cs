/*
 * Behavior-tree action that deals one hit from a source entity to the target's HealthExt. The
 * amount and type come from custom values or from the source's DamageExt for a category. They then
 * pass through optional variance, a multiplier and a crit check before ChangeHP applies them as a
 * negative HP change. The outcome may show a popup, is written to two shared variables, and maps
 * to Success or Failure through a flag mask.
 */
using Action = BehaviorDesigner.Runtime.Tasks.Action;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System;
using UnityEngine;

namespace Landetor
{
    [TaskDescription("The DamageTarget task damages the specified targets by the Attacker's DamageExt.damage value")]
    [TaskCategory("Landetor")]
    public class DamageTarget : Action
    {
        /// <summary>
        /// customAmount and customType are read only when category is Custom; otherwise the
        /// source's DamageExt supplies both. succeedOn is a flag mask of ChangeHP results that
        /// count as success.
        /// </summary>
        [Serializable]
        public class DamageData
        {
            public DamageExt.DamageCategory category;
            public SharedInt customAmount;
            public SharedDamageType customType;
            public SharedFloat multiplier = 1.0f;
            public HealthExt.ChangeHPResult succeedOn = HealthExt.ChangeHPResult.Success | HealthExt.ChangeHPResult.Absorbed;
        }

        [SerializeField, RequiredField] private SharedEntity m_source = null;
        [SerializeField, RequiredField] private SharedEntity m_target = null;
        [SerializeField] private DamageData m_data = new DamageData();
        [SerializeField] private SharedBool m_canCrit = true;
        [SerializeField] private SharedBool m_showKicker = true;
        [SerializeField] private SharedBool m_ignoreGracePeriod;
        [SerializeField] private DamagePopup.HintType m_kickerHint;
        [SerializeField] private SharedBool m_addVariance = true;
        [SerializeField, SharedRequired] private SharedChangeHPResult m_result = null;
        [SerializeField, SharedRequired] private SharedBool m_critResult = null;

        /// <summary>
        /// Loaded once when the class is first used and shared by every popup this task creates.
        /// </summary>
        private static readonly Popup kDamagePopupPrefab = Resources.Load<Popup>("UI/Popups/Damage/DamagePopup");
        /// <summary>
        /// Read once from the command line; with -nokickers no instance creates a popup or fires a
        /// Crit event.
        /// </summary>
        private static readonly bool kNoKickers = Array.IndexOf(Environment.GetCommandLineArgs(), "-nokickers") != -1;

        public override TaskStatus OnUpdate()
        {
            if (m_target.Value != null)
            {
                HealthExt targetHealth = m_target.Value.GetExtension<HealthExt>();
                if (targetHealth != null)
                {
                    // Stays 0 with Direct type when the source has no DamageExt, and ChangeHP is
                    // still called with zero damage.
                    int damage = 0;
                    HealthExt.DamageType type = HealthExt.DamageType.Direct;
                    if (m_data.category == DamageExt.DamageCategory.Custom)
                    {
                        damage = m_data.customAmount.Value;
                        type = m_data.customType.Value;
                    }
                    else
                    {
                        DamageExt source = m_source.Value.GetExtension<DamageExt>();
                        if (source != null)
                        {
                            damage = source.GetDamageAmount(m_data.category);
                            type = source.GetDamageType(m_data.category);
                        }
                    }

                    // Add in damage variance.  Direct damage gets no variance.
                    if (damage > 1 && m_addVariance.Value && type != HealthExt.DamageType.Direct)
                    {
                        // Values of 0 or 1 are left unchanged. Example: damage 20 and
                        // DamageVariance 0.1 give variance ceil(2.0) = 2, and the offset is
                        // Rand.Range(-2, 3).
                        int variance = Mathf.CeilToInt(damage * GameData.Instance.DamageVariance);
                        damage += Rand.Range(-variance, variance + 1);
                    }
                    // Rounds up after variance, so 21 with multiplier 1.5 becomes ceil(31.5) = 32.
                    damage = Mathf.CeilToInt(damage * m_data.multiplier.Value);

                    bool critical = false;
                    // Crit comes from the source's root entity. CheckCrit may replace damage
                    // through its out parameter, so ChangeHP receives any crit bonus.
                    DamageExt entityDamage = m_source.Value.Root.GetExtension<DamageExt>();
                    if (entityDamage != null && m_canCrit.Value)
                    {
                        critical = entityDamage.CheckCrit(m_target.Value, damage, out damage);
                    }

                    Entity source_entity = GetComponent<Entity>();
                    int amount_healed;
                    // amount_healed, filled by ChangeHP, is what the popups display rather than
                    // the computed damage.
                    HealthExt.ChangeHPResult result = targetHealth.ChangeHP(source_entity, m_source.Value.Root, type, m_ignoreGracePeriod.Value, -damage, out amount_healed);
                    if (!kNoKickers && m_showKicker.Value && targetHealth.ShowDamageKicker)
                    {
                        // Need to account for z value too, otherwise we'll float too high up and over other targets.
                        Vector3 position = m_target.Value.Position;
                        VisualExt visual = m_target.Value.GetExtension<VisualExt>();
                        if (visual != null)
                        {
                            position = visual.Position;
                        }

                        // The Crit event is inside the kicker block, so it fires only when kickers
                        // are shown and the result is exactly Success.
                        if (result == HealthExt.ChangeHPResult.Success && critical)
                        {
                            source_entity.FireEvent(
                                new EntityEvent.Crit(source_entity.Position, m_target.Value, damage)
                            );
                        }

                        // Only Success and Full create a popup; Full shows a non-critical one only
                        // if the target sets ShowFullHealKicker.
                        switch (result)
                        {
                            case HealthExt.ChangeHPResult.Success:
                                Game.Instance.PopupManager.CreatePopup(kDamagePopupPrefab, new DamagePopup.DamageData(critical, amount_healed, type, m_kickerHint, m_source.Value), Entity.kNone, position);
                                break;
                            case HealthExt.ChangeHPResult.Full:
                                if (targetHealth.ShowFullHealKicker)
                                {
                                    Game.Instance.PopupManager.CreatePopup(kDamagePopupPrefab, new DamagePopup.DamageData(false, amount_healed, type, m_kickerHint, m_source.Value), Entity.kNone, position);
                                }
                                break;
                        }
                    }

                    m_result.SetValue(result);
                    m_critResult.SetValue(critical);

                    // If the result is part of the success flags, report success.
                    if ((result & m_data.succeedOn) == 0)
                    {
                        // result is a flag value, and any overlap with succeedOn counts as
                        // success.
                        return TaskStatus.Failure;
                    }
                    return TaskStatus.Success;
                }
            }

            // Reached when the target is null or has no HealthExt.
            m_result.SetValue(0);
            m_critResult.SetValue(false);

            return TaskStatus.Failure;
        }
    }
}
