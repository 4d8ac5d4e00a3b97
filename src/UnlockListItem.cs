/*
 * An icon entry for an unlockable item. Initialize stores the item and the player, shows the entry
 * with a quarter-second fade-in, and grays it out when that player's avatar cannot afford the
 * unlock cost. Update reapplies the icon sprite and its native size every frame. Shutdown only
 * fades the entry out and does not deactivate it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class UnlockListItem : MonoBehaviour
    {
        [SerializeField]
        private Image m_icon = null;
        [SerializeField]
        private CanvasGroup m_canvasGroup = null;
        [SerializeField]
        private GrayscaleHelper m_grayscaleHelper = null;
        
        private ItemData mUnlockable = null;
        private int mPlayerID = -1;

        public ItemData Unlockable { get { return mUnlockable; } }
        
        public void Initialize(ItemData unlockable, int playerID)
        {
            mUnlockable = unlockable;
            mPlayerID = playerID;

            gameObject.SetActive(true);

            // The tween is created first and alpha is zeroed right after. The fade still runs from
            // 0 to 1 because DOTween reads the start value when the tween first updates.
            m_canvasGroup.DOFade(1f, 0.25f);
            m_canvasGroup.alpha = 0f;

            SimulationPlayer player = Game.Instance.Simulation.GetPlayerByID(mPlayerID);
            if (player != null)
            {
                // Grayscale is 1 when the cost can't be afforded and 0 otherwise; if no player has
                // this ID, the previous grayscale stays.
                m_grayscaleHelper.grayscale = CostExt.CanAfford(player.Avatar, unlockable.GetCosts(CostExt.CostType.Unlock), 1f, ResourceManager.kEmpty) ? 0 : 1;
            }
        }

        public void Shutdown()
        {
            m_canvasGroup.DOFade(0f, 0.25f);
        }
        
        private void Update()
        {
            m_icon.sprite = mUnlockable.Icon;
            m_icon.SetNativeSize();
        }
    }
}
