/*
 * Drives a companion entity that trails its owner or a chosen target, levels up from an XP
 * resource in its own inventory, and copies some of its owner's animation triggers and visual
 * flags. Initialize caches sibling extensions and listens for resource gains. Setup and Shutdown
 * add and remove the owner's animation-trigger listener as a pair. Process moves the pet by mode
 * each frame, and PostProcess then copies the owner's visual flags onto it.
 */
namespace Landetor
{
	using UnityEngine;

	public class PetExt : Extension
	{
		public enum ModeType
		{
			None,
			Follow,
			AutoTarget,
			Stick
		}

		[SerializeField]
		private bool m_autoAdjustVisualLayer = true;

		[Restorable]
		private ModeType mMode = ModeType.Follow;

		[Restorable]
		private Entity mTarget = null;

		[Restorable]
		[SerializeField]
		private int m_currentLevel = 1;

		private VisualExt mVisualExt = null;
		private FacingExt mFacingExt = null;
		private MoverExt mMoverExt = null;

		[BehaviorProperty]
		public ModeType Mode
		{
			get { return mMode; }
			set { mMode = value; }
		}

		[BehaviorProperty]
		public Entity Target
		{
			get { return mTarget; }
			set { mTarget = value; }
		}

		[BehaviorProperty]
		public int CurrentLevel
		{
			get { return m_currentLevel; }
		}

		[BehaviorProperty]
		public bool IsMaxLevel
		{
			get {
				FamiliarData data = Entity.Data as FamiliarData;
				// Levels holds one threshold per level, so the level is at its cap once it equals
				// the threshold count.
				return m_currentLevel == data.Levels.Count;
			}
		}

		[BehaviorProperty]
		public float XPRatio
		{
			get
			{
				if (!IsMaxLevel)
				{
					InventoryExt inventoryExt = Entity.GetExtension<InventoryExt>();
					if (inventoryExt != null)
					{
						int value = inventoryExt.GetResource(GameData.Instance.XPResource);
						FamiliarData data = Entity.Data as FamiliarData;
						if (data != null)
						{
							// The loop finds the thresholds on either side of the current XP. With
							// thresholds {0, 100, 250} and 150 XP, prev ends at 100 and next at
							// 250, giving (150 - 100) / 150 = 0.33.
							int next = 1;
							int prev = 0;
							foreach (int level in data.Levels)
							{
								next = level;
								if (value < level)
								{
									break;
								}
								prev = level;
							}
							return (float)(value - prev) / (float)(next - prev);
						}
					}
				}
				// Max level, or a missing inventory or familiar data, reads as a full bar.
				return 1.0f;
			}
		}

		public override void Initialize()
		{
			mVisualExt = Entity.GetExtension<VisualExt>();
			mFacingExt = Entity.GetExtension<FacingExt>();
			mMoverExt = Entity.GetExtension<MoverExt>();

			Entity.RegisterEvent(EntityEvent.EventType.GainsResource, OnGainsResource);
		}

		public override void Setup()
		{
			Owner.RegisterEvent(EntityEvent.EventType.AnimationTriggerChange, OnAnimationTriggerChange);
		}

		public override void Shutdown()
		{
			Owner.UnregisterEvent(EntityEvent.EventType.AnimationTriggerChange, OnAnimationTriggerChange);
		}

		private void OnGainsResource(Entity target, EntityEvent entityEvent)
		{
			EntityEvent.GainsResource gainsResource = entityEvent as EntityEvent.GainsResource;
			if (gainsResource.ResourceData == GameData.Instance.XPResource)
			{
				int oldLevel = m_currentLevel;
				CalculateLevel();
				if (oldLevel != m_currentLevel)
				{
					Entity.FireEvent(new EntityEvent.LevelUp(Entity.Position, Entity, m_currentLevel));
				}
			}
		}

		public void CalculateLevel()
		{
			InventoryExt inventoryExt = Entity.GetExtension<InventoryExt>();
			if (inventoryExt != null)
			{
				FamiliarData data = Entity.Data as FamiliarData;
				if (data != null)
				{
					int xpValue = inventoryExt.GetResource(GameData.Instance.XPResource);
					// The loop starts at the current level, so Levels[i] is the threshold into
					// level i + 1. With thresholds {0, 100, 250}, level 1 and 260 XP, it passes
					// 100 and 250 and ends at level 3, the cap.
					for (int i = m_currentLevel; i < data.Levels.Count; i++)
					{
						if (xpValue >= data.Levels[i])
						{
							m_currentLevel++;
						}
					}
				}
			}
		}

		private void OnAnimationTriggerChange(Entity target, EntityEvent entityEvent)
		{
			// Only the owner's fall, spawn and rise triggers are mirrored, and only during play.
			if (Game.Instance.State == Game.GameState.Playing)
			{
				var eventData = (EntityEvent.AnimationTriggerChange)entityEvent;
				if (eventData.Name == "fall" || eventData.Name == "spawn" || eventData.Name == "rise")
				{
					Entity.SetAnimationTrigger(eventData.Name);
				}
			}
		}

		public override void Process()
		{
			// Follow and Stick drop any target, AutoTarget falls back to the owner when it has
			// none, and None issues no movement.
			if (mMode == ModeType.Follow)
			{
				mTarget = null;
				AutoTarget(Owner);
			}
			else if (mMode == ModeType.Stick)
			{
				mTarget = null;
				this.transform.position = Owner.transform.position;
			}
			else if (mMode == ModeType.AutoTarget)
			{
				if (mTarget != null)
				{
					AutoTarget(mTarget);
				}
				else
				{
					AutoTarget(Owner);
				}
			}

			if (m_autoAdjustVisualLayer)
			{
				// A pet with no mode, or one chasing an actual target, draws on the effects layer;
				// all others draw on the regular dynamic layer.
				if (mMode == ModeType.None ||
					(mMode == ModeType.AutoTarget && mTarget != null))
				{
					mVisualExt.SortingLayer = VisualExt.SortingLayerType.DynamicFX;
				}
				else
				{
					mVisualExt.SortingLayer = VisualExt.SortingLayerType.Dynamic;
				}
			}
		}

		public override void PostProcess()
		{
			VisualExt hostVisual = Entity.GetExtension<VisualExt>();
			VisualExt ownerVisual = Owner.GetExtension<VisualExt>();
			if (hostVisual != null &&
				ownerVisual != null)
			{
				hostVisual.Topmost = ownerVisual.Topmost;
				hostVisual.IgnoreGrayscale = ownerVisual.IgnoreGrayscale;
			}
		}

		private void AutoTarget(Entity target)
		{
			if (mFacingExt != null)
			{
				mFacingExt.LookAt(target.Position);
			}
			// The goal is one unit behind and one unit above the target, along the target's own
			// axes. Speed scales with distance: 1 unit away gives 5, and anything from 2 units on
			// hits the cap of 10.
			mMoverExt.MoveTarget = target.Position - target.transform.forward + target.transform.up;
			mMoverExt.SetMaximumSpeed(Mathf.Min(Vector3.Distance(transform.position, mMoverExt.MoveTarget.Value) * 5f, 10f));
		}
	}
}
