/*
 * Drives a potion decorator's icon and charge bar from the entity's "drink" ability. Ability
 * events only record a show or hide goal. LateUpdate turns the pending goal into one animator
 * trigger and clears it, so when several events arrive in one frame, only the last goal set fires.
 * Update keeps the progress fill equal to the ability's charge value every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
	public class PotionDecorator : Decorator
	{
		private enum Goal
		{
			None,
			Show,
			Hide
		}

		[SerializeField]
		private Image m_icon;

		[SerializeField]
		private Image m_progress;

		private Animator mAnimator;

		private bool mDone;

		private Goal mGoal;

		private Animator Animator => mAnimator ?? (mAnimator = GetComponent<Animator>());

		public override void Initialize(Entity entity)
		{
			base.Initialize(entity);
			m_icon.sprite = mEntity.Data.Icon;
			m_progress.sprite = mEntity.Data.Icon;
			CasterExt extension = mEntity.GetExtension<CasterExt>();
			if (extension != null)
			{
				AbilityExt ability = extension.GetAbility("drink");
				if (ability != null)
				{
					ability.Entity.RegisterEvent(EntityEvent.EventType.AbilityStageChanged, OnAbilityStageChanged);
					ability.Entity.RegisterEvent(EntityEvent.EventType.End, OnAbilityEnd);
				}
			}
		}

		/// <summary>
		/// The base update is skipped once mDone is true, but the charge fill is still refreshed.
		/// </summary>
		protected override void Update()
		{
			if (!mDone)
			{
				base.Update();
			}
			CasterExt extension = mEntity.GetExtension<CasterExt>();
			if (extension != null)
			{
				AbilityExt ability = extension.GetAbility("drink");
				if (ability != null)
				{
					m_progress.fillAmount = ability.ChargeValue;
				}
			}
		}

		private void LateUpdate()
		{
			switch (mGoal)
			{
			case Goal.Show:
				Animator.SetTrigger("show");
				break;
			case Goal.Hide:
				Animator.SetTrigger("hide");
				break;
			}
			mGoal = Goal.None;
		}

		private void OnAbilityStageChanged(Entity target, EntityEvent entityEvent)
		{
			// Only entering the Charging stage requests the show animation; other stages leave any
			// pending goal as it is.
			if ((entityEvent as EntityEvent.AbilityStageChanged).Stage == AbilityStage.Charging)
			{
				mGoal = Goal.Show;
			}
		}

		private void OnAbilityEnd(Entity target, EntityEvent entityEvent)
		{
			mGoal = Goal.Hide;
		}
	}
}
