/*
 * Gives an entity its physics and navigation behaviour. Initialize gathers the colliders, adds a
 * collision listener, NavMesh obstacles or modifier volumes, and, for dynamic entities, a
 * rigidbody. Setup then copies the stored settings into that rigidbody. Each PostProcess picks a
 * physics layer from the grounded state and vertical velocity, and applies the enabled flag when
 * it has changed. FixedProcess pushes apart grounded entities kept in the shared static sRepulsors
 * list. Initialize fills mColliders and mRigidbody, which Setup, the property setters and the
 * other methods read.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.AI;

namespace Landetor {
    public class ColliderExt : Extension {
        /// <summary>
        /// When false, no rigidbody is fetched or added, every member that touches mRigidbody skips
        /// that access, and Velocity reports zero.
        /// </summary>
        [SerializeField] private bool m_isDynamic = true;
        [Restorable] [SerializeField] private bool m_enabled = true;
        [Restorable] [SerializeField] private float m_mass = 1;
        [Restorable] [SerializeField] private bool m_kinematic = false;
        [Restorable] [SerializeField] private bool m_triggersTraps = false;
        [Restorable] [SerializeField] private bool m_blocksProjectiles = false;
        [Restorable] [SerializeField] private bool m_tall = false;
        [Restorable] [SerializeField] private bool m_counterRotate = false;
        [Restorable] [SerializeField] private float m_drag;
        [Restorable] [SerializeField] private float m_angularDrag;

        [Header("Collision")]
        [Restorable] [SerializeField] private GameObject m_colliderContainer = null;
        [Restorable] [SerializeField] public Layer m_layer = Landetor.Layer.Dynamic;
        [Restorable] [SerializeField] public Layer m_launchLayer = Landetor.Layer.Ghost;
        [Restorable] [SerializeField] public Layer m_descentLayer = Landetor.Layer.Ghost;
        /// <summary>
        /// A value of 0 means no collision listener is added. A value of -1 picks
        /// CollisionListenerSimple, and any other value picks CollisionListenerExtended, which
        /// receives this interval in its Initialize.
        /// </summary>
        [Restorable] [SerializeField] private float m_collisionInterval = -1;

        [Header("Navigation")]
        [Restorable] [SerializeField] private float m_repulsorDistance = 0;
        [Restorable] [SerializeField] private float m_respulsorStrength = 0;
        [Restorable] [SerializeField] private bool m_navmeshObstacle = false;
        /// <summary>
        /// These are used as NavMesh area values for modifier volumes. When both are exactly 1, a
        /// carving obstacle is made instead, and 0 skips that agent group.
        /// </summary>
        [Restorable] [SerializeField] private int m_groundObstacle = 1;
        [Restorable] [SerializeField] private int m_airObstacle = 1;

        private List<Collider> mColliders = new List<Collider>();
        private Rigidbody mRigidbody = null;
        /// <summary>
        /// Starts true so that the first UpdateEnabled pushes m_enabled to every collider, volume
        /// and obstacle. IsEnabled sets it again.
        /// </summary>
        [Restorable] private bool mNeedsUpdate = true;
        [Restorable] private float mSize = 1;
        /// <summary>
        /// Holds the last layer written to the collider objects, so UpdateLayer rewrites
        /// gameObject.layer only when the chosen layer changes.
        /// </summary>
        [Restorable] private Layer mLayer;
        private CollisionListener mCollisionListener = null;
        [Restorable] private GroundedStateType mGroundedState = GroundedStateType.GroundedGround;
        private List<NavMeshModifierVolume> mNavMeshModifiers = new List<NavMeshModifierVolume>();
        private List<NavMeshObstacle> mNavMeshObstacles = new List<NavMeshObstacle>();

        public enum GroundedStateType { NotGrounded, GroundedGround, GroundedOther }

        /// <summary>
        /// Shared by all instances. Only components with a positive m_repulsorDistance join it in
        /// OnEnable and leave it in OnDisable or OnDestroy.
        /// </summary>
        public static List<ColliderExt> sRepulsors = new List<ColliderExt>();


        /// <summary>
        /// Adds a child object named "NavMesh" under the collider's transform, holding a carving
        /// obstacle shaped like the collider. A sphere becomes a capsule of height 2r, so radius
        /// 0.5 gives height 1. A MeshCollider only gets the capsule shape with default dimensions,
        /// and other collider types keep every default.
        /// </summary>
        public static void CreateNavMeshObstacle(Collider collider) {
            GameObject container = new GameObject("NavMesh");
            var obstacle = container.AddComponent<NavMeshObstacle>();
            obstacle.transform.SetParent(collider.transform, false);
            obstacle.carving = true;
            obstacle.carvingTimeToStationary = 0;
            if (collider is BoxCollider) {
                var _collider = collider as BoxCollider;
                obstacle.shape = NavMeshObstacleShape.Box;
                obstacle.size = _collider.size;
                // Only x and z come from the box. The vertical centre is fixed at 0.5 whatever the
                // box centre is.
                obstacle.center = new Vector3(_collider.center.x, 0.5f, _collider.center.z);
                return;
            }
            if (collider is CapsuleCollider) {
                var _collider = collider as CapsuleCollider;
                obstacle.shape = NavMeshObstacleShape.Capsule;
                obstacle.radius = _collider.radius;
                obstacle.center = _collider.center;
                obstacle.height = _collider.height;
                return;
            }
            if (collider is SphereCollider) {
                var _collider = collider as SphereCollider;
                obstacle.shape = NavMeshObstacleShape.Capsule;
                obstacle.radius = _collider.radius;
                obstacle.center = _collider.center;
                obstacle.height = _collider.radius * 2;
                return;
            }
            if (collider is MeshCollider) {
                obstacle.shape = NavMeshObstacleShape.Capsule;
            }
        }

        /// <summary>
        /// Adds the volume to the collider's own object. Its footprint comes from the collider and
        /// its height is fixed at 2, so a capsule of radius 0.75 gives a 1.5 x 2 x 1.5 volume.
        /// Other collider types return the volume with its default size and centre.
        /// </summary>
        public static NavMeshModifierVolume CreateNavMeshModifier(Collider collider) {
            NavMeshModifierVolume volume = collider.gameObject.AddComponent<NavMeshModifierVolume>();
            if (collider is BoxCollider) {
                var _collider = collider as BoxCollider;
                volume.center = new Vector3(_collider.center.x, 0, _collider.center.z);
                volume.size = new Vector3(_collider.size.x, 2, _collider.size.z);
            } else if (collider is CapsuleCollider) {
                var _collider = collider as CapsuleCollider;
                volume.center = Vector3.zero;
                volume.size = new Vector3(_collider.radius * 2, 2, _collider.radius * 2);
            } else if (collider is SphereCollider) {
                var _collider = collider as SphereCollider;
                volume.center = Vector3.zero;
                volume.size = new Vector3(_collider.radius * 2, 2, _collider.radius * 2);
            }
            return volume;
        }

        /// <summary>
        /// Pairs every collider of one entity with every collider of the other. Nothing happens if
        /// either entity lacks this component, and before Initialize the lists are empty.
        /// </summary>
        public static void IgnoreCollision(Entity lhs, Entity rhs, bool ignore) {
            var lhsCol = lhs.GetComponent<ColliderExt>();
            var rhsCol = rhs.GetComponent<ColliderExt>();
            if (lhsCol != null && rhsCol != null) {
                foreach (Collider lhsCollider in lhsCol.Colliders) {
                    foreach (Collider rhsCollider in rhsCol.Colliders) {
                        Physics.IgnoreCollision(lhsCollider, rhsCollider, ignore);
                    }
                }
            }
        }

        public bool IsDynamic { get { return m_isDynamic; } }
        /// <summary>
        /// Writes through to the rigidbody only when dynamic. This relies on Initialize having
        /// assigned mRigidbody.
        /// </summary>
        [BehaviorProperty] public bool Kinematic {
            get { return m_kinematic; }
            set {
                m_kinematic = value;
                if (m_isDynamic) {
                    mRigidbody.isKinematic = m_kinematic;
                }
            }
        }
        [BehaviorProperty] public bool TriggersTraps {
            get { return m_triggersTraps; }
            set { m_triggersTraps = value; }
        }
        [BehaviorProperty] public bool BlocksProjectiles {
            get { return m_blocksProjectiles; }
            set { m_blocksProjectiles = value; }
        }
        /// <summary>
        /// The change is not applied at once. It only raises mNeedsUpdate, and the next
        /// UpdateEnabled (from Setup or PostProcess) pushes the value to the colliders, volumes and
        /// obstacles.
        /// </summary>
        [BehaviorProperty] public bool IsEnabled {
            get { return m_enabled; }
            set {
                m_enabled = value;
                mNeedsUpdate = true;
            }
        }
        [BehaviorProperty] public float Mass {
            get { return m_mass; }
            set {
                m_mass = value;
                if (m_isDynamic) {
                    mRigidbody.mass = m_mass;
                }
            }
        }
        /// <summary>
        /// Drag and AngularDrag only store the value. The rigidbody receives them in Setup.
        /// </summary>
        [BehaviorProperty] public float Drag {
          get { return m_drag; }
          set { m_drag = value; }
        }
        [BehaviorProperty] public float AngularDrag {
          get { return m_angularDrag; }
          set { m_angularDrag = value; }
        }
        /// <summary>
        /// Converts through Unity layer names. An unknown name makes NameToLayer return -1, and
        /// that value is cast into Layer. The new layer is used at the next grounded UpdateLayer.
        /// </summary>
        [BehaviorProperty] public string Layer { 
            get { return LayerMask.LayerToName((int)m_layer); }
            set { m_layer = (Landetor.Layer)LayerMask.NameToLayer(value); }
        }
        [BehaviorProperty] public string LaunchLayer {
            get { return LayerMask.LayerToName((int)m_launchLayer); }
            set { m_launchLayer = (Landetor.Layer)LayerMask.NameToLayer(value); }
        }
        [BehaviorProperty] public string DescentLayer {
            get { return LayerMask.LayerToName((int)m_descentLayer); }
            set { m_descentLayer = (Landetor.Layer)LayerMask.NameToLayer(value); }
        }
        public Rigidbody Rigidbody { get { return mRigidbody; } }
        public List<Collider> Colliders { get { return mColliders; } }
        [BehaviorProperty] public GroundedStateType GroundedState { get { return mGroundedState; } }
        [BehaviorProperty] public bool IsGrounded { get { return mGroundedState != GroundedStateType.NotGrounded; } }
        public Vector3 Velocity {
            get { return m_isDynamic ? mRigidbody.velocity : Vector3.zero; }
        }
        /// <summary>
        /// Replaces each collider transform's localScale with a uniform scale, so 2 gives (2, 2,
        /// 2), discarding any earlier scale.
        /// </summary>
        public float Size {
            get { return mSize; }
            set {
                mSize = value;
                foreach (Collider collider in mColliders) {
                    collider.transform.localScale = Vector3.one * mSize;
                }
            }
        }

        /// <summary>
        /// Registration depends on m_repulsorDistance at the time of the call. List.Remove does
        /// nothing when the item is absent, so removal in both OnDisable and OnDestroy is harmless.
        /// </summary>
        void OnEnable() {
            if (m_repulsorDistance > 0) {
                sRepulsors.Add(this);
            }
        }

        void OnDisable() {
            if (m_repulsorDistance > 0) {
                sRepulsors.Remove(this);
            }
        }

        void OnDestroy() {
            if (m_repulsorDistance > 0) {
                sRepulsors.Remove(this);
            }
        }

        /// <summary>
        /// Draws only in play mode, because mColliders is filled by Initialize. Capsules are drawn
        /// as a single sphere of their radius, and the gizmo matrix is reset afterwards.
        /// </summary>
        void OnDrawGizmos() {
            if (Application.isPlaying) {
                foreach (Collider collider in mColliders) {
                    Gizmos.matrix = collider.transform.localToWorldMatrix;
                    Gizmos.color = collider.isTrigger ? Color.cyan : Color.white;
                    if (collider is SphereCollider) {
                        var _collider = collider as SphereCollider;
                        Gizmos.DrawWireSphere(_collider.center, _collider.radius);
                    }
                    if (collider is BoxCollider) {
                        var _collider = collider as BoxCollider;
                        Gizmos.DrawWireCube(_collider.center, _collider.size);
                    }
                    if (collider is CapsuleCollider) {
                        var _collider = collider as CapsuleCollider;
                        Gizmos.DrawWireSphere(_collider.center, _collider.radius);
                    }
                }
                Gizmos.matrix = Matrix4x4.identity;
            }
        }

        /// <summary>
        /// Runs in this order: collision listener, collider gathering, NavMesh setup, caching of
        /// volumes and obstacles, tall resizing, then the rigidbody.
        /// </summary>
        public override void Initialize() {
            if (m_collisionInterval != 0) {
                if (m_collisionInterval == -1) {
                    mCollisionListener = gameObject.AddComponent<CollisionListenerSimple>();
                } else {
                    mCollisionListener = gameObject.AddComponent<CollisionListenerExtended>();
                }
                mCollisionListener.Initialize(Entity, m_collisionInterval);
            }
            if (m_colliderContainer != null) {
                // The list overload refills mColliders with the results, and passing true includes
                // inactive children of the container.
                m_colliderContainer.GetComponentsInChildren<Collider>(true, mColliders);
            } else {
                gameObject.GetComponents(mColliders);
            }
            if (m_navmeshObstacle) {
                if (m_groundObstacle != 0 || m_airObstacle != 0) {
                    foreach (Collider collider in mColliders) {
                        if (!collider.isTrigger) {
                            // Both values exactly 1 give a carving obstacle. Otherwise, separate
                            // modifier volumes are made for the ground and air groups, and the
                            // NavMesh is rebuilt once per non-trigger collider.
                            if (m_groundObstacle == 1 && m_airObstacle == 1) {
                                CreateNavMeshObstacle(collider);
                            } else {
                                if (m_groundObstacle != 0) {
                                    NavMeshModifierVolume volume = CreateNavMeshModifier(collider);
                                    volume.area = m_groundObstacle;
                                    // Overwrites the volume's first affected-agent entry with the
                                    // small ground agent and appends the large and huge ground
                                    // agents, so the area value applies to those three types.
                                    volume.AffectedAgents[0] = MoverExt.GroundSmallAgentTypeID;
                                    volume.AffectedAgents.Add(MoverExt.GroundLargeAgentTypeID);
                                    volume.AffectedAgents.Add(MoverExt.GroundHugeAgentTypeID);
                                }
                                if (m_airObstacle != 0) {
                                    NavMeshModifierVolume volume = CreateNavMeshModifier(collider);
                                    volume.area = m_airObstacle;
                                    volume.AffectedAgents[0] = MoverExt.AirAgentTypeID;
                                }
                                Game.Instance.Simulation.RebuildNavMesh();
                            }
                        }
                    }
                }
            }
            // These are collected after the creation step, so the volumes and obstacles added
            // above under this object are included and later toggled by UpdateEnabled.
            GetComponentsInChildren(mNavMeshModifiers);
            GetComponentsInChildren(mNavMeshObstacles);
            // A box becomes 50 tall centred at y 25, spanning local y 0 to 50. A capsule becomes
            // 52 tall at the same centre, spanning -1 to 51.
            if (m_tall) {
                foreach (Collider collider in mColliders) {
                    if (collider is BoxCollider) {
                        var _collider = collider as BoxCollider;
                        _collider.size = _collider.size.SetY(50);
                        _collider.center = _collider.center.SetY(25);
                    }
                    if (collider is CapsuleCollider) {
                        var _collider = collider as CapsuleCollider;
                        _collider.height = 52;
                        _collider.center = _collider.center.SetY(25);
                    }
                }
            }
            if (m_isDynamic) {
                mRigidbody = gameObject.GetComponent<Rigidbody>();
                // Only a newly added rigidbody gets no gravity, interpolation and discrete
                // detection. An existing one keeps its own settings.
                if (mRigidbody == null) {
                    mRigidbody = gameObject.AddComponent<Rigidbody>();
                    mRigidbody.useGravity = false;
                    mRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                    mRigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
                }
            }
        }

        /// <summary>
        /// Copies the stored values into the rigidbody, then sets the layer and enabled state for
        /// the first time. This keeps fields restored from saved state in effect.
        /// </summary>
        public override void Setup() {
            if (m_isDynamic) {
                mRigidbody.isKinematic = m_kinematic;
                mRigidbody.mass = m_mass;
                mRigidbody.drag = m_drag;
                mRigidbody.angularDrag = m_angularDrag;
                ResetConstraints();
            }
            UpdateLayer();
            UpdateEnabled();
        }

        public override void Process() {
            if (mCollisionListener != null) {
                mCollisionListener.Process();
            }
        }

        public override void PostProcess() {
            if (m_counterRotate && m_colliderContainer != null) {
                // Sets the container's local angles to the negative of the object's world angles.
                // For a turn about one axis this cancels it, so a yaw of 90 gives the container
                // -90.
                m_colliderContainer.transform.localEulerAngles = -transform.eulerAngles;
            }
            UpdateLayer();
            UpdateEnabled();
        }

        public override void FixedProcess() {
            // Runs only while this entity is grounded and fewer than 25 repulsors are registered.
            // Each other grounded repulsor in the same m_layer within m_repulsorDistance is pushed
            // away from this one, since dir points from this entity to the repulsor.
            if (m_repulsorDistance > 0 && IsGrounded && sRepulsors.Count < 25) {
                foreach (var repulsor in sRepulsors) {
                    if (repulsor.IsGrounded && repulsor != this && repulsor.m_layer == m_layer) {
                        var dir = (repulsor.transform.position - transform.position).Flatten(Axis.Y);
                        if (dir.magnitude == 0) {
                            // When the two positions coincide on the ground plane, a random
                            // direction is used. If that random point is itself zero, the
                            // magnitude check below skips the push.
                            var pos = Rand.InsideUnitCircle;
                            dir = new Vector3(pos.x, 0, pos.y);
                        }
                        if (dir.magnitude > 0 && dir.magnitude < m_repulsorDistance) {
                            // Only repulsors already moving are pushed. Multiplying by 1 /
                            // magnitude normalises dir, so the force does not depend on distance:
                            // strength 10 and mass 2 give a force of 20 whether the gap is 0.2 or
                            // 0.9.
                            if (repulsor.Rigidbody.velocity.magnitude > 0) {
                                repulsor.Rigidbody.AddForce(dir * (1 / dir.magnitude) * m_respulsorStrength * repulsor.Mass, ForceMode.Force);
                            }
                        }
                    }
                }
            }
        }

        public override void Shutdown() {
            if (mCollisionListener != null) {
                mCollisionListener.Shutdown();
            }
            // Rebuilds only when volumes or obstacles were found under this object, so the NavMesh
            // stops reflecting the removed entity.
            if (m_navmeshObstacle && mNavMeshModifiers.Count > 0) {
                Game.Instance.Simulation.RebuildNavMesh();
            }
        }

        /// <summary>
        /// Freezes both position and rotation. ResetConstraints returns to the rotation-only freeze
        /// that Setup applies.
        /// </summary>
        public void ConstrainAll() {
            if (m_isDynamic) {
                mRigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
            }
        }

        public void ResetConstraints() {
            if (m_isDynamic) {
                mRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            }
        }

        public void SetGroundedState(GroundedStateType grounded) {
            mGroundedState = grounded;
        }

        private void UpdateLayer() { 
            // An inactive entity always ends up on NoClip.
            Layer newLayer = Landetor.Layer.NoClip; // Entity is disabled
            if (Entity.Active) {
                 if (IsGrounded) {
                    newLayer = m_layer;
                } else if (Velocity.y >= 0) {
                    newLayer = m_launchLayer;
                } else if (Velocity.y < 0) {
                    newLayer = m_descentLayer;
                }
            }
            if (mLayer != newLayer) {
                mLayer = newLayer;
                for (int i = 0; i < mColliders.Count; i++) {
                    // The layer is written to each collider's game object, so colliders that share
                    // one object set it repeatedly to the same value.
                    mColliders[i].gameObject.layer = (int)mLayer;
                }
            }
        }

        private void UpdateEnabled() {
            if (mNeedsUpdate) {
                for (int i = 0; i < mColliders.Count; i++) {
                    mColliders[i].enabled = m_enabled;
                }
                for (int i = 0; i < mNavMeshModifiers.Count; i++) {
                    mNavMeshModifiers[i].enabled = m_enabled;
                }
                for (int i = 0; i < mNavMeshObstacles.Count; i++) {
                    mNavMeshObstacles[i].enabled = m_enabled;
                }
                // Clearing the flag means each change is applied once, rather than on every
                // PostProcess.
                mNeedsUpdate = false;
            }
        }
    }
}
