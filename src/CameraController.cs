/*
 * Drives the main game camera each frame. LateUpdate performs any debris render queued by
 * RenderDebris or ClearDebris, clamps the camera to follow the first avatar inside the current
 * room, switches the global refraction shader state and ambience, and scales the transform for
 * screens narrower than 16:9. Zoom and shake run as DOTween tweens: zoom acts on this transform
 * and Camera.main, and shake acts on the separate m_transform, so a shake offset does not fight
 * the follow position. Other effects are reached through the exposed CameraGrayscale, CameraFX and
 * LightView components and the brightness, contrast and gamma forwarding properties.
 */
using UnityEngine;
using DG.Tweening;

namespace Landetor
{
    public class CameraController : MonoBehaviour
    {
        /// <summary>
        /// Width and height in world units of the view area; follow clamping keeps this box inside
        /// the room, and OnDrawGizmos draws it.
        /// </summary>
        [SerializeField]
        Vector2             m_size = new Vector2( 32, 18 );
        [SerializeField]
        Camera              m_clearCamera;
        [SerializeField]
        Camera              m_debrisCamera;
        [SerializeField]
        Camera              m_refractionCamera;
        [SerializeField]
        CameraGrayscale     m_cameraGrayscale;
        [SerializeField]
        CameraFX            m_cameraFX;
        [SerializeField]
        LightView           m_lightView;
        [SerializeField]
        CameraMode          m_mode;
        [SerializeField]
        Ease                m_zoomEase;
        [SerializeField]
        CC_BrightnessContrastGamma m_bcg;
        /// <summary>
        /// Shake target, plus the vibrato, randomness, snap and fade values passed unchanged to
        /// DOShakePosition; ShakeComplete returns the target's local position to zero.
        /// </summary>
        [Header("Camera Shake")]
        [SerializeField]
        Transform   m_transform;
        [SerializeField]
        int         m_vibrato;
        [SerializeField]
        float       m_randomness;
        [SerializeField]
        bool        m_snap;
        [SerializeField]
        bool        m_fade;
        [Header("Refraction")]
        [SerializeField]
        Texture2D           m_globalAmbienceTexture;
        /// <summary>
        /// Range and current value of the ambient strength; LateUpdate moves the value toward max
        /// in Follow mode and toward min in Free mode.
        /// </summary>
        [SerializeField]
        MinMaxFloat         m_ambientStrength;

        /// <summary>
        /// Shader property IDs are looked up once, so the per-frame Shader.SetGlobal calls skip
        /// string lookups.
        /// </summary>
        static int kGlobalRefractionAmbienceTex = Shader.PropertyToID("_GlobalRefractionAmbienceTex");
        static int kGlobalAmbientStrength = Shader.PropertyToID("_GlobalAmbientStrength");
        static int kGlobalAmbientOffsetX = Shader.PropertyToID("_GlobalAmbientOffsetX");
        static int kGlobalAmbientOffsetY = Shader.PropertyToID("_GlobalAmbientOffsetY");

        /// <summary>
        /// Strength of the shake currently running, or 0 when none is running; Shake ignores
        /// requests that are not stronger.
        /// </summary>
        float               mShakeStrength;

        /// <summary>
        /// Pending debris request, consumed by the next LateUpdate, so several calls in one frame
        /// cause a single render using the last request.
        /// </summary>
        DebrisRenderType    mDebrisRenderType;

        const string        kRefractionOn   = "REFRACTION_ON";
        const string        kGrayscaleOn    = "GRAYSCALE_ON";

        private enum DebrisRenderType
        {
            None,
            Render,
            Clear
        }

        public enum CameraMode
        {
            Follow,
            Free
        }

        public CameraMode Mode { get { return m_mode; } set { m_mode = value; } }

        public CameraGrayscale  CameraGrayscale { get { return m_cameraGrayscale; } }
        public CameraFX         CameraFX        { get { return m_cameraFX; } }
        public LightView        LightView       { get { return m_lightView; } }
        public Direction        MoveDirection   { get; set; }

        public float Brightness     { get { return m_bcg.brightness; } set { m_bcg.brightness = value; } }
        public float Contrast       { get { return m_bcg.contrast; } set { m_bcg.contrast = value; } }
        public float Gamma          { get { return m_bcg.gamma; } set { m_bcg.gamma = value; } }

        public void Initialize()
        {

        }

        public void Shutdown()
        {
            
        }

        /// <summary>
        /// Grayscale is a global shader keyword, so it switches every shader that checks
        /// GRAYSCALE_ON, not only this camera.
        /// </summary>
        public void EnableGrayscale( bool enabled )
        {
            if( enabled ) {
                Shader.EnableKeyword( kGrayscaleOn );
            } else {
                Shader.DisableKeyword( kGrayscaleOn );
            }
        }

        public void RenderDebris()
        {
            mDebrisRenderType = DebrisRenderType.Render;
        }

        public void ClearDebris()
        {
            mDebrisRenderType = DebrisRenderType.Clear;
        }

        public void SetClearColor( Color color )
        {
            m_clearCamera.backgroundColor = color;
        }

        /// <summary>
        /// Maps a screen pixel position to world X and Z around this transform; the returned y
        /// holds world Z. Example: on a 1920x1080 screen with orthographic size 9 and a 16:9 camera
        /// aspect, vSize is 18, hSize is 32 and both mods are 1, so the top-right corner
        /// (1920,1080) gives (16, 9) plus the camera position.
        /// </summary>
        public Vector2 GetWorldCoordinates( Vector2 mousePosition )
        {
            Vector2 pos = new Vector2( mousePosition.x / Screen.width  - 0.5f, mousePosition.y / Screen.height - 0.5f );
            float   vSize = Camera.main.orthographicSize * 2.0f;
            float   hSize = Camera.main.aspect * vSize;

            float actualAspect = (float)Screen.width / (float)Screen.height;
            float currentAspect = hSize / vSize;
            float hMod = 1.0f;
            float vMod = currentAspect / actualAspect;
            // When the screen is wider than the camera aspect, the horizontal extent is stretched
            // instead: a 2560x1080 screen (aspect about 2.37) over a 16:9 camera gives hMod about
            // 1.33, so the right edge lands near x = 21.3 instead of 16.
            if( actualAspect > currentAspect ) {
                hMod = actualAspect / currentAspect;
                vMod = 1.0f;
            }

            return new Vector2( pos.x * hSize * hMod + transform.position.x, pos.y * vSize * vMod + transform.position.z );
        }

        /// <summary>
        /// Moves and resizes together over the same duration; only the size tween takes m_zoomEase.
        /// </summary>
        public void ZoomIn( Vector3 position, float amount, float duration )
        {
            transform.DOMove( position, duration );
            Camera.main.DOOrthoSize( amount, duration ).SetEase( m_zoomEase );
        }

        /// <summary>
        /// Tweens to amount, then on completion tweens back to size 9 over another duration, so the
        /// round trip takes twice duration.
        /// </summary>
        public void ZoomInOut( float amount, float duration )
        {
            Camera.main.DOOrthoSize( amount, duration ).OnComplete( ()=>{ Camera.main.DOOrthoSize( 9.0f, duration ); } );
        }

        /// <summary>
        /// Running tweens are killed before snapping; otherwise they would keep writing position
        /// and size after the reset.
        /// </summary>
        public void ResetZoom()
        {
            DOTween.Kill( transform );
            transform.position = Vector3.zero;
            DOTween.Kill( Camera.main );
            Camera.main.orthographicSize = 9.0f;
        }

        void ShakeComplete()
        {
            m_transform.localPosition = Vector3.zero;
            mShakeStrength = 0.0f;
        }

        /// <summary>
        /// Runs only when the ScreenShake setting is on, and a new shake replaces a running one
        /// only if it is stronger.
        /// </summary>
        public void Shake( float duration, float strength)
        {
            if( GameData.Instance.ScreenShake && strength > mShakeStrength) {
                mShakeStrength = strength;
                m_transform.DOShakePosition( duration, strength, m_vibrato, m_randomness, m_snap, m_fade ).OnComplete( ShakeComplete );
            }
        }

        void LateUpdate()
        {
            // A depth-only clear keeps the debris camera's earlier colour output, so new debris is
            // drawn on top of it; the Clear case fills with transparent colour to erase it.
            switch( mDebrisRenderType ) {
            case DebrisRenderType.Render:
                mDebrisRenderType = DebrisRenderType.None;
                m_debrisCamera.clearFlags = CameraClearFlags.Depth;
                m_debrisCamera.Render();
                SpriteBlaster.instance.ClearInactiveDebris();
                break;
            case DebrisRenderType.Clear:
                mDebrisRenderType = DebrisRenderType.None;
                m_debrisCamera.clearFlags = CameraClearFlags.SolidColor;
                m_debrisCamera.backgroundColor = Color.clear;
                m_debrisCamera.Render();
                break;
            }

            // Follow and refraction need an avatar and a current room; the letterbox scaling below
            // runs regardless.
            if( Game.Instance.Simulation.Avatars.Count > 0 && Game.Instance.Simulation.Zone.CurrentRoom != null ) {
                //  Camera follow
                Vector3 follow = Game.Instance.Simulation.Avatars[0].Position;
                if( Mode == CameraMode.Follow ) {
                    Vector2 roomSize  = Game.Instance.Simulation.Zone.CurrentRoom.Size;
                    // Keeps the m_size view box inside the room: with a 48x27 room and the 32x18
                    // default, X is clamped to ±8 and Z to ±4.5. Y is left unchanged.
                    transform.position = new Vector3( Mathf.Clamp( follow.x, -( roomSize.x - m_size.x ) / 2, ( roomSize.x - m_size.x ) / 2 ),
                                                               transform.position.y,
                                                      Mathf.Clamp( follow.z, -( roomSize.y - m_size.y ) / 2, ( roomSize.y - m_size.y ) / 2 ) );
                }

                //  Refraction
                if( Game.Instance.Simulation.Zone.CurrentRoom.RefractionEnabled ) {
                    // While refraction is on, the refraction camera draws only layer 25; the mask
                    // of 0 below stops it drawing anything.
                    m_refractionCamera.cullingMask = 1 << 25;
                    Shader.EnableKeyword( kRefractionOn );
                    Shader.SetGlobalTexture( kGlobalRefractionAmbienceTex, m_globalAmbienceTexture );
                    // Maps the avatar position to a 0..1 coordinate across a 32x18 area centred on
                    // the origin: x = 0 gives 0.5, x = -16 gives 0, and x = 16 gives 1.
                    Shader.SetGlobalFloat( kGlobalAmbientOffsetX, Mathf.Abs( follow.x + 16.0f ) / 32.0f ); 
                    Shader.SetGlobalFloat( kGlobalAmbientOffsetY, Mathf.Abs( follow.z + 9.0f ) / 18.0f ); 
                } else {
                    m_refractionCamera.cullingMask = 0;
                    Shader.DisableKeyword( kRefractionOn );
                }

                // Uses unscaled time, so the fade continues even when the time scale is zero;
                // strength rises one unit per second in Follow mode and falls at the same rate in
                // Free mode, clamped to the range.
                float amount = ( Mode == CameraMode.Follow ) ? Time.unscaledDeltaTime : -Time.unscaledDeltaTime;
                m_ambientStrength.value = Mathf.Clamp( m_ambientStrength.value + amount, m_ambientStrength.min, m_ambientStrength.max );
                Shader.SetGlobalFloat( kGlobalAmbientStrength, m_ambientStrength.value );
            }            
            
            //  Letterbox/pillarbox
            float aspectWidth = 9.0f / 16.0f;
            // Shrinks the camera transform's X and Y for screens taller than 16:9: 1920x1080 gives
            // 0.5625/0.5625 = 1, a 4:3 screen gives 0.5625/0.75 = 0.75, and wider screens clamp to
            // 1.
            float aspectHeight = (float)Screen.height / (float)Screen.width;
            float scale = Mathf.Min( 1.0f, aspectWidth / aspectHeight );
            transform.localScale = new Vector3( scale, scale, 1.0f );
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawWireCube( transform.position, new Vector3( m_size.x, 0, m_size.y ) );
        }
    }
}
