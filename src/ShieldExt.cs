/*
 * Reduces incoming hit damage and blocks status effects for one entity, following a list of shield
 * rules. Setup subscribes both handlers to the entity chosen by m_target, and Shutdown
 * unsubscribes from that same entity, so m_target must not change between the two calls. Each
 * event that matches at least one rule uses up one charge and fires a Shield event from this
 * extension's own entity.
 */
using System;
using UnityEngine;

namespace Landetor
{
	public class ShieldExt : Extension
	{
		/// <summary>
		/// shieldType chooses how a hit or a status effect is matched, and percent is the fraction
		/// of damage removed.
		/// </summary>
		[Serializable]
		public class Shield
		{
			public enum ShieldType
			{
				Everything,
				DamageType,
				DamageTag,
				StatusTag
			}

			public ShieldType shieldType = ShieldType.Everything;
			public HealthExt.DamageType damageType;
			public string tag;
			/// <summary>
			/// Above 1, damage turns negative: 10 damage with percent 1.5 becomes ceil(10 * -0.5) =
			/// -5.
			/// </summary>
			[Range(0.0f, 2.0f)]
			public float percent = 1.0f;
		}

		public enum ShieldTargetType
		{
			Self,
			Owner,
			Root
		}

		// Serialized

		[SerializeField]
		private bool m_enabled = true;

		[SerializeField]
		private bool m_showImmuneKicker = true;

		[SerializeField]
		private ShieldTargetType m_target = ShieldTargetType.Self;

		/// <summary>
		/// Each use subtracts one, and the shield turns off only at exactly 0. A start of 1 allows
		/// one use, while -1 counts -2, -3 and never turns off.
		/// </summary>
		[SerializeField]
		private int m_charges = -1;

		[SerializeField]
		private System.Collections.Generic.List<Shield> m_shield = null;

		[BehaviorProperty]
		public bool Enabled { get { return m_enabled; } set { m_enabled = value; } }

		[BehaviorProperty]
		public int Charges { get { return m_charges; } set { m_charges = value; } }

		// Static

		private static Popup kImmunePopupPrefab;

		// Public

		public override void Setup()
		{
			switch (m_target)
			{
				case ShieldTargetType.Self:
				{
					Entity.RegisterEvent(EntityEvent.EventType.Hit, OnHit);
					Entity.RegisterEvent(EntityEvent.EventType.TryGainsStatusEffect, OnTryGainsStatusEffect);
					break;
				}
				case ShieldTargetType.Owner:
				{
					Owner.RegisterEvent(EntityEvent.EventType.Hit, OnHit);
					Owner.RegisterEvent(EntityEvent.EventType.TryGainsStatusEffect, OnTryGainsStatusEffect);
					break;
				}
				case ShieldTargetType.Root:
				{
					Root.RegisterEvent(EntityEvent.EventType.Hit, OnHit);
					Root.RegisterEvent(EntityEvent.EventType.TryGainsStatusEffect, OnTryGainsStatusEffect);
					break;
				}
			}
		}

		public override void Shutdown()
		{
			switch (m_target)
			{
				case ShieldTargetType.Self:
				{
					Entity.UnregisterEvent(EntityEvent.EventType.Hit, OnHit);
					Entity.UnregisterEvent(EntityEvent.EventType.TryGainsStatusEffect, OnTryGainsStatusEffect);
					break;
				}
				case ShieldTargetType.Owner:
				{
					Owner.UnregisterEvent(EntityEvent.EventType.Hit, OnHit);
					Owner.UnregisterEvent(EntityEvent.EventType.TryGainsStatusEffect, OnTryGainsStatusEffect);
					break;
				}
				case ShieldTargetType.Root:
				{
					Root.UnregisterEvent(EntityEvent.EventType.Hit, OnHit);
					Root.UnregisterEvent(EntityEvent.EventType.TryGainsStatusEffect, OnTryGainsStatusEffect);
					break;
				}
			}
		}

		private void OnHit(Entity target, EntityEvent entityEvent)
        {
			EntityEvent.Hit hitEvent = (EntityEvent.Hit)entityEvent;
			// Checks whether this extension's own entity is disabled, even when listening on Owner
			// or Root. Hits of 0 or less pass through untouched.
			if (!Entity.IsDisabled && m_enabled && hitEvent.DamageAmount > 0)
            {
				bool consumeCharge = false;

				// Each matching rule applies in turn, so reductions compound: two 0.5 rules turn
				// 10 into 5 and then into ceil(2.5) = 3. Only one charge is used for the whole
				// hit.
				foreach (Shield shield in m_shield)
                {
					if (CheckHit(shield, hitEvent))
                    {
						hitEvent.DamageAmount = (int)Mathf.CeilToInt(hitEvent.DamageAmount * (1.0f - shield.percent));
						consumeCharge = true;

						if (hitEvent.DamageAmount == 0 && m_showImmuneKicker)
						{
							// The prefab is loaded once into a static field that every ShieldExt
							// shares.
							if (kImmunePopupPrefab == null)
							{
								kImmunePopupPrefab = UnityEngine.Resources.Load<Popup>("UI/Popups/Immune/ImmunePopup");
							}

							Vector3 position = Entity.Position;
							VisualExt visualExt = Entity.GetExtension<VisualExt>();
							if (visualExt != null)
							{
								position = visualExt.Position;
							}

							Game.Instance.PopupManager.CreatePopup(kImmunePopupPrefab, null, Entity.kNone, position);
						}
					}
                }

				if (consumeCharge)
				{
					Charges = Charges - 1;
					m_enabled = Charges != 0;
					// The Shield event carries the negated damage that remains after reduction.
					Entity.FireEvent(new EntityEvent.Shield(transform.position, hitEvent.Source, target, -hitEvent.DamageAmount));
				}
			}
        }

		private void OnTryGainsStatusEffect(Entity target, EntityEvent entityEvent)
        {
			EntityEvent.TryGainsStatusEffect tgseEvent = (EntityEvent.TryGainsStatusEffect)entityEvent;
			// Sticky effects bypass the shield entirely. Only StatusTag rules are checked, and a
			// match sets blocked on the event data.
			if (!Entity.IsDisabled && m_enabled && !tgseEvent.Data.sticky.Value)
			{
				bool consumeCharge = false;

				foreach (Shield shield in m_shield)
				{
					if (shield.shieldType == Shield.ShieldType.StatusTag && tgseEvent.StatusEffectPrefab.HasTag(shield.tag))
                    {
						tgseEvent.Data.blocked = true;
						consumeCharge = true;
					}
				}

				if (consumeCharge)
				{
					Charges = Charges - 1;
					m_enabled = Charges != 0;
					Entity.FireEvent(new EntityEvent.Shield(transform.position, tgseEvent.Source, target, 0));
				}
			}
		}

		/// <summary>
		/// Everything matches any hit, DamageType compares the hit's damage type, and DamageTag
		/// checks the hitter and the source. StatusTag rules never match a hit.
		/// </summary>
		public bool CheckHit(Shield shield, EntityEvent.Hit hitEvent)
        {
			if (shield.shieldType == Shield.ShieldType.Everything)
            {
				return true;
            }
			else if (shield.shieldType == Shield.ShieldType.DamageType && shield.damageType == hitEvent.DamageType)
            {
				return true;
            }
			else if (shield.shieldType == Shield.ShieldType.DamageTag && (CheckTag(hitEvent.Hitter, shield.tag) || CheckTag(hitEvent.Source, shield.tag)))
            {
				return true;
            }

			return false;
        }

		/// <summary>
		/// Climbs the Owner chain and returns true at the first entity that has the tag, or false
		/// once an owner is null.
		/// </summary>
		public bool CheckTag(Entity entity, string tag)
        {
			if (entity == null)
			{
				return false;
			}

			return entity.HasTag(tag) || CheckTag(entity.Owner, tag);
		}
	}
}
