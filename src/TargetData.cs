/*
 * Describes an ability's target in a serializable form and supplies the hidden behavior-tree
 * actions that step an ability entity through checking, charging, casting, channeling and
 * cooldown. Each action caches the AbilityExt on its own entity in OnAwake, plus the CasterExt of
 * that entity's Owner where mana or stamina matter, then runs one of the ability's timers from
 * OnStart and OnUpdate. Timers and charge level are stored on AbilityExt, so the progress is
 * visible to other code.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace Landetor
{
	[System.Serializable]
	public class TargetData
	{
		public enum TargetType
		{
			Entity,
			Position,
			LocalDirection,
			GlobalDirection,
			None
		}

		public TargetType type = TargetType.None;
		public SharedEntity target = new SharedEntity();
		public SharedVector3 position = new SharedVector3();
		public SharedVector3 direction = new SharedVector3();

		/// <summary>
		/// Shared default instance with type None and unset values.
		/// </summary>
		public static readonly TargetData kEmptyTarget = new TargetData();

		public TargetData()
		{
		}

		public TargetData(Entity target)
		{
			this.type = TargetType.Entity;
			this.target.SetValue(target);
		}

		public TargetData(Vector3 position)
		{
			this.type = TargetType.Position;
			this.position.SetValue(position);
		}
	}

	[TaskCategory("Landetor/Hidden")]
	public class CastAbility : Action
	{
		private AbilityExt m_abilityExt = null;
		private CasterExt m_casterExt = null;

		public override void OnAwake()
		{
			var entity = GetComponent<Entity>();
			m_abilityExt = entity.GetExtension<AbilityExt>();
			m_casterExt = entity.Owner.GetExtension<CasterExt>();
		}

		public override void OnStart()
		{
			// Mana and stamina for the cast are charged once, when the cast begins, and only if
			// the owner has a caster extension.
			m_abilityExt.CastTimer = m_abilityExt.CastDuration;
			if (m_casterExt != null)
			{
				m_casterExt.ChangeMana(-m_abilityExt.CastingManaCost);
				m_casterExt.ChangeStamina(-m_abilityExt.CastingStaminaCost);
			}
		}

		public override TaskStatus OnUpdate()
		{
			// Subtracting at most the remaining time lands the timer exactly on 0 so the equality
			// test can pass; e.g. 0.05 left with a 0.1 frame step subtracts only 0.05.
			m_abilityExt.CastTimer -= Mathf.Min(Time.deltaTime, m_abilityExt.CastTimer);
			if (m_abilityExt.CastTimer == 0.0f)
			{
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
		}
	}

	[TaskCategory("Landetor/Hidden")]
	public class ChannelAbility : Action
	{
		public override void OnAwake()
		{
			var entity = GetComponent<Entity>();
			m_abilityExt = entity.GetExtension<AbilityExt>();
			m_casterExt = entity.Owner.GetExtension<CasterExt>();
		}

		public override void OnStart()
		{
			m_abilityExt.ChannelTimer = m_abilityExt.ChannelDuration;
		}

		public override TaskStatus OnUpdate()
		{
			if (m_abilityExt.AbilityStage != AbilityStage.Channeling)
			{
				return TaskStatus.Success;
			}
			m_abilityExt.ChannelTimer -= Time.deltaTime;
			if (m_abilityExt.ChannelTimer <= 0.0f)
			{
				m_abilityExt.ChannelTimer = 0.0f;
				return TaskStatus.Success;
			}

			if (m_casterExt == null)
			{
				return TaskStatus.Running;
			}
			// Cost accrues fractionally each frame and is charged in whole units once the pending
			// amount exceeds one; e.g. cost 3 per second at 0.1 s frames adds 0.3 per frame, so
			// the fourth frame reaches 1.2, charges 1 and keeps 0.2. When ChangeMana returns 0 the
			// channel ends as a success.
			m_partialMana += Time.deltaTime * m_abilityExt.ChannelingManaCost;
			if (m_partialMana > 1.0f)
			{
				if (m_casterExt.ChangeMana(-Mathf.FloorToInt(m_partialMana)) == 0)
				{
					return TaskStatus.Success;
				}
				m_partialMana %= 1.0f;
			}
			// A negative cost accrues the same way in the other direction, with CeilToInt giving a
			// positive change; C#'s % keeps the sign, so -1.3 leaves -0.3.
			if (m_partialMana < -1.0f)
			{
				if (m_casterExt.ChangeMana(-Mathf.CeilToInt(m_partialMana)) == 0)
				{
					return TaskStatus.Success;
				}
				m_partialMana %= 1.0f;
			}

			m_partialStamina += Time.deltaTime * m_abilityExt.ChannelingStaminaCost;
			if (m_partialStamina > 1.0f)
			{
				if (m_casterExt.ChangeStamina(-Mathf.FloorToInt(m_partialStamina)) == 0)
				{
					return TaskStatus.Success;
				}
				m_partialStamina %= 1.0f;
			}
			if (m_partialStamina < -1.0f)
			{
				if (m_casterExt.ChangeStamina(-Mathf.CeilToInt(m_partialStamina)) == 0)
				{
					return TaskStatus.Success;
				}
				m_partialStamina %= 1.0f;
			}
			return TaskStatus.Running;
		}

		private AbilityExt m_abilityExt = null;
		private CasterExt m_casterExt = null;
		private float m_partialMana = 0.0f;
		private float m_partialStamina = 0.0f;
	}

	[TaskCategory("Landetor/Hidden")]
	public class ChargeAbility : Action
	{
		public override void OnAwake()
		{
			var entity = GetComponent<Entity>();
			mAbilityExt = entity.GetExtension<AbilityExt>();
			mLastUpdate = Time.time;
		}

		public override void OnStart()
		{
			// Charging restarts from zero each time the task starts, and mLastUpdate is reset so
			// time before the start is not counted.
			mAbilityExt.ChargeTimer = 0.0f;
			mAbilityExt.CurrentChargeLevel = 0.0f;
			mLastUpdate = Time.time;
		}

		public override TaskStatus OnUpdate()
		{
			if (mAbilityExt.AbilityStage != AbilityStage.Charging)
			{
				// Leaving the charging stage ends the task: success when the ability moved on to
				// another stage, failure when it returned to None.
				return mAbilityExt.AbilityStage == AbilityStage.None ? TaskStatus.Failure : TaskStatus.Success;
			}

			if (mAbilityExt.CurrentChargeLevel < mAbilityExt.MaxChargeLevel)
			{
				mAbilityExt.ChargeTimer += Time.time - mLastUpdate;
				// Time spent past the start of the current level; a level is gained when it
				// reaches ChargeDuration, at most one per update. E.g. ChargeDuration 0.5, level
				// 1, timer 1.1 gives 0.6 and level 2.
				float remainder = mAbilityExt.ChargeTimer - mAbilityExt.CurrentChargeLevel * mAbilityExt.ChargeDuration;
				if (remainder >= mAbilityExt.ChargeDuration)
				{
					mAbilityExt.CurrentChargeLevel = Mathf.Min(mAbilityExt.CurrentChargeLevel + 1, mAbilityExt.MaxChargeLevel);
				}
				mLastUpdate = Time.time;
				return TaskStatus.Running;
			}
			else
			{
				// At max charge the task stays Running unless the ability casts on max charge.
				return mAbilityExt.CastOnMaxCharge ? TaskStatus.Success : TaskStatus.Running;
			}
		}

		private float mLastUpdate;
		private AbilityExt mAbilityExt;
	}

	[TaskCategory("Landetor/Hidden")]
	public class CheckAbility : Action
	{
		public override void OnAwake()
		{
			var entity = GetComponent<Entity>();
			m_abilityExt = entity.GetExtension<AbilityExt>();
			m_casterExt = entity.Owner.GetExtension<CasterExt>();
		}

		public override TaskStatus OnUpdate()
		{
			if (m_casterExt != null)
			{
				// Fails when the owner lacks the casting mana or stamina; an owner without a
				// caster extension always passes.
				if (m_casterExt.CurrentMana < m_abilityExt.CastingManaCost)
				{
					return TaskStatus.Failure;
				}
				if (m_casterExt.CurrentStamina < m_abilityExt.CastingStaminaCost)
				{
					return TaskStatus.Failure;
				}
			}
			return TaskStatus.Success;
		}

		private AbilityExt m_abilityExt = null;
		private CasterExt m_casterExt = null;
	}

	[TaskCategory("Landetor/Hidden")]
	public class CoolAbility : Action
	{
		public override void OnAwake()
		{
			var entity = GetComponent<Entity>();
			m_abilityExt = entity.GetExtension<AbilityExt>();
		}

		public override void OnStart()
		{
			m_abilityExt.CooldownTimer = m_abilityExt.CooldownDuration;
			m_abilityExt.CurrentChargeLevel = 0.0f;
		}

		public override TaskStatus OnUpdate()
		{
			m_abilityExt.CooldownTimer -= Time.deltaTime;
			if (m_abilityExt.CooldownTimer <= 0.0f)
			{
				m_abilityExt.CooldownTimer = 0.0f;
				return TaskStatus.Success;
			}
			return TaskStatus.Running;
		}

		private AbilityExt m_abilityExt = null;
	}
}
