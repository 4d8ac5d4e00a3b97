/*
 * A map entry in a warp list. Initialize stores the map data, grays the entry out when the map is
 * undiscovered, and fades it in over a quarter second. Shutdown fades it out, and Update reapplies
 * the map icon at native size every frame.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class WarpListItem : MonoBehaviour
    {
        [SerializeField]
        private Image m_icon = null;
        [SerializeField]
        private CanvasGroup m_canvasGroup = null;
        [SerializeField]
        private GrayscaleHelper m_grayscaleHelper = null;
        
        public UpgradeData MapData { get; private set; }
        
        public void Initialize(int playerID, UpgradeData mapData)
        {
            MapData = mapData;
            // Grayscale is 1 for undiscovered maps and 0 for discovered ones.
            m_grayscaleHelper.grayscale = mapData.IsDiscovered ? 0 : 1;

            // Alpha is zeroed after the tween is created, so the fade still starts from 0.
            m_canvasGroup.DOFade(1f, 0.25f);
            m_canvasGroup.alpha = 0f;
        }

        public void Shutdown()
        {
            m_canvasGroup.DOFade(0f, 0.25f);
        }

        private void Update()
        {
            m_icon.sprite = MapData.Icon;
            m_icon.SetNativeSize();
        }
    }
}
