/*
 * Runs one ability through the behavior tree on the same object. Use starts the tree on a Stage1
 * activation after loading the target into tree variables. A Stage2 activation moves a charging
 * ability to Casting, or stops it below the minimum charge, and moves a channeling ability to
 * Cooling. The tree's start and end callbacks reset charge and set the state to Active or
 * Inactive. The state, stage and charge setters fire entity events only on change. Initialize must
 * run before Setup, which uses the tree fetched there, and passive abilities are re-used from
 * Process whenever they fall inactive.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using FMODUnity;
using FullSerializer;
using UnityEngine;

namespace Landetor
{
	[RequireComponent(typeof(ExtendedBehaviorTree))]
	public class AbilityExt : Extension
	{
		[Restorable]
		[SerializeField]
		AbilityType m_type;

		/// <summary>
		/// Flag mask of accepted activation stages; Use ignores any stage whose bit is not set
		/// here, and only a masked-in stage can play the fail sound.
		/// </summary>
		[EnumFlags]
		[Restorable]
		[SerializeField]
		ActivationStage m_activationStage = ActivationStage.Stage1;

		[Restorable]
		[SerializeField]
		int m_maxChargeLevel = 1;

		[Restorable]
		[SerializeField]
		float m_chargeDuration;

		[Restorable]
		[SerializeField]
		float m_castDuration;

		[Restorable]
		[SerializeField]
		float m_channelDuration;

		[Restorable]
		[SerializeField]
		float m_cooldownDuration;

		/// <summary>
		/// Level a Stage2 release must reach to move to Casting; below it the ability is stopped.
		/// </summary>
		[Restorable]
		[SerializeField]
		int m_minChargeLevelToCast;

		[Header("Costs")]
		[Restorable]
		[SerializeField]
		int m_castingManaCost;

		[Restorable]
		[SerializeField]
		int m_channelingManaCost;

		[Restorable]
		[SerializeField]
		int m_castingStaminaCost;

		[Restorable]
		[SerializeField]
		int m_channelingStaminaCost;

		[Restorable]
		[SerializeField]
		string m_userDataFormat;

		[SerializeField]
		List<ExtendedExternalBehaviorTree> m_behaviors = new List<ExtendedExternalBehaviorTree>();

		/// <summary>
		/// FMOD event played at the world origin when Use rejects a stage that is in the mask.
		/// </summary>
		[Restorable]
		[SerializeField]
		[EventRef]
		string m_failAudio;

		[Header("Behavior")]
		[Restorable]
		[SerializeField]
		bool m_castOnMaxCharge = true;

		[Restorable]
		AbilityState mAbilityState;

		[Restorable]
		AbilityStage mAbilityStage = AbilityStage.None;

		/// <summary>
		/// Written directly by Use and the tree callbacks, bypassing the setter, so those writes
		/// fire no AbilityCharge event.
		/// </summary>
		[Restorable]
		float mCurrentChargeLevel;

		ExtendedBehaviorTree mBehavior;

		//----------------------------------------------------------------------

		public List<ExtendedExternalBehaviorTree> Behaviors { get { return m_behaviors; } }

		//----------------------------------------------------------------------

		public AbilityType Type { get { return m_type; } }

		[BehaviorProperty]
		public ActivationStage ActivationStage
		{
			get { return m_activationStage; }
			set { m_activationStage = value; }
		}

		public float ChargeDuration { get { return m_chargeDuration; } }

		public float CastDuration { get { return m_castDuration; } }

		[ModifiableValue]
		public float ChannelDuration
		{
			// Reads the serialized base through the entity's modifiers, keyed by type and property
			// name; the setter writes only the base, so a read after a set may differ.
			get { return Entity.GetModifiedValue(typeof(AbilityExt), "ChannelDuration", m_channelDuration); }
			set { m_channelDuration = value; }
		}

		[ModifiableValue]
		public float CooldownDuration
		{
			get { return Entity.GetModifiedValue(typeof(AbilityExt), "CooldownDuration", m_cooldownDuration); }
			set { m_cooldownDuration = value; }
		}

		[BehaviorProperty]
		public float MaxChargeLevel { get { return m_maxChargeLevel; } }

		[BehaviorProperty]
		public int CastingManaCost { get { return m_castingManaCost; } }

		[BehaviorProperty]
		public int ChannelingManaCost { get { return m_channelingManaCost; } }

		[BehaviorProperty]
		public int CastingStaminaCost { get { return m_castingStaminaCost; } }

		[BehaviorProperty]
		public int ChannelingStaminaCost { get { return m_channelingStaminaCost; } }

		public bool CastOnMaxCharge { get { return m_castOnMaxCharge; } }

		public string UserDataFormat { get { return m_userDataFormat; } }

		[BehaviorProperty]
		public AbilityState AbilityState
		{
			get { return mAbilityState; }
			set
			{
				if (mAbilityState != value)
				{
					mAbilityState = value;
					
					Entity.FireEvent(new EntityEvent.AbilityStateChanged(Entity.Position, Entity, mAbilityState));
				}
			}
		}

		[BehaviorProperty]
		public AbilityStage AbilityStage
		{
			get { return mAbilityStage; }
			set
			{
				if (mAbilityStage != value)
				{
					mAbilityStage = value;
					
					Entity.FireEvent(new EntityEvent.AbilityStageChanged(Entity.Position, Entity, mAbilityStage));
				}
			}
		}

		[BehaviorProperty]
		public float CurrentChargeLevel 
		{
			get { return mCurrentChargeLevel; }
			set
			{
				if (mCurrentChargeLevel != value)
				{
					mCurrentChargeLevel = value;
					
					Entity.FireEvent(new EntityEvent.AbilityCharge(transform.position, Entity, mCurrentChargeLevel));
				}
			}
		}




		[Restorable]
		public float ChargeTimer { get; set; }

		[Restorable]
		public float CastTimer { get; set; }

		[Restorable]
		public float ChannelTimer { get; set; }

		[Restorable]
		public float CooldownTimer { get; set; }

		[BehaviorProperty]
		public float CooldownRatio { get { return (CooldownDuration > 0f) ? Mathf.Clamp01(CooldownTimer / CooldownDuration) : 0f; } }

		[BehaviorProperty]
		public bool IsFullyCharged { get { return m_maxChargeLevel > 0 ? (mCurrentChargeLevel == m_maxChargeLevel) : false; } }

		[BehaviorProperty]
		public float ChargeValue { get { return (mCurrentChargeLevel + (ChargeTimer % m_chargeDuration)) / m_maxChargeLevel; } }

		//----------------------------------------------------------------------

		public override void Initialize()
		{
			// Subscribing here lets the tree's start and end drive AbilityState for every later
			// Use or Stop.
			mBehavior = GetComponent<ExtendedBehaviorTree>();
			mBehavior.OnBehaviorStart += OnBehaviorStart;
			mBehavior.OnBehaviorEnd += OnBehaviorEnd;
		}

		public override void Setup()
		{
			mBehavior.Initialize();
			mBehavior.Setup(Entity);

			if (m_type == AbilityType.Passive)
			{
				// Passive abilities start at once with an empty target.
				Use(ActivationStage.Stage1, TargetData.kEmptyTarget);
			}
		}

		public override void Process()
		{
			// The tree is ticked by hand here rather than by the manager's own update.
			BehaviorManager.instance.Tick(mBehavior);

			if (m_type == AbilityType.Passive)
			{
				if (mAbilityState == AbilityState.Inactive)
				{
					Use(ActivationStage.Stage1, TargetData.kEmptyTarget);
				}
			}
		}

		public override void Shutdown()
		{
			// Disabling lets a running tree reach its end handler during shutdown.
			mBehavior.DisableBehavior();
			BehaviorManager.instance.Tick(mBehavior);
		}

		//----------------------------------------------------------------------

		public bool Use(ActivationStage activationStage, TargetData targetData)
		{
			if (mBehavior != null)
			{
				// Mathf.Round sends halves to the even neighbour, so 2.5 becomes 2 and 2.6 becomes
				// 3 before the minimum-charge check.
				mCurrentChargeLevel = Mathf.Round(mCurrentChargeLevel);

				if (mAbilityState == AbilityState.Inactive)
				{
					if (activationStage == ActivationStage.Stage1 && (m_activationStage & activationStage) != 0)
					{
						// Target variables are set before enabling so the tree sees them from its
						// first tick.
						mBehavior.SetVariable("TargetType", new SharedTargetType { Value = targetData.type });
						mBehavior.SetVariable("Target", targetData.target);
						mBehavior.SetVariable("TargetPosition", targetData.position);
						mBehavior.EnableBehavior();
						return true;
					}
				}

				else if (activationStage == ActivationStage.Stage2 && (m_activationStage & activationStage) != 0)
				{
					if (mAbilityStage == AbilityStage.Charging)
					{
						if (mCurrentChargeLevel < m_minChargeLevelToCast)
						{
							Stop();
						}
						else
						{
							AbilityStage = AbilityStage.Casting;
						}

						// Reports success even when the charge was too low and the ability
						// stopped.
						return true;
					}
					else if (mAbilityStage == AbilityStage.Channeling)
					{
						AbilityStage = AbilityStage.Cooling;
						return true;
					}
				}
			}

			// Reached when there is no tree, when Stage1 arrives while active, or when Stage2
			// arrives outside Charging or Channeling.
			if ((m_activationStage & activationStage) != 0)
			{
				if (!string.IsNullOrEmpty(m_failAudio))
				{
					RuntimeManager.PlayOneShot(m_failAudio, Vector3.zero);
				}
			}

			return false;
		}

		public void Stop()
		{
			AbilityStage = AbilityStage.None;
			AbilityState = AbilityState.Inactive;
			// Ticks at once so the change reaches the tree without waiting for the next Process.
			BehaviorManager.instance.Tick(mBehavior);
		}

		void OnBehaviorStart(Behavior behavior)
		{
			ChargeTimer = 0.0f;
			mCurrentChargeLevel = 0.0f;

			// The setter fires AbilityStateChanged only if the state was not already Active.
			AbilityState = AbilityState.Active;
			AbilityStage = AbilityStage.None;

			Entity.FireEvent(new EntityEvent.Begin(Entity.Position, Entity));
		}

		void OnBehaviorEnd(Behavior behavior)
		{
			ChargeTimer = 0.0f;
			mCurrentChargeLevel = 0.0f;
			
			AbilityState = AbilityState.Inactive;
			AbilityStage = AbilityStage.None;

			// Passes whether the tree finished with Success, letting listeners tell completion
			// from interruption.
			Entity.FireEvent(new EntityEvent.End(Entity.Position, Entity, mBehavior.ExecutionStatus == TaskStatus.Success));
		}
	}
}
