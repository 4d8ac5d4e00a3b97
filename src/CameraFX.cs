/*
 * Runs screen transitions. Dissolve captures the finished frame into a texture, picks a random
 * dissolve mask and fires an Animator trigger; OnPostRender then blits that capture through a
 * private copy of the dissolve material every frame until ClearFX destroys it. Pixelate fires a
 * trigger, and OnPostRender copies m_pixelateValue into the CC_Pixelate scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Landetor
{
    public class CameraFX : MonoBehaviour
    {
        public enum DissolveType
        {
            Dissolve,
            Undissolve
        }

        [SerializeField]
        Material                m_dissolveMaterial;
        [SerializeField]
        List<Texture2D>         m_dissolveTextures;
        /// <summary>
        /// Both values are serialized but hidden from the Inspector; this class reads them in every
        /// OnPostRender and writes only m_pixelateValue, in ClearFX.
        /// </summary>
        [SerializeField][HideInInspector]
        float                   m_dissolveValue;
        [SerializeField][HideInInspector]
        float                   m_pixelateValue;

        Texture2D               mDissolveTexture;
        CC_Pixelate             mPixelate;
        Animator                mAnimator;
        Camera                  mCamera;
        Material                mMaterial;
        
        void Awake()
        {
            mPixelate   = GetComponent<CC_Pixelate>();
            mAnimator   = GetComponent<Animator>();
            mCamera     = GetComponent<Camera>();
            // A private copy, so setting textures and floats on it leaves the shared material
            // asset unchanged.
            mMaterial   = Instantiate<Material>( m_dissolveMaterial );
        }

        public void Dissolve( DissolveType type )
        {
            StartCoroutine( DissolveCoroutine( type ) );
        }

        public void Pixelate()
        {
            mAnimator.SetTrigger( "pixelate" );
        }

        public void ClearFX()
        {
            if( mDissolveTexture != null ) {
                DestroyImmediate( mDissolveTexture );
                mDissolveTexture = null;
            }
            m_pixelateValue = 0.0f;
        }

        IEnumerator DissolveCoroutine( DissolveType type )
        {
            // Waiting for the end of the frame lets ReadPixels copy the fully rendered screen.
            yield return new WaitForEndOfFrame();
            // The capture texture is created once at the current screen size and reused by later
            // calls until ClearFX destroys it.
            if( mDissolveTexture == null ) {
                mDissolveTexture = new Texture2D( Screen.width, Screen.height, TextureFormat.ARGB32, false );        
                mMaterial.SetTexture( "_MainTex", mDissolveTexture);
            }

            mDissolveTexture.ReadPixels( new Rect( 0f, 0f, Screen.width, Screen.height ), 0, 0 );
            mDissolveTexture.Apply();

            using( var scope = new Rand.Scope( Rand.StateType.Default ) ) {
                mMaterial.SetTexture( "_DissolveTex", m_dissolveTextures[Rand.Range( 0, m_dissolveTextures.Count)] );
            }
            switch( type ) {
            case DissolveType.Dissolve:
                mCamera.clearFlags = CameraClearFlags.SolidColor;
                mAnimator.SetTrigger( "dissolve" );
                break;
            case DissolveType.Undissolve:
                mCamera.clearFlags = CameraClearFlags.Nothing;
                mAnimator.SetTrigger( "undissolve" );
                break;
            }
        }

        void OnPostRender()
        {
            if( mDissolveTexture != null ) {
                mMaterial.SetFloat( "_DissolveVal", m_dissolveValue );
                Graphics.Blit( mDissolveTexture, mMaterial );
            }
            // Scales below 1, including the 0 set by ClearFX, are raised to 1.
            mPixelate.scale = m_pixelateValue < 1.0f ? 1.0f : m_pixelateValue;
        }
    }
}
