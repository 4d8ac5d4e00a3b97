/*
 * Pushes a four-component HSV adjustment vector into the _HSVAAdjust shader property of this
 * object's SpriteRenderer and/or UI Image material. It does this every frame and whenever the hsv
 * property is set. Awake caches both components. In play mode it first clones the Image's
 * material, so the adjustment reaches only this object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Landetor
{
    public class HSVRandomizer : MonoBehaviour
    {
        [SerializeField] private Vector4 m_hsv;

        private SpriteRenderer mSpriteRenderer;
        private Image mImage;

        public Vector4 hsv
        {
            get { return m_hsv; } 
            // Calling Update directly applies the new value at once instead of on the next frame.
            set { m_hsv = value; Update(); }
        }

		// Use this for initialization
		void Awake ()
		{
            mSpriteRenderer = GetComponent<SpriteRenderer>();
            mImage = GetComponent<Image>();
            if(Application.isPlaying && mImage != null)
            {
                mImage.material = Material.Instantiate(mImage.material);
            }
		}
		
		// Update is called once per frame
		void Update ()
		{
		    if(mSpriteRenderer != null)
            {
                // In Unity, SpriteRenderer.material returns a per-renderer material instance, so
                // this affects only this sprite.
                mSpriteRenderer.material.SetVector("_HSVAAdjust", m_hsv);
            }
            if(mImage != null)
            {
                mImage.material.SetVector("_HSVAAdjust", m_hsv);
            }
		}
    }
}
