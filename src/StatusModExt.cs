/*
 * Adjusts status effect data when an effect is gained or applied. Setup subscribes one handler to
 * either the TryGains or the TryApplies event on the entity chosen by m_target, and Shutdown
 * removes the same handler. When an event arrives while the mod is enabled and its entity is not
 * disabled, the effect matches if its prefab has m_tag, its data hint equals m_tag, or its
 * ItemData hint shares any flag with m_hint. A match applies one operation with m_value to the
 * data's modified duration or level, or marks the data sticky, changing the event's data object in
 * place.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
   public class StatusModExt : Extension
   {
      [SerializeField]
      StatusModExt.StatusTargetType m_target = StatusModExt.StatusTargetType.Self;
      [SerializeField]
      StatusModExt.StatusActionType m_statusAction = StatusModExt.StatusActionType.Gains;
      [SerializeField]
      string m_tag;
      [EnumFlags, SerializeField]
      ItemData.ItemHint m_hint = ItemData.ItemHint.None;
      [SerializeField]
      StatusModExt.PropertyType m_property;
      [SerializeField]
      StatusModExt.Operation m_operation;
      [SerializeField]
      bool m_enabled = true;
      [SerializeField]
      float m_value = 1.0f;

      #region Properties
      [BehaviorProperty]
      public bool Enabled
      { 
         get { return(m_enabled); } 
         set { m_enabled = value; } 
      }

      [BehaviorProperty]
      public float Value
      { 
         get { return(m_value); } 
         set { m_value = value; } 
      }
      #endregion
      #region Methods
      public override void Setup()
      {
         // Any target other than Self or Owner means Root; Shutdown picks the target the same way,
         // so it removes the registration made here.
         Register(m_target == StatusModExt.StatusTargetType.Self ? Entity : (m_target == StatusModExt.StatusTargetType.Owner ? Owner : Root));
      }

      public override void Shutdown()
      {
         Unregister(m_target == StatusModExt.StatusTargetType.Self ? Entity : (m_target == StatusModExt.StatusTargetType.Owner ? Owner : Root));
      }
      #endregion
      #region Callbacks
      void OnTryGainsStatusEffect(Entity target, EntityEvent entityEvent)
      {
         EntityEvent.TryGainsStatusEffect statusEffectEvent = entityEvent as EntityEvent.TryGainsStatusEffect;
         if(m_enabled && ! Entity.IsDisabled)
         {
            // Any one of the three tests is enough for a match, so a tag match applies the mod
            // even when the hint flags do not overlap.
            if(statusEffectEvent.StatusEffectPrefab.HasTag(m_tag) || statusEffectEvent.Data.hint.Value == m_tag || (statusEffectEvent.StatusEffectPrefab.Data is ItemData && ((statusEffectEvent.StatusEffectPrefab.Data as ItemData).Hint & m_hint) != ItemData.ItemHint.None))
            {
               Apply(statusEffectEvent.Data);
            }
         }
      }

      void OnTryAppliesStatusEffect(Entity target, EntityEvent entityEvent)
      {
         // Uses the same matching and Apply as OnTryGainsStatusEffect, but for the applies event.
         EntityEvent.TryAppliesStatusEffect statusEffectEvent = entityEvent as EntityEvent.TryAppliesStatusEffect;
         if(m_enabled && ! Entity.IsDisabled)
         {
            if(statusEffectEvent.StatusEffectPrefab.HasTag(m_tag) || statusEffectEvent.Data.hint.Value == m_tag || (statusEffectEvent.StatusEffectPrefab.Data is ItemData && ((statusEffectEvent.StatusEffectPrefab.Data as ItemData).Hint & m_hint) != ItemData.ItemHint.None))
            {
               Apply(statusEffectEvent.Data);
            }
         }
      }

      void Apply(StatusEffectExt.StatusEffectData data)
      {
         switch(m_property)
         {
            case StatusModExt.PropertyType.Duration:
            // A base duration of -1 is left untouched, so an untimed effect stays untimed under
            // every operation.
            if(data.duration.Value != -1.0f)
            {
               switch(m_operation)
               {
                  case StatusModExt.Operation.Add:
                  data.modifiedDuration += m_value;
                  break;
               
                  case StatusModExt.Operation.Subtract:
                  data.modifiedDuration -= m_value;
                  break;
               
                  case StatusModExt.Operation.Multiply:
                  data.modifiedDuration *= m_value;
                  break;
               
                  case StatusModExt.Operation.Divide:
                  data.modifiedDuration /= m_value;
                  break;
               
                  case StatusModExt.Operation.Assign:
                  data.modifiedDuration = m_value;
                  break;

                  case StatusModExt.Operation.AddBaseMultiple:
                  // For example, m_value 0.5 on a base of 10 adds 5; with AddPerLevelMultiple at
                  // level 2, it adds 10.
                  data.modifiedDuration += (m_value * data.duration.Value);
                  break;

                  case StatusModExt.Operation.AddPerLevelMultiple:
                  // The level comes from the StatusEffectExt on this mod's own entity, not from
                  // the incoming effect; without that extension nothing changes.
                  StatusEffectExt effect = Entity.GetExtension<StatusEffectExt>();
                  if(effect != null)
                  {
                     data.modifiedDuration += (m_value * effect.Level * data.duration.Value);
                  }
                  break;
               }
            }
            break;
         
            case StatusModExt.PropertyType.Level:
            switch(m_operation)
            {
               case StatusModExt.Operation.Add:
               // For level operations m_value is rounded up, so 1.2 becomes 2 and -1.5 becomes -1.
               data.modifiedLevel += Mathf.CeilToInt(m_value);
               break;
            
               case StatusModExt.Operation.Subtract:
               data.modifiedLevel -= Mathf.CeilToInt(m_value);
               break;
            
               case StatusModExt.Operation.Multiply:
               data.modifiedLevel *= Mathf.CeilToInt(m_value);
               break;
            
               case StatusModExt.Operation.Divide:
               // This is integer division, so level 5 divided by ceil(1.5) = 2 gives 2.
               data.modifiedLevel /= Mathf.CeilToInt(m_value);
               break;
            
               case StatusModExt.Operation.Assign:
               data.modifiedLevel = Mathf.CeilToInt(m_value);
               break;

               case StatusModExt.Operation.AddBaseMultiple:
               data.modifiedLevel += Mathf.CeilToInt(m_value) * data.level.Value;
               break;

               case StatusModExt.Operation.AddPerLevelMultiple:
               StatusEffectExt effect = Entity.GetExtension<StatusEffectExt>();
               if(effect != null)
               {
                  data.modifiedLevel += Mathf.CeilToInt(m_value) * effect.Level * data.level.Value;
               }
               break;
            }
            break;
            
            case StatusModExt.PropertyType.Sticky:
            // The Sticky property ignores m_operation and m_value.
            data.modifiedSticky = true;
            break;
         }
      }

      void Register(Entity entity)
      {
         // Only one of the two events is subscribed, chosen by m_statusAction; any value other
         // than Gains means Applies.
         if(m_statusAction == StatusModExt.StatusActionType.Gains)
         {
            entity.RegisterEvent(EntityEvent.EventType.TryGainsStatusEffect, OnTryGainsStatusEffect);
         }
         else
         {
            entity.RegisterEvent(EntityEvent.EventType.TryAppliesStatusEffect, OnTryAppliesStatusEffect);
         }
      }

      void Unregister(Entity entity)
      {
         if(m_statusAction == StatusModExt.StatusActionType.Gains)
         {
            entity.UnregisterEvent(EntityEvent.EventType.TryGainsStatusEffect, OnTryGainsStatusEffect);
         }
         else
         {
            entity.UnregisterEvent(EntityEvent.EventType.TryAppliesStatusEffect, OnTryAppliesStatusEffect);
         }
      }
      #endregion

      public enum Operation
      {
         Add,
         Subtract,
         Multiply,
         Divide,
         Assign,
         AddBaseMultiple,
         AddPerLevelMultiple
      }

      public enum PropertyType
      {
         Duration,
         Level,
         Sticky
      }

      public enum StatusActionType
      {
         Gains,
         Applies
      }

      public enum StatusTargetType
      {
         Self,
         Owner,
         Root
      }
   }
}
