/*
 * Creates a Decorator from a prefab for the Entity in Setup and removes the Entity's decorators on
 * Destroy or when Visible is set false.
 */
using UnityEngine;

namespace Landetor
{

	public class DecoratorExt: Extension
	{
		[RestorableAttribute]
		[UnityEngine.SerializeField]
		private Decorator m_decoratorPrefab;

		[BehaviorProperty]
		public bool Visible
		{
			get { return mDecorator != null; }
			// Setting true has no effect; only Setup creates a decorator.
			set 
			{
				if ( !value && mDecorator != null )
				{
					Game.Instance.DecoratorManager.DestroyDecorators( Entity );
					mDecorator = null;
				}
			}
		}

		public override void Setup()
		{
			if ( m_decoratorPrefab != null && mDecorator == null )
			{
				mDecorator = Game.Instance.DecoratorManager.CreateDecorator( Entity, m_decoratorPrefab );
			}
		}

		public override void Destroy()
		{
			Game.Instance.DecoratorManager.DestroyDecorators( Entity );
			mDecorator = null;
		}

		private Decorator mDecorator;
	}
}
