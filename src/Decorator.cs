using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// A display attached to an entity (mana, stamina and ability bars, the potion icon), made and
	/// removed only through DecoratorManager. It stays at the entity's position plus m_offset.
	/// </summary>
	public class Decorator : MonoBehaviour
	{
		[SerializeField]
		private Vector3 m_offset = Vector3.zero;

		protected Entity mEntity;

		internal Entity Target { get { return mEntity; } }

		public virtual void Initialize(Entity entity)
		{
			mEntity = entity;
			Follow();
		}

		protected virtual void Update()
		{
			Follow();
		}

		/// <summary>
		/// On a UI layer the point is dropped onto the layer's plane, as popups are.
		/// </summary>
		private void Follow()
		{
			if (mEntity == null)
			{
				return;
			}

			transform.position = mEntity.transform.position + m_offset;
			if (transform.parent is RectTransform)
			{
				Vector3 local = transform.localPosition;
				local.z = 0f;
				transform.localPosition = local;
			}
		}
	}
}
