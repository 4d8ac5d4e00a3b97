// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable on MonoBehaviours).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
				if (this is MonoBehaviour behaviour)
					Engine.OnEnabledChanged(behaviour);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return mEnabled && !mDestroyed && mGameObject != null && mGameObject.mScene != null && mGameObject.activeInHierarchy; }
		}
	}
}
