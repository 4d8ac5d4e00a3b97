/*
 * Controls a boss's fluid particle effect and a repulsion on the first player's avatar. Awake
 * creates the fluid simulator unless graphics quality is 0, and every visual step then checks for
 * it. Start caches components and subscribes to two kinds of event. Entity "beam" events spawn a
 * beam from this entity to the event's Data. Simulation "torch_lit" and "torch_unlit" events
 * change the lit-torch count, which picks the particle gradient. Update syncs the manipulator and
 * sort order with the visual, FixedUpdate pushes the avatar away when near, and OnDisable destroys
 * the simulator.
 */
using UnityEngine;
using DG.Tweening;

namespace Landetor
{
    public class Shadowlord : MonoBehaviour
    {
        [SerializeField]
        private FluidSimulator m_fluidSimulatorPrefab;
        /// <summary>
        /// These stay null at graphics quality 0, so Update, CalculateColor and OnDisable do
        /// nothing visual.
        /// </summary>
        FluidSimulator mFluidSimulator;
        ParticlesArea mParticlesArea;

        /// <summary>
        /// This offset is added to the visual's sortingOrder. For example, an order of 100 with the
        /// default -40 gives 60.
        /// </summary>
        [SerializeField]
        int m_sortingFudge = -40;
        RendererLayerSetter mRendererLayerSetter;
        Entity mEntity;
        VisualExt mVisualExt;
        ColliderExt mAvatarCollider;

        [SerializeField]
        Entity m_beamPrefab;

        [SerializeField]
        Gradient m_4TorchColor;
        [SerializeField]
        Gradient m_3TorchColor;
        [SerializeField]
        Gradient m_2TorchColor;
        [SerializeField]
        Gradient m_1TorchColor;
        [SerializeField]
        Gradient m_0TorchColor;

        /// <summary>
        /// Torch events change this count without clamping. CalculateColor maps 1 to 4 to their own
        /// gradients and any other value, including 0, negatives or above 4, to m_0TorchColor.
        /// </summary>
        int mLitTorchCount = 4;

        void Awake()
        {
            if (GameData.Instance.GraphicsQuality == 0)
                return;

            mFluidSimulator = Object.Instantiate(m_fluidSimulatorPrefab);
            // With no parent given to Instantiate, localPosition is the world position, so the
            // simulator sits 20 units below the world origin.
            mFluidSimulator.transform.localPosition = Vector3.down * 20;

            mParticlesArea = mFluidSimulator.GetComponent<ParticlesArea>();
            mRendererLayerSetter = mFluidSimulator.GetComponent<RendererLayerSetter>();
        }

        void Start()
        {
            mEntity = GetComponent<Entity>();
            mVisualExt = GetComponent<VisualExt>();
            // The avatar of player index 0 is cached once, so only that avatar is ever repelled.
            mAvatarCollider = Game.Instance.Simulation.GetPlayerByIndex(0).Avatar.GetExtension<ColliderExt>();

            mEntity.RegisterEvent(EntityEvent.EventType.Custom, OnCustomEvent);

            Game.Instance.Simulation.RegisterEvent(SimulationEvent.EventType.Custom, OnCustomSimEvent);

            // Applies the gradient for the starting count of 4 before any torch event arrives.
            CalculateColor();
        }

        void OnCustomSimEvent(SimulationEvent simEvent)
        {
            SimulationEvent.Custom simCustom = simEvent as SimulationEvent.Custom;
            switch (simCustom.Name)
            {
                case "torch_lit":
                    mLitTorchCount++;
                    CalculateColor();
                    break;
                case "torch_unlit":
                    mLitTorchCount--;
                    CalculateColor();
                    break;
            }
        }

        void OnCustomEvent(Entity target, EntityEvent entityEvent)
        {
            EntityEvent.Custom customEvent = entityEvent as EntityEvent.Custom;
            switch (customEvent.Name)
            {
                case "beam":
                    // The spawned beam runs from this entity to the entity carried in the event's
                    // Data.
                    Entity entity = Simulation.Spawn(m_beamPrefab, Vector3.zero, Quaternion.identity, -1, mEntity);

                    BeamExt beamExt = entity.GetExtension<BeamExt>();
                    if (beamExt != null)
                    {
                        beamExt.Start = mEntity;
                        beamExt.End = customEvent.Data;
                    }

                    break;
            }
        }

        void Update()
        {
            if(mFluidSimulator != null)
            {
                // The manipulator is enabled only while the visual is shown.
                m_particlesAreaManipulator.enabled = !mVisualExt.Hidden;
                mRendererLayerSetter.SortingOrder = mVisualExt.Visual.sortingOrder + m_sortingFudge;
            }
        }

        void FixedUpdate()
        {
            if (mVisualExt.Hidden)
                return;

            // This is the displacement from the boss to the avatar, flattened on Axis.Y.
            Vector3 avatarDisp = (mAvatarCollider.transform.position - transform.position).Flatten(Axis.Y);
            if (avatarDisp.magnitude < m_repulsorDistance)
            {
                // Dividing by the magnitude makes the direction a unit vector, so the push does
                // not grow or fade with distance. Scaling by mass gives equal acceleration under
                // ForceMode.Force. For example, a multiplier of 5 and a mass of 2 give a force of
                // 10 pointing away from the boss.
                mAvatarCollider.Rigidbody.AddForce(avatarDisp * (1.0f / avatarDisp.magnitude) * m_forceMultiplier * mAvatarCollider.Mass, ForceMode.Force);
            }
        }

        void CalculateColor()
        {
            if (mParticlesArea != null)
            {
                switch (mLitTorchCount)
                {
                    case 4:
                        mParticlesArea.m_colourGradient = m_4TorchColor;
                        break;
                    case 3:
                        mParticlesArea.m_colourGradient = m_3TorchColor;
                        break;
                    case 2:
                        mParticlesArea.m_colourGradient = m_2TorchColor;
                        break;
                    case 1:
                        mParticlesArea.m_colourGradient = m_1TorchColor;
                        break;
                    default:
                        mParticlesArea.m_colourGradient = m_0TorchColor;
                        break;
                }
                // This flag tells the particles area to apply the newly assigned gradient.
                mParticlesArea.m_updateGradient = true;
            }
        }

        void OnDisable()
        {
            // The simulator is not parented to this object, so it has to be destroyed explicitly.
            if (mFluidSimulator != null)
                Destroy(mFluidSimulator.gameObject);
        }

        [SerializeField]
        ParticlesAreaManipulator m_particlesAreaManipulator;

        [SerializeField]
        float m_forceMultiplier;

        [SerializeField]
        float m_repulsorDistance;
    }
}
