/*
 * Feeds one light source to the camera controller's LightView while enabled, and keeps a child
 * halo sprite matched to the entity on every PostProcess. Each pass picks fresh flicker offsets,
 * which the HaloRange and LightRange getters add to the base ranges. The halo's orientation is
 * recomputed only when the transform's rotation changes. The halo sits at the entity's x plus
 * offset and its y, with z pushed forward by half the entity's height: an entity at (0, 2, 10)
 * with zero offset puts it at z 11. Initialize must run before PostProcess, since it creates the
 * halo.
 */
using UnityEngine;

namespace Landetor
{
    [RequireComponent(typeof(VisualExt))]
    public class LightExt : Extension
    {
        //=============================================================================

        // Serialized Fields

        [Restorable, SerializeField] private bool m_disabled;
        [Restorable, SerializeField] private bool m_autoDisable;
        [Restorable, SerializeField] private bool m_revealSecrets;
        [SerializeField] private GameObject m_secretRevealer;

        [Header("Halo")]
        [Restorable, SerializeField] private float m_haloRange = 1.0f;
        [Restorable, SerializeField] private float m_haloFlicker;
        [Restorable, SerializeField] private Vector3 m_haloOffset;
        [Restorable, SerializeField] private Sprite m_haloSpriteOverride;
        

        [Header("Light")]
        [Restorable, SerializeField] private float m_lightRange;
        [Restorable, SerializeField] private float m_lightFlicker;
        [Restorable, SerializeField] private Vector3 m_offset;
        [Restorable, SerializeField] private Color m_lightColor = Color.white;
        [Range( 0.0f, 1.0f )]
        [Restorable, SerializeField] private float m_lightIntensity = 1.0f;

        [Header( "Misc" )]
        [Range( 0.0f, 0.5f )]
        [Restorable, SerializeField] private float m_brightness;
        [Range( 0.0f, 1.0f )]
        [Restorable, SerializeField] private float m_darknessMultiplier = 0.5f;

        //=============================================================================

        // Properties

        [BehaviorProperty]
        public bool Disabled
        {
            // The light counts as disabled in three cases: it was turned off by hand, auto-disable
            // is on and the entity is dead, or the VisualExt hides it.
            get { return m_disabled || ( m_autoDisable && !Entity.Alive ) || ( mVisualExt != null && mVisualExt.Hidden ); }
            set { m_disabled = value; }
        }
        [BehaviorProperty]
        public bool RevealSecrets { get { return m_revealSecrets; } set { m_revealSecrets = value; } }
        [BehaviorProperty]
        public float HaloRange { get { return m_haloRange + mHaloFlicker; } set { m_haloRange = value; } }
        [BehaviorProperty]
        public float HaloFlicker { get { return m_haloFlicker; } set { m_haloFlicker = value; } }
        [BehaviorProperty]
        public float LightRange { get { return m_lightRange + mLightFlicker; } set { m_lightRange = value; } }
        [BehaviorProperty]
        public float LightFlicker { get { return m_lightFlicker; } set { m_lightFlicker = value; } }
        [BehaviorProperty]
        public Color LightColor { get { return m_lightColor; } set { m_lightColor = value; } }
        [BehaviorProperty]
        public float LightIntensity { get { return m_lightIntensity; } set { m_lightIntensity = value; } }
        [BehaviorProperty]
        public Vector3 Offset { get { return m_offset; } set { m_offset = value; } }
        [BehaviorProperty]
        public float Brightness { get { return m_brightness; } set { m_brightness = Mathf.Clamp( value, 0.0f, 0.5f ); } }
        [BehaviorProperty]
        public float DarknessMultiplier { get { return m_darknessMultiplier; } set { m_darknessMultiplier = value; } }

        public Vector3 Point { get; set; }

        //=============================================================================

        // Minion Functions

        private void OnEnable()
        {
            // Registration happens both here and in the extension's Enable/Disable, so LightView
            // may receive repeated AddLight or RemoveLight calls for one light.
            Game.Instance.Simulation.CameraController.LightView.AddLight(this);
        }
        //-------------------------------------------------------------------------	
        private void OnDisable()
        {
            Game.Instance.Simulation.CameraController.LightView.RemoveLight(this);
        }
        //-------------------------------------------------------------------------	
        public override void Initialize()
        {
            // Get the Visual Ext
            mVisualExt = Entity.GetExtension<VisualExt>();
            // Create the Halo
            mHalo = new GameObject("Halo").transform;
            // Passing false keeps the local pose, so the halo starts at the entity's origin until
            // PostProcess places it.
            mHalo.SetParent( transform, false );
            mHalo.gameObject.layer = 27;
            var haloRenderer = mHalo.gameObject.AddComponent<SpriteRenderer>();
            // Without an override, the sprite falls back to GameData's default halo.
            haloRenderer.sprite = ( m_haloSpriteOverride != null ) ? m_haloSpriteOverride : GameData.Instance.DefaultHaloSprite;
        }
        //-------------------------------------------------------------------------	
        public override void PostProcess()
        {
            // Enable/Disable the secret revealer
            if ( m_secretRevealer != null )
            {
                // The revealer follows RevealSecrets on every pass, so a change takes effect on
                // the next PostProcess.
                m_secretRevealer.SetActive( m_revealSecrets );
            }
            // Determine Halo Rotation
            if ( mRotation != transform.rotation )
            {
                // Cache Rotation
                mRotation = transform.rotation;
                // Rotate
                mHalo.rotation = Quaternion.Inverse(mRotation);
                // Flatten Towards Camera
                mHalo.LookAt( new Vector3( mHalo.position.x, -100.0f, mHalo.position.z ) );  
            }
            // Update Flicker Values
            if ( m_lightFlicker != 0.0f )
            {
                // A new offset is drawn from [-flicker, flicker] on every pass: with m_lightRange
                // 3 and flicker 0.2, LightRange reads between 2.8 and 3.2. A zero flicker skips
                // the draw.
                mLightFlicker = Rand.Range( -m_lightFlicker, m_lightFlicker );
            }
            if ( m_haloFlicker != 0.0f )
            {
                // The halo works the same way: with m_haloRange 1 and flicker 0.2, the halo scale
                // set below varies between 0.8 and 1.2.
                mHaloFlicker = Rand.Range( -m_haloFlicker, m_haloFlicker );
            }
            // Determine if the Halo is disabled
            mHalo.gameObject.SetActive( !Disabled );
            // Position Halo
            mHalo.position = new Vector3( Entity.Position.x + m_haloOffset.x, Entity.Position.y, 
                Entity.Position.z + ( Entity.Position.y / 2.0f ) + m_haloOffset.z );
            // Update Halo Scale
            mHalo.localScale = Vector3.one * this.HaloRange;
        }
        //-------------------------------------------------------------------------	
        public override void Enable()
        {
            // This mirrors OnEnable, so lights the extension system enables are visible to
            // LightView.
            Game.Instance.Simulation.CameraController.LightView.AddLight( this );
        }
        //-------------------------------------------------------------------------	
        public override void Disable()
        {
            Game.Instance.Simulation.CameraController.LightView.RemoveLight( this );
        }

        //=============================================================================

        // Nested Fields

        private float mHaloFlicker;
        private float mLightFlicker;
        private VisualExt mVisualExt;

        /// <summary>
        /// This holds the last rotation the halo was oriented for; PostProcess compares against it
        /// to skip the reorientation when nothing moved.
        /// </summary>
        private Quaternion mRotation;
        /// <summary>
        /// The halo is created in Initialize; PostProcess dereferences it without a null check.
        /// </summary>
        private Transform mHalo;
    }
}
