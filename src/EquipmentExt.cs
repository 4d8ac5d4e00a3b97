/*
 * Makes an item Entity follow its Owner. Each tick it copies the owner's animation speed, and in
 * PostProcess the owner's visual flags and sorting order. Equip copies the owner's current
 * animator parameters and subscribes to the owner's animation events, so later changes are
 * mirrored. Unequip removes those handlers, marks the item dead, may spawn a dropped item from its
 * ItemData, and destroys this Entity. Use and Stop forward ability calls to a CasterExt on the
 * item, when there is one.
 */
using UnityEngine;

namespace Landetor
{
	public class EquipmentExt : Extension
	{
		#region Fields
		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private bool m_autoDrop = true;
	
		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private bool m_showInUI;

		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private string m_userDataFormat;

		#endregion

		#region Properties

		[BehaviorProperty]
		public bool AutoDrop
		{
			get { return m_autoDrop; }
			set { m_autoDrop = value; }
		}

		public bool ShowInUI
		{
			get { return m_showInUI; }
		}

		public string UserDataFormat
		{
			get { return m_userDataFormat; }
		}

		[BehaviorProperty]
		public bool IsPotion
		{
			// False when the Entity's data is not an ItemData; otherwise tests the Potion bit of
			// its Hint flags.
			get { return Entity.Data is ItemData ? (((ItemData)Entity.Data).Hint & ItemData.ItemHint.Potion) != 0 : false; }
		}

		#endregion

		public override void Initialize()
		{
			transform.localRotation = Quaternion.identity;
		}

		public override void Process()
		{
			Entity.AnimationSpeed = Owner.AnimationSpeed;
		}

		public override void PostProcess()
		{
			VisualExt visual = Entity.GetExtension<VisualExt>();
			VisualExt ownerVisual = Owner.GetExtension<VisualExt>();
			if( visual != null && ownerVisual != null )
			{
				visual.Floating = ownerVisual.Floating;
				visual.Hidden = ownerVisual.Hidden;
				visual.Visual.sortingOrder = ownerVisual.Visual.sortingOrder;
				visual.Topmost = ownerVisual.Topmost;
				visual.IgnoreGrayscale = ownerVisual.IgnoreGrayscale;
			}
		}

		public override void Enable()
		{
			Entity.FireEvent( new EntityEvent.Equipped( transform.position, Owner ) );
		}

		public override void Disable()
		{
			Entity.FireEvent( new EntityEvent.Unequipped( transform.position, Owner ) );
		}

		#region AI

        /// <summary>
        /// Targets TargetData.kEmptyTarget; like the other Use and Stop, it does nothing when the
        /// item has no CasterExt.
        /// </summary>
        public virtual void Use( string slot, ActivationStage activationStage )
        {
			CasterExt caster = Entity.GetExtension<CasterExt>();
            if( caster != null )
            {
				caster.UseAbility( slot, activationStage, TargetData.kEmptyTarget );
            }
       }

		public virtual void Use( string slot, ActivationStage activationStage, TargetData targetData )
        {
			CasterExt caster = Entity.GetExtension<CasterExt>();
            if( caster != null )
            {
				caster.UseAbility( slot, activationStage, targetData );
            }
        }

		public virtual void Stop( string slot )
		{
			CasterExt caster = Entity.GetExtension<CasterExt>();
            if( caster != null )
            {
				caster.StopAbility( slot );
            }
		}

		#endregion

		#region Equip / Unequip

		public void Equip(Entity equipper, string slot)
		{
			SyncAnimationState();
			// For an owner whose age is above zero, the item's animator is advanced after the sync
			// by 49/60 of a second (about 0.817 s) in one step, instead of starting from time
			// zero.
			if ( Owner.Age > 0.0f )
			{
				Entity.Animator.Update(1.0f/60.0f*49.0f);
			}

			// Unequip removes exactly these four handlers and the rebind handler, so each Equip
			// should be matched by one Unequip.
			Owner.RegisterEvent( EntityEvent.EventType.AnimationValueChange, OnAnimationValueChange );
			Owner.RegisterEvent( EntityEvent.EventType.AnimationStateChange, OnAnimationStateChange );
			Owner.RegisterEvent( EntityEvent.EventType.AnimationTriggerChange, OnAnimationTriggerChange );
			Owner.RegisterEvent( EntityEvent.EventType.AnimationUpdate, OnAnimationUpdate );

			// A rebind event on the item repeats the full parameter copy from the owner.
			Entity.RegisterEvent( EntityEvent.EventType.AnimationRebind, OnAnimationRebind );
			Entity.FireEvent( new EntityEvent.Equipped( transform.position, equipper ) );
		}

		public void Unequip(Entity unequipper, out Entity dropped)
		{
			Owner.UnregisterEvent( EntityEvent.EventType.AnimationValueChange, OnAnimationValueChange );
			Owner.UnregisterEvent( EntityEvent.EventType.AnimationStateChange, OnAnimationStateChange );
			Owner.UnregisterEvent( EntityEvent.EventType.AnimationTriggerChange, OnAnimationTriggerChange );
			Owner.UnregisterEvent( EntityEvent.EventType.AnimationUpdate, OnAnimationUpdate );

			Entity.UnregisterEvent( EntityEvent.EventType.AnimationRebind, OnAnimationRebind );
			Entity.FireEvent( new EntityEvent.Unequipped( transform.position, unequipper ) );

			// The item is marked not alive before any drop is spawned and before it is destroyed.
			Entity.Alive = false;

			if ( m_autoDrop )
			{
				// The drop is spawned from the item's template while an ItemDataScope over this
				// ItemData is open; with AutoDrop off, dropped is null and nothing spawns.
				var itemTemplate = GameData.Instance.GetItemTemplate( Entity.Data as ItemData );
				using (var scope = new ItemExt.ItemDataScope(Entity.Data as ItemData, null))
				{
					dropped = Game.Instance.Simulation.SpawnEntity( itemTemplate, Entity.Position, Quaternion.identity );
				}
			}
			else
			{
				dropped = null;
			}

			Game.Instance.Simulation.DestroyEntity( Entity );
		}
		#endregion

		/// <summary>
		/// Copies only float and bool parameters; triggers and ints are left alone.
		/// </summary>
		void SyncAnimationState()
		{
			foreach( var param in Owner.Animator.parameters )
			{
				if( param.type == AnimatorControllerParameterType.Float )
				{
					Entity.SetAnimationValue( param.name, Owner.Animator.GetFloat( param.name ) );
				}
				if( param.type == AnimatorControllerParameterType.Bool )
				{
					Entity.SetAnimationState( param.name, Owner.Animator.GetBool( param.name ) );
				}
			}
		}

		/// <summary>
		/// Each cast relies on the handler being registered only for its matching event type in
		/// Equip.
		/// </summary>
		void OnAnimationValueChange( Entity target, EntityEvent entityEvent )
		{
			var evt = (EntityEvent.AnimationValueChange)entityEvent;
			Entity.SetAnimationValue( evt.Name, evt.Value );
		}

		void OnAnimationStateChange( Entity target, EntityEvent entityEvent )
		{
			var evt = (EntityEvent.AnimationStateChange)entityEvent;
			Entity.SetAnimationState( evt.Name, evt.Value );
		}

		void OnAnimationTriggerChange( Entity target, EntityEvent entityEvent )
		{
			var evt = (EntityEvent.AnimationTriggerChange)entityEvent;
			Entity.SetAnimationTrigger( evt.Name );
		}

		/// <summary>
		/// Steps the item's animator each time the owner's animation update event fires.
		/// </summary>
		void OnAnimationUpdate( Entity target, EntityEvent entityEvent )
		{
			Entity.UpdateAnimator();
		}

		void OnAnimationRebind( Entity target, EntityEvent entityEvent )
		{
			SyncAnimationState();
		}

	}
}
