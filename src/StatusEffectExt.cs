/*
 * Runs a status effect that lives on its own entity. Initialize builds a local behavior tree for
 * each auto-start external tree, and Setup binds those trees to the entity. Apply writes the
 * effect's level, duration, source and user data into the trees and restarts them. Process ticks
 * the trees every frame and counts down the remaining duration and the cooldown, while PostProcess
 * makes the effect's visual follow the owner's. Completion comes from the trees' start and end
 * callbacks, which are ignored while mCancelling is set, so the forced stops in Cancel, Disable
 * and a reapplying Apply leave Complete unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace Landetor
{
   public class StatusEffectExt : Extension
   {
      [SerializeField]
      int m_loadOrder;
      [Restorable, SerializeField]
      float m_defaultDuration = -1.0f;
      [Restorable, SerializeField]
      StatusEffectExt.StackPolicyType m_stackPolicy = StatusEffectExt.StackPolicyType.None;
      [Restorable, SerializeField]
      StatusEffectExt.StatusEffectPosition m_position = StatusEffectExt.StatusEffectPosition.Mid;
      [Restorable, SerializeField]
      bool m_showInUI;
      [Header("Save/Load"), Restorable, SerializeField]
      bool m_save;
      [Restorable, SerializeField]
      bool m_saveUserData = true;
      [Restorable, SerializeField]
      string m_levelFormat = "{0}";
      [Header("UserData"), Restorable, SerializeField]
      string m_userDataFormat;
      [SerializeField]
      List<ExtendedExternalBehaviorTree> m_behaviors = new List<ExtendedExternalBehaviorTree>();
      /// <summary>
      /// Local tree components added by CreateLocalBehavior; this list is not serialized, and every
      /// tree operation in this class walks it.
      /// </summary>
      List<ExtendedBehaviorTree> mBehaviorTrees = new List<ExtendedBehaviorTree>();
      /// <summary>
      /// Set by the trees' start and end callbacks, and set directly by Cancel when the entity is
      /// disabled.
      /// </summary>
      [Restorable]
      bool mComplete;
      [Restorable]
      int mLevel;
      [Restorable]
      float mMaxDuration;
      /// <summary>
      /// 0 means inactive, -1 means active with no countdown, and a positive value counts down in
      /// Process.
      /// </summary>
      [Restorable]
      float mRemainingDuration;
      [Restorable]
      Entity mSource;
      /// <summary>
      /// When true, Cancel(false) leaves the effect running and only Cancel(true) stops it.
      /// </summary>
      [Restorable]
      bool mSticky;
      /// <summary>
      /// Raised around forced stops so that OnBehaviorStart and OnBehaviorEnd do not touch
      /// mComplete.
      /// </summary>
      [Restorable]
      bool mCancelling;

      /// <summary>
      /// Both values are set by Cooldown; only mCooldown is counted down, and CooldownRatio
      /// compares the two.
      /// </summary>
      [Restorable]
      float mMaxCooldown;
      [Restorable]
      float mCooldown;

      #region Properties
      public int LoadOrder
      {
         get { return(m_loadOrder); }
      }

      public float DefaultDuration
      {
         get { return(m_defaultDuration); }
      }

      public StatusEffectExt.StackPolicyType StackPolicy
      {
         get { return(m_stackPolicy); }
      }

      public StatusEffectExt.StatusEffectPosition Position
      {
         get { return(m_position); }
      }

      public bool ShowInUI
      {
         get { return(m_showInUI); }
      }

      public bool Save
      {
         get { return(m_save); }
      }

      public bool SaveUserData
      {
         get { return (m_saveUserData); }
      }

      [BehaviorProperty]
      public string UserDataFormat
      { 
         get { return(m_userDataFormat); }
         set { m_userDataFormat = value; }
      }

      public string LevelFormat
      { 
         get { return(m_levelFormat); }
      }

      public List<ExtendedExternalBehaviorTree> Behaviors
      { 
         get { return (m_behaviors); } 
      }

      public bool Complete
      { 
         get { return (mComplete); } 
      }

      [BehaviorProperty]
      public int Level 
      { 
         get { return (mLevel); }
         set { mLevel = value; }
      }

      public float MaxDuration 
      { 
         get { return (mMaxDuration); } 
      }

      [BehaviorProperty]
      public float RemainingDuration 
      { 
         get { return (mRemainingDuration); }
         set { mRemainingDuration = value; }
      }

      [BehaviorProperty]
      public float DurationRatio
      { 
         // Reads 0 when MaxDuration is not positive, so an untimed effect at -1 shows 0; for
         // example, 3 of 12 seconds left gives 0.25.
         get { return(MaxDuration > 0.0f ? Mathf.Clamp01(RemainingDuration/MaxDuration) : 0.0f); } 
      }

      public bool Sticky 
      { 
         get { return (mSticky); } 
      }

      [BehaviorProperty]
      public bool IsBlessing
      {
         // False whenever the entity's data is not ItemData; otherwise it tests one flag in the
         // hint bits, as do the properties below.
         get { return(Entity.Data is ItemData && (((ItemData)Entity.Data).Hint & ItemData.ItemHint.Blessing) != 0); }
      }

      [BehaviorProperty]
      public bool IsCurse
      {
         get { return(Entity.Data is ItemData && (((ItemData)Entity.Data).Hint & ItemData.ItemHint.Curse) != 0); }
      }

      [BehaviorProperty]
      public bool IsMinor
      {
         // Minor means the Major flag is clear, so for ItemData exactly one of IsMinor and IsMajor
         // is true, and for other data both are false.
         get { return(Entity.Data is ItemData && (((ItemData)Entity.Data).Hint & ItemData.ItemHint.Major) == 0); }
      }

      [BehaviorProperty]
      public bool IsMajor
      {
         get { return(Entity.Data is ItemData && (((ItemData)Entity.Data).Hint & ItemData.ItemHint.Major) != 0); }
      }

      [BehaviorProperty]
      public bool IsPotion
      {
         get { return(Entity.Data is ItemData && (((ItemData)Entity.Data).Hint & ItemData.ItemHint.Potion) != 0); }
      }

      [BehaviorProperty]
      public bool IsMisc
      {
         get { return(Entity.Data is ItemData && (((ItemData)Entity.Data).Hint & ItemData.ItemHint.Misc) != 0); }
      }

      [BehaviorProperty]
      public float CooldownRatio
      { 
         get
         {
            // For example, Cooldown(4) followed by one second of Process leaves 3, giving 3/4 =
            // 0.75.
            return(mMaxCooldown != 0.0f ? Mathf.Clamp01(mCooldown/mMaxCooldown) : 0.0f); 
         }
      }
      #endregion
      #region Methods
      /// <summary>
      /// Only behaviors marked AutoStart get a local tree; the rest stay in m_behaviors and are
      /// never run here.
      /// </summary>
      public override void Initialize()
      {
         foreach(ExtendedExternalBehaviorTree behavior in m_behaviors)
         {
            if(behavior.AutoStart)
            {
               CreateLocalBehavior(behavior);
            }
         }
      }

      public override void Setup()
      {
         foreach(ExtendedBehaviorTree behaviorTree in mBehaviorTrees)
         {
            behaviorTree.Setup(Entity);
         }
      }

      public override void Process()
      {
         // Trees tick before the countdown, so on any frame they see the remaining duration from
         // before this frame's subtraction.
         AdvanceBehaviors();
         if(mRemainingDuration > 0.0f)
         {
            // Min stops the value at exactly 0; for example, 0.01 left with a deltaTime of 0.016
            // gives 0. The value -1 fails the > 0 test and never decreases.
            mRemainingDuration -= Mathf.Min(Time.deltaTime, mRemainingDuration);
         }
         if(mCooldown > 0.0f)
         {
            mCooldown -= Mathf.Min(Time.deltaTime, mCooldown);
         }
      }

      public override void PostProcess()
      {
         // Acts only if both entities have a visual; the +1 sorting order draws the effect just
         // above the owner in the same layer.
         VisualExt effectVisual = Entity.GetExtension<VisualExt>();
         VisualExt ownerVisual = Owner.GetExtension<VisualExt>();
         if(effectVisual != null && ownerVisual != null)
         {
            effectVisual.Hidden = ownerVisual.Hidden;
            effectVisual.Visual.sortingLayerName = ownerVisual.Visual.sortingLayerName;
            effectVisual.Visual.sortingOrder = ownerVisual.Visual.sortingOrder + 1;
         }
      }

      public override void Enable()
      {
         // A value of -1 counts as active, because it is not 0, but Process never counts it down.
         // It stays until Apply sets a real duration. A duration already set while disabled is kept.
         if(mRemainingDuration == 0.0f)
         {
            mRemainingDuration = -1.0f;
         }
         // Each tree restarts from the start, and the tick that follows lets it run on the frame
         // the effect is enabled.
         foreach(ExtendedBehaviorTree behaviorTree in mBehaviorTrees)
         {
            BehaviorManager.instance.RestartBehavior(behaviorTree);
            behaviorTree.EnableBehavior();
         }
         AdvanceBehaviors();
      }

      public override void Disable()
      {
         // Zeroing the duration and ticking lets the trees see the effect end, while mCancelling
         // keeps that end from setting Complete.
         mCancelling = true;
         mRemainingDuration = 0.0f;
         AdvanceBehaviors();
         mCancelling = false;
      }

      public bool Apply(StatusEffectData data, Entity source)
      {
         // An effect that is still active on an enabled entity is force-cancelled first, so its
         // trees observe the old run ending before the new values are written.
         if(! Entity.IsDisabled && mRemainingDuration != 0.0f)
         {
            mCancelling = true;
            Cancel(true);
            mCancelling = false;
         }
         // A zero user data value or an empty user string in data keeps the entity's current
         // value.
         Entity.UserData = (data.userData.Value != 0 ? data.userData.Value : Entity.UserData);
         Entity.UserString = (! string.IsNullOrEmpty(data.userString.Value) ? data.userString.Value : Entity.UserString);
         // The modified fields are the ones StatusModExt handlers adjust, and they are what this
         // effect uses.
         mMaxDuration = mRemainingDuration = data.modifiedDuration;
         mLevel = data.modifiedLevel;
         mSource = source;
         // The effect becomes sticky if either the data's own flag or a Sticky mod sets it.
         mSticky = (data.sticky.Value || data.modifiedSticky);
         foreach(ExtendedBehaviorTree behaviorTree in mBehaviorTrees)
         {
            // The variables are written before the restart, so a restarted tree begins with the
            // new values.
            behaviorTree.SetVariable("Source", new SharedEntity(){Value = mSource});
            behaviorTree.SetVariable("LevelFloat", new SharedFloat(){Value = (float)mLevel});
            behaviorTree.SetVariable("Level", new SharedInt(){Value = mLevel});
            behaviorTree.SetVariable("MaxDuration", new SharedFloat(){Value = mMaxDuration});
            behaviorTree.SetVariable("UserData", new SharedInt(){Value = Entity.UserData});
            behaviorTree.SetVariable("UserString", new SharedString(){Value = Entity.UserString});
            // On a disabled entity the variables are still stored, but the restart is left to
            // Enable.
            if(! Entity.IsDisabled)
            {
               BehaviorManager.instance.RestartBehavior(behaviorTree);
               behaviorTree.EnableBehavior();
            }
         }
         AdvanceBehaviors();
         return(true);
      }

      public bool Cancel(bool force)
      {
         // A sticky effect stops only when force is true. A disabled entity is just marked
         // complete; an enabled one stops only if its duration is not already 0, and otherwise
         // false is returned.
         if(force || ! mSticky)
         {
            if(Entity.IsDisabled)
            {
               mComplete = true;
               return(true);
            }
            else if(mRemainingDuration != 0.0f)
            {
               // Zeroing the duration and ticking lets the trees see the end, and the caller's
               // mCancelling flag decides whether that end sets Complete.
               mRemainingDuration = 0.0f;
               AdvanceBehaviors();
               return(true);
            }
         }
         return(false);
      }

      /// <summary>
      /// Both values are set to the same duration, so CooldownRatio starts at 1 and falls toward 0.
      /// </summary>
      public void Cooldown(float duration)
      {
         mMaxCooldown = duration;
         mCooldown = duration;
      }

      /// <summary>
      /// Only the two level variables are rewritten; the trees restart with the other variables
      /// unchanged.
      /// </summary>
      public void SetLevel(int level)
      {
         mLevel = level;
         foreach(ExtendedBehaviorTree behaviorTree in mBehaviorTrees)
         {
            behaviorTree.SetVariable("LevelFloat", new SharedFloat(){Value = (float)mLevel});
            behaviorTree.SetVariable("Level", new SharedInt(){Value = mLevel});
            if(! Entity.IsDisabled)
            {
               BehaviorManager.instance.RestartBehavior(behaviorTree);
               behaviorTree.EnableBehavior();
            }
         }
         AdvanceBehaviors();
      }
      #endregion
      #region Callbacks
      /// <summary>
      /// A tree that starts outside a forced stop marks the effect as not complete.
      /// </summary>
      void OnBehaviorStart(Behavior behavior)
      {
         if(! mCancelling)
         {
            mComplete = false;
         }
      }

      void OnBehaviorEnd(Behavior behavior)
      {
         if(! mCancelling)
         {
            mComplete = true;
         }
      }

      /// <summary>
      /// Ticks each tree once through BehaviorManager; it is called after each state change, so the
      /// trees react within the same frame.
      /// </summary>
      void AdvanceBehaviors()
      {
         foreach(ExtendedBehaviorTree behaviorTree in mBehaviorTrees)
         {
            BehaviorManager.instance.Tick(behaviorTree);
         }
      }
      #endregion
      #region Private Methods
      /// <summary>
      /// The added component runs only through explicit Restart and Tick calls: it does not start
      /// when enabled, keeps its variables across restarts, and does not restart on completion.
      /// </summary>
      ExtendedBehaviorTree CreateLocalBehavior(ExtendedExternalBehaviorTree behavior)
      {
         ExtendedBehaviorTree localBehavior = gameObject.AddComponent<ExtendedBehaviorTree>();
         localBehavior.BehaviorName = behavior.BehaviorSource.behaviorName;
         localBehavior.StartWhenEnabled = false;
         localBehavior.PauseWhenDisabled = true;
         localBehavior.ResetValuesOnRestart = false;
         localBehavior.RestartWhenComplete = false;
         localBehavior.PreProcess = behavior.PreProcess;
         localBehavior.Interruptable = behavior.Interruptable;
         localBehavior.OnBehaviorStart += OnBehaviorStart;
         localBehavior.OnBehaviorEnd += OnBehaviorEnd;
         localBehavior.ExternalBehavior = behavior;
         localBehavior.Initialize();
         mBehaviorTrees.Add(localBehavior);
         return(localBehavior);
      }
      #endregion

      /// <summary>
      /// The Shared fields hold the requested values, and the modified fields hold the results that
      /// mods adjust; the constructor sets only the Shared fields, so the modified fields start at
      /// 0 or false.
      /// </summary>
      [Serializable]
      public class StatusEffectData
      {
         public bool blocked;
         public SharedInt level = new SharedInt();
         public SharedFloat duration = new SharedFloat();
         public SharedInt userData = new SharedInt();
         public SharedString userString = new SharedString();
         public SharedString hint = new SharedString();
         public SharedBool sticky = new SharedBool();
         public int modifiedLevel;
         public float modifiedDuration;
         public bool modifiedSticky;

         public StatusEffectData()
         {}

         public StatusEffectData(int level, float duration, int userData, string userString, string hint, bool sticky)
         {
            this.level.SetValue(level);
            this.duration.SetValue(duration);
            this.userData.SetValue(userData);
            this.userString.SetValue(userString);
            this.hint.SetValue(hint);
            this.sticky.SetValue(sticky);
         }
      }

      [Serializable]
      public class StatusEffectDuration
      {
         public string type;
         public float durationMultiplier = 1.0f;
      }

      public enum StackPolicyType
      {
         None,
         Stack,
         Restart,
         Increase,
         Extend
      }

      public enum StatusEffectPosition
      {
         High,
         Mid,
         Low
      }
   }
}
