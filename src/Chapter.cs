/*
 * Base for pages that are shown and hidden through a required CanvasGroup. Active switches
 * visibility, interactability and raycast blocking together. On activation it hands UI selection
 * to the stored focus object, then calls the OnActivate hook that subclasses may override.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Landetor
{
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class Chapter : MonoBehaviour
    {
        public GameObject Focus
        {
            get
            {
                return m_focus;
            }
        }

        private CanvasGroup CanvasGroup
        {
            get
            {
                return mCanvasGroup ?? (mCanvasGroup = GetComponent<CanvasGroup>());
            }
        }

        public bool Active
        {
            get
            {
                // Counts as active only when alpha is exactly 1, the only visible value the setter
                // ever writes.
                return CanvasGroup.alpha == 1f;
            }

            set
            {
                CanvasGroup.alpha = (value) ? 1f : 0f;
                CanvasGroup.interactable = value;
                CanvasGroup.blocksRaycasts = value;

                if(value)
                {
                    // Selection happens before OnActivate, so an override can still change it.
                    // Deactivating neither clears the selection nor calls any hook.
                    EventSystem.current.SetSelectedGameObject(m_focus);

                    OnActivate();
                }
            }
        }

        public virtual void Initialize(Entity avatar)
        {
        }

        protected virtual void OnActivate()
        {
        }

        [SerializeField]
        protected GameObject m_focus;

        private CanvasGroup mCanvasGroup;
    }
}
