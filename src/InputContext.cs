/*
 * Base class for the per-player input handlers that InputSystem keeps in a stack, where only the
 * top context is ticked. Every hook is a no-op by default. By default a context is also not modal,
 * and it keeps ticking even while the player's input is disabled.
 */
using UnityEngine;

namespace Landetor
{
    public abstract class InputContext : MonoBehaviour
    {
        public bool Active { get; protected set; } = true;

        public virtual bool CanBeDisabled
        {
            get
            {
                return false;
            }
        }

        public virtual bool Modal
        {
            get
            {
                return false;
            }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Update()
        {
        }

        public virtual void Tick(SimulationPlayer player)
        {
        }

        public virtual void Activate(SimulationPlayer player)
        {
        }

        public virtual void Deactivate(SimulationPlayer player)
        {
        }

        public virtual void Shutdown(SimulationPlayer player)
        {
        }

        protected T GetExt<T>(Entity entity) where T : Extension
        {
            return entity.GetExtension<T>();
        }
    }
}
