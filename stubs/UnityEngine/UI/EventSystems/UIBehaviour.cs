// Stand-in for UnityEngine.EventSystems' UIBehaviour: the base of UI components, with the engine messages as protected virtuals.
namespace UnityEngine.EventSystems
{
	/// <summary>
	/// The engine finds these messages by name on the component, so an override in a subclass is
	/// what runs; subclasses call the base to keep the UI bookkeeping.
	/// </summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		protected virtual void OnBeforeTransformParentChanged() { }
		protected virtual void OnTransformParentChanged() { }
		protected virtual void OnDidApplyAnimationProperties() { }
		protected virtual void OnCanvasGroupChanged() { }
		protected virtual void OnCanvasHierarchyChanged() { }

		/// <summary>True while the component is enabled on an active GameObject.</summary>
		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		/// <summary>True once the component has been destroyed (the engine's fake null).</summary>
		public bool IsDestroyed()
		{
			return this == null;
		}
	}
}
