using System;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// Each Extension lives beside an Entity component on the same GameObject, which Entity and the
	/// other properties depend on.
	/// </summary>
	[RequireComponent( typeof( Entity ) )]
	public abstract class Extension : MonoBehaviour
	{
		public static Type kType = typeof( Extension );

		private string mTypeName;
		private Entity mEntity;

		#region Properties

		/// <summary>
		/// The Extension type 'name'.
		/// </summary>
		public string TypeName
		{
			// Cached on first use. GetType gives the runtime subclass, so each extension reports
			// its own full type name.
			get { return mTypeName ?? ( mTypeName = GetType().ToString() ); }
		}

		/// <summary>
		/// This Extensions parent Entity
		/// </summary>
		public Entity Entity
		{
			// The lookup is cached. If no Entity is found it stays null and is looked up again on
			// the next access.
			get { return mEntity ?? ( mEntity = GetComponent<Entity>() ); }
		}

		/// <summary>
		/// The Owner of this Extensions parent Entity (if any)
		/// </summary>
		public Entity Owner
		{
			get { return Entity.Owner; }
		}

		/// <summary>
		/// Returns the top most Entity in the owner heirarchy
		/// </summary>
		public Entity Root
		{
			get { return Entity.Root; }
		}

		/// <summary>
		/// The global Transform for this Extension
		/// </summary>
		public Transform Parent
		{
			get { return transform.parent; }
		}

		#endregion
		#region Methods

		/// <summary>
		/// An opportunity to set things up before the first tick of those things. With a few exceptions, Metas are
		/// executed in the main loop. This hooks runs after the metas are set up and serialized so you may want to do
		/// something here instead of in Setup, for just that reason.
		/// </summary>
		public virtual void Initialize() { }

		public virtual void Process() { }

		/// <summary>
		/// an opportunity to modify the state of the simulation after all the metas have executed. This is most useful for
		/// modifying the visuals, usually based on some state that was determined during the call to Process.
		/// </summary>
		public virtual void PostProcess() { }

		/// <summary>
		/// Put logic in here you wish to run at a fixed rate.
		/// </summary>
		public virtual void FixedProcess() { }

		/// <summary>
		/// Does nothing by default; subclasses override it.
		/// </summary>
		public virtual void Shutdown() { }

		/// <summary>
		/// Called before Destroy
		/// </summary>
		public virtual void Destroy() { }

		/// <summary>
		/// Called prior to Setup.
		/// </summary>
		public virtual void PreSetup() { }

		/// <summary>
		/// Called after instantiation from a saved state. This is the job of the Entity creation code to hook this up.
		/// </summary>
		public virtual void Setup() { }

		/// <summary>
		/// Called when the parent Entity is enabled.
		/// </summary>
		public virtual void Enable() { }

		/// <summary>
		/// Called when the parent Entity is disabled.
		/// </summary>
		public virtual void Disable() { }

		/// <summary>
		/// Make a shallow copy of this Extension. 
		/// </summary>
		/// <returns>A shallow copy of this Extension.</returns>
		public object Clone()
		{
			// The copy is shallow, so fields holding references, such as the cached Entity, point
			// at the same objects as the original.
			return MemberwiseClone();
		}

		/// <summary>
		/// GetComponent that gives a true null when the component is missing, so ?. on the result
		/// is safe.
		/// </summary>
		protected T GetComponentSafe<T>() where T : Component
		{
			T component = GetComponent<T>();
			return component != null ? component : null;
		}

		#endregion
	}
}
