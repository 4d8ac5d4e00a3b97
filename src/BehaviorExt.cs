/*
 * Owns an entity's behavior trees and ticks them by hand each frame. Initialize gathers external
 * tree assets from the serialized list and the optional container, makes a tree component for each
 * auto-start asset, and prepares trees already on the object. Setup then binds each tree to the
 * entity, enables it and may tick it once. Process waits for the start delay, applies stagger and
 * stun to interruptable trees, then ticks all trees from a copy of the list. StartBehavior and the
 * ExternalBehaviors setter add trees later through the same creation path.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using FullSerializer;
using UnityEngine;

namespace Landetor
{
	[ExecuteInEditMode]
	public class BehaviorExt : Extension
	{
		[Restorable]
		[SerializeField]
		bool m_enabled = true;

		/// <summary>
		/// Seconds summed in mTimer before Process ticks anything; with 0.5, ticking starts once
		/// frame times add up to 0.5.
		/// </summary>
		[Restorable]
		[SerializeField]
		float m_startDelay;

		[SerializeField]
		List<ExtendedExternalBehaviorTree> m_behaviors = new List<ExtendedExternalBehaviorTree>();

		[SerializeField]
		List<ExtendedBehaviorTree> m_localBehaviors = new List<ExtendedBehaviorTree>();

		[Header("Interrupt")]
		[Restorable]
		[SerializeField]
		bool m_staggerable;

		[Restorable]
		[SerializeField]
		bool m_stunnable;

		/// <summary>
		/// StunAmount strictly above this disables interruptable trees; a value equal to it counts
		/// as recovered.
		/// </summary>
		[Restorable]
		[SerializeField]
		float m_stunThreshold;

		//----------------------------------------------------------------------

		[Restorable]
		float mStunAmount;

		/// <summary>
		/// Cleared by Process on the first enabled interruptable tree, so one stagger restarts only
		/// that tree.
		/// </summary>
		[Restorable]
		bool mStaggered;

		//----------------------------------------------------------------------

		[Restorable]
		[SerializeField]
		bool m_toggle;

		[SerializeField]
		string m_toggleDescription;

		[Restorable]
		[SerializeField]
		bool m_toggle2;

		[SerializeField]
		string m_toggle2Description;

		[Restorable]
		[SerializeField]
		bool m_toggle3;

		[SerializeField]
		string m_toggle3Description;

		//----------------------------------------------------------------------

		[Restorable]
		[SerializeField]
		BehaviorContainer m_externalBehaviors;

		//----------------------------------------------------------------------

		List<ExtendedBehaviorTree> mBehaviorTrees = new List<ExtendedBehaviorTree>();

		/// <summary>
		/// Grows on every Process call even while IsEnabled is false, so the delay counts from the
		/// first Process.
		/// </summary>
		[Restorable]
		float mTimer;

		//----------------------------------------------------------------------

		[BehaviorProperty]
		public bool IsEnabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		[BehaviorProperty]
		public float StartDelay
		{
			get { return m_startDelay; }
			set { m_startDelay = value; }
		}

		[BehaviorProperty]
		public bool Toggle
		{
			get { return m_toggle; }
			set
			{
				if (m_toggle != value)
				{
					m_toggle = value;

					Entity.FireEvent(new EntityEvent.Toggle(transform.position, Entity, m_toggle));
				}
			}
		}

		[BehaviorProperty]
		public bool Toggle2
		{
			get { return m_toggle2; }
			set
			{
				if (m_toggle2 != value)
				{
					m_toggle2 = value;
					
					Entity.FireEvent(new EntityEvent.Toggle2(transform.position, Entity, m_toggle2));
				}
			}
		}

		[BehaviorProperty]
		public bool Toggle3
		{
			get { return m_toggle3; }
			set
			{
				if (m_toggle3 != value)
				{
					m_toggle3 = value;

					Entity.FireEvent(new EntityEvent.Toggle3(transform.position, Entity, m_toggle3));
				}
			}
		}

		//----------------------------------------------------------------------

		public List<ExtendedExternalBehaviorTree> Behaviors { get { return m_behaviors; } }
		public List<ExtendedBehaviorTree> LocalBehaviors { get { return m_localBehaviors; } }

		public BehaviorContainer ExternalBehaviors
		{
			get { return m_externalBehaviors; }
			set
			{
				m_externalBehaviors = value;

				// Starts the new container's auto-start trees at once, alongside trees already
				// running.
				AddExternalBehaviors(m_externalBehaviors);
			}
		}

		[ModifiableValue]
		[BehaviorProperty]
		public float StunAmount { get { return Entity.GetModifiedValue(typeof(BehaviorExt), "StunAmount", mStunAmount); } }

		[BehaviorProperty]
		public bool Staggered
		{
			get { return mStaggered; }
			set { mStaggered = value; }
		}

		public List<ExtendedBehaviorTree> BehaviorTrees { get { return mBehaviorTrees; } }

		//----------------------------------------------------------------------

		public override void Initialize()
		{
			if (m_externalBehaviors != null)
			{
				// Container assets are appended so StartBehavior can later find them by name.
				foreach (var behavior in m_externalBehaviors.Behaviors)
				{
					m_behaviors.Add(behavior);
				}
			}

			foreach (var behavior in m_behaviors)
			{
				if (behavior.AutoStart)
				{
					// Assets without AutoStart get no component yet; StartBehavior creates them on
					// demand.
					CreateLocalBehavior(behavior);
				}
			}

			foreach (var behavior in m_localBehaviors)
			{
				InitializeLocalBehavior(behavior);
			}
		}

		public override void Setup()
		{
			foreach (var behavior in mBehaviorTrees)
			{
				behavior.Setup(Entity);
				// Enabled explicitly because CreateLocalBehavior and InitializeLocalBehavior leave
				// StartWhenEnabled false; it is copied from RestartWhenComplete only after this
				// first start.
				behavior.EnableBehavior();

				if (behavior.PreProcess)
				{
					BehaviorManager.instance.Tick(behavior);
				}

				behavior.StartWhenEnabled = behavior.RestartWhenComplete;
			}
		}

		public override void Process()
		{
			mTimer += Time.deltaTime;

			// A zero timeScale halts all ticking, stagger and stun handling.
			if (Time.timeScale > 0.0f && mTimer >= m_startDelay && IsEnabled)
			{
				bool anyStunned = false;

				foreach (var bt in mBehaviorTrees)
				{
					if (bt.Interruptable)
					{
						bool wasEnabled = BehaviorManager.instance.IsBehaviorEnabled(bt);
						
						if (Staggered && m_staggerable && wasEnabled)
						{
							// Behavior staggered, restart immediately
							Staggered = false;
							// Restarted, not just re-ticked; ResetValuesOnRestart is false, so
							// tree variables survive.
							BehaviorManager.instance.RestartBehavior(bt);
							Entity.SetAnimationTrigger("staggered");
					}
						else if ((m_stunnable && StunAmount > m_stunThreshold) && wasEnabled)
						{
							BehaviorManager.instance.DisableBehavior(bt);
							Entity.SetAnimationState("stunned", true);
							anyStunned = true;
						}
						else if (m_stunnable && StunAmount <= m_stunThreshold && !wasEnabled)
						{
							BehaviorManager.instance.RestartBehavior(bt);
							BehaviorManager.instance.EnableBehavior(bt);
							Entity.SetAnimationState("stunned", false);
						}
					}
				}

				if (anyStunned)
				{
					Entity.FireEvent(new EntityEvent.Stunned(transform.position));
				}

				// Copy to a separate list just in case a behavior activates another behavior while we're ticking (which adds new entries to mBehaviorTrees which would crash in foreach loop)
				mUpdateList.AddRange(mBehaviorTrees);
				foreach (var bt in mUpdateList)
				{
					BehaviorManager.instance.Tick(bt);
				}
				mUpdateList.Clear();
			}
		}

		/// <summary>
		/// Reused across frames; each is cleared after use, so no tree is ticked twice.
		/// </summary>
		List<ExtendedBehaviorTree> mUpdateList = new List<ExtendedBehaviorTree>(10);
		List<ExtendedBehaviorTree> mShutdownList = new List<ExtendedBehaviorTree>(10);
		public override void Shutdown()
		{
			// Copy to a separate list just in case a behavior activates another behavior while we're ticking (which adds new entries to mBehaviorTrees which would crash in foreach loop)
			mShutdownList.AddRange(mBehaviorTrees);

			foreach (var bt in mShutdownList)
			{
				if (IsEnabled)
				{
					BehaviorManager.instance.Tick(bt);
				}

				// Cleared for every tree so none starts by itself after shutdown; ticking happens
				// only while IsEnabled.
				bt.StartWhenEnabled = false;
			}

			mShutdownList.Clear();
		}

		//----------------------------------------------------------------------

		public void StartBehavior(string name)
		{
			// Looks for an existing tree first, so a repeated call re-enables that tree instead of
			// adding another component.
			var behaviorTree = mBehaviorTrees.Find(element => element.BehaviorName == name);
			if (behaviorTree == null)
			{
				var externalBehaviorTree = m_behaviors.Find(element => element.BehaviorSource.behaviorName == name);
				if (externalBehaviorTree == null)
				{
					Debug.Log(string.Format("Couldn't start BehaviorTree {0}, no Behavior by that name!", name));
					return;
				}

				behaviorTree = CreateLocalBehavior(externalBehaviorTree);
				// Setup runs here because the extension's own Setup pass has already happened for
				// trees made now.
				behaviorTree.Setup(Entity);
			}

			// If already in BehaviorTree list it might be deactivated and we need to start it again
			behaviorTree.EnableBehavior();
		}

		public void AddExternalBehaviors(BehaviorContainer container)
		{
			foreach (var behavior in container.Behaviors)
			{
				if (behavior.AutoStart)
				{
					var behaviorTree = CreateLocalBehavior(behavior);
					behaviorTree.Setup(Entity);
					behaviorTree.EnableBehavior();
					behaviorTree.StartWhenEnabled = behaviorTree.RestartWhenComplete;
				}
			}
		}

		//----------------------------------------------------------------------

		ExtendedBehaviorTree CreateLocalBehavior(ExtendedExternalBehaviorTree behavior)
		{
			// Each call adds a new component, so the same asset passed twice yields two trees.
			var behaviorTree = gameObject.AddComponent<ExtendedBehaviorTree>();
			behaviorTree.BehaviorName = behavior.BehaviorSource.behaviorName;
			behaviorTree.StartWhenEnabled = false;
			behaviorTree.PauseWhenDisabled = behavior.PauseWhenDisabled;
			behaviorTree.ResetValuesOnRestart = false;
			behaviorTree.PreProcess = behavior.PreProcess;
			behaviorTree.RestartWhenComplete = behavior.RestartWhenComplete;
			behaviorTree.Interruptable = behavior.Interruptable;
			behaviorTree.ExternalBehavior = behavior;
			behaviorTree.Initialize();
			mBehaviorTrees.Add(behaviorTree);

			return behaviorTree;
		}

		void InitializeLocalBehavior(ExtendedBehaviorTree behaviorTree)
		{
			behaviorTree.StartWhenEnabled = false;
			behaviorTree.PauseWhenDisabled = false;
			behaviorTree.ResetValuesOnRestart = false;
			behaviorTree.Initialize();
			mBehaviorTrees.Add(behaviorTree);
		}
	}
}
