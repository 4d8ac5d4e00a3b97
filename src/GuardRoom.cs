/*
 * On each activation shows one of two entities, m_down or m_cover, enabling its collider and
 * visual while disabling the other's, based on two upgrade values.
 */
namespace Landetor
{
    using UnityEngine;

    public class GuardRoom : Room
    {
        [Upgrade]
        [SerializeField]
        private string m_upgrade;
        [Upgrade]
        [SerializeField]
        private string m_upgradeSecondary;
        [SerializeField]
        private Entity m_down;
        [SerializeField]
        private Entity m_cover;

        public override void Activate(Direction direction)
        {
            base.Activate(direction);
            ColliderExt downCollider = m_down.GetExtension<ColliderExt>();
            VisualExt downVisual = m_down.GetExtension<VisualExt>();
            ColliderExt coverCollider = m_cover.GetExtension<ColliderExt>();
            VisualExt coverVisual = m_cover.GetExtension<VisualExt>();
            // m_down shows only when the first upgrade is above zero and the second is still zero;
            // for example values 1 and 0 show m_down, while 1 and 1 or 0 and 0 show m_cover.
            if (GameData.Instance.GetUpgradeValue(m_upgrade) > 0 &&
                GameData.Instance.GetUpgradeValue(m_upgradeSecondary) == 0)
            {
                downCollider.IsEnabled = true;
                downVisual.Hidden = false;
                coverCollider.IsEnabled = false;
                coverVisual.Hidden = true;
            }
            else
            {
                downCollider.IsEnabled = false;
                downVisual.Hidden = true;
                coverCollider.IsEnabled = true;
                coverVisual.Hidden = false;
            }
        }
    }
}
