using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Landetor
{
	/// <summary>
	/// The object of the simulation. An Entity is the hub of the Extensions on its GameObject: it
	/// drives their lifecycle (Initialize, PreSetup, Setup, Process, FixedProcess, PostProcess,
	/// Shutdown, Destroy, Enable, Disable), dispatches its EntityEvents, applies Modifiers to the
	/// values the Extensions read through GetModifiedValue, and holds identity, ownership, team,
	/// tags and animation state.
	/// </summary>
	public class Entity : Spawnable
	{
		/// <summary>
		/// Flags that sort an entity into the Simulation's group lists; one entity may carry several.
		/// </summary>
		[Flags]
		public enum SortType
		{
			None		= 0,
			Avatar		= 1 << 0,
			Item		= 1 << 1,
			Projectile	= 1 << 2,
			Boss		= 1 << 3
		}

		/// <summary>
		/// When Room.Setup initializes an entity placed in the room: Early before the set pieces,
		/// props and hazards spawn, Late after them.
		/// </summary>
		public enum InitPhaseType
		{
			Early,
			Late
		}

		/// <summary>
		/// Shape of every entity event handler; target is the entity that fired the event.
		/// </summary>
		public delegate void EventHandler(Entity target, EntityEvent entityEvent);

		/// <summary>
		/// "No entity", for owner arguments that take none.
		/// </summary>
		public const Entity kNone = null;

		private const int kNoPlayerID = -1;
		private const int kNoAgentTypeIDOverride = -1;
		private const int kInvalidID = 0;
		private const int kMaxOwnerDepth = 64;
		private const string kActiveMember = "Active";

		private static readonly Type sType = typeof(Entity);
		private static int sNextID = kInvalidID;
		private static Dictionary<string, MemberInfo> sMemberInfos = new Dictionary<string, MemberInfo>();

#pragma warning disable 0649
		[GUID, SerializeField]
		private string m_guid;

		[Restorable, SerializeField]
		private EntityData m_data;

		[Restorable, SerializeField]
		private AllianceManager.Team m_team;

		[Restorable, EnumFlags, SerializeField]
		private SortType m_sortingType;

		[Restorable, SerializeField]
		private bool m_filterable = true;

		[Restorable, SerializeField]
		private bool m_persistent;

		[SerializeField]
		private bool m_constrain;

		[SerializeField]
		private bool m_doorBlocker;

		[SerializeField]
		private InitPhaseType m_initPhase = InitPhaseType.Early;

		[SerializeField]
		private int m_agentTypeID;

		[SerializeField]
		private Animator m_animator;

		[SerializeField]
		private List<Tag> m_tags = new List<Tag>();

		[Restorable, SerializeField]
		private int m_userData;

		[Restorable, SerializeField]
		private string m_userString;
#pragma warning restore 0649

		private int mID = kInvalidID;

		private bool mIsInitialized;
		private bool mIsSetup;
		private bool mIsShutdown;
		private bool mIsDestroyed;
		private bool mIsDisabled;
		private bool mAlive = true;
		private bool mEventsEnabled = true;
		private float mAge;
		private float mAnimationSpeed = 1.0f;
		private int mAgentTypeIDOverride = kNoAgentTypeIDOverride;

		private Entity mOwner;
		private Entity mLink;

		private List<Extension> mExtensions;
		private List<Extension> mInitializeOrder;
		private List<Extension> mProcessOrder;

		private EventHandler[] mEvents = new EventHandler[(int)EntityEvent.EventType.Count];
		private Dictionary<int, List<Modifier>> mModifiers = new Dictionary<int, List<Modifier>>();
		private List<string> mTags = new List<string>();
		private List<Entity> mFollowers = new List<Entity>();

		#region Properties

		/// <summary>
		/// Unique for every entity of this run; handed out on first use.
		/// </summary>
		public int Id
		{
			get
			{
				if (mID == kInvalidID)
				{
					mID = ++sNextID;
				}
				return mID;
			}
		}

		/// <summary>
		/// The designer id of the prefab. Instances share it with their prefab, which is how saved
		/// equipment and status effects find their prefab again.
		/// </summary>
		public string Guid
		{
			get { return m_guid; }
		}

		public EntityData Data
		{
			get { return m_data; }
		}

		/// <summary>
		/// The prefab this entity was spawned from; set by Simulation.SpawnEntity.
		/// </summary>
		public Entity Prefab { get; set; }

		public int UserData
		{
			get { return m_userData; }
			set { m_userData = value; }
		}

		public string UserString
		{
			get { return m_userString; }
			set { m_userString = value; }
		}

		/// <summary>
		/// Seconds this entity has been processed since it was spawned.
		/// </summary>
		public float Age
		{
			get { return mAge; }
		}

		public bool IsInitialized
		{
			get { return mIsInitialized; }
		}

		public bool IsShutdown
		{
			get { return mIsShutdown; }
		}

		public bool IsDestroyed
		{
			get { return mIsDestroyed; }
		}

		public bool IsDisabled
		{
			get { return mIsDisabled; }
		}

		/// <summary>
		/// Not yet destroyed by Unity, shut down or destroyed by the simulation.
		/// </summary>
		public bool IsValid
		{
			get { return this != null && !mIsShutdown && !mIsDestroyed; }
		}

		/// <summary>
		/// True unless a Modifier on Entity "Active" turns it off (for example while falling or
		/// during a cutscene). Inactive entities take no damage and leave the team lists.
		/// </summary>
		public bool Active
		{
			get { return GetModifiedValue(sType, kActiveMember, true); }
		}

		/// <summary>
		/// Setting it to false the first time fires Dies on this entity, Kills on the killer
		/// (KillerSource, else KillerOrigin) and the simulation's EntityDies; set the killers first.
		/// </summary>
		public bool Alive
		{
			get { return mAlive; }
			set
			{
				if (mAlive && !value)
				{
					mAlive = false;

					Entity killer = KillerSource != null ? KillerSource : KillerOrigin;
					FireEvent(new EntityEvent.Dies(Position, KillerSource));
					if (killer != null)
					{
						killer.FireEvent(new EntityEvent.Kills(Position, this));
					}
					if (Game.Instance != null && Game.Instance.Simulation != null)
					{
						Game.Instance.Simulation.FireEvent(new SimulationEvent.EntityDies(this, KillerOrigin, KillerSource));
					}
				}
				else
				{
					mAlive = value;
				}
			}
		}

		/// <summary>
		/// The entity whose root dealt the killing blow (the attacker).
		/// </summary>
		public Entity KillerSource { get; set; }

		/// <summary>
		/// The entity that carried the killing blow (a projectile, a weapon, a hazard).
		/// </summary>
		public Entity KillerOrigin { get; set; }

		/// <summary>
		/// While false, FireEvent reaches no handler.
		/// </summary>
		public bool EventsEnabled
		{
			get { return mEventsEnabled; }
			set { mEventsEnabled = value; }
		}

		/// <summary>
		/// Pooled entities wait in the pool until this is true.
		/// </summary>
		public bool IsRecycleable { get; set; }

		/// <summary>
		/// Persistent entities survive the deactivation of their room.
		/// </summary>
		public bool Persistent
		{
			get { return m_persistent; }
			set { m_persistent = value; }
		}

		/// <summary>
		/// Constrained entities are kept inside the playable bounds of a closed room.
		/// </summary>
		public bool Constrain
		{
			get { return m_constrain; }
		}

		/// <summary>
		/// Door blockers on Team2 keep the doors of the current room closed until they are gone.
		/// </summary>
		public bool DoorBlocker
		{
			get { return m_doorBlocker; }
		}

		public InitPhaseType InitPhase
		{
			get { return m_initPhase; }
		}

		public SortType SortingType
		{
			get { return m_sortingType; }
			set { m_sortingType = value; }
		}

		/// <summary>
		/// Only filterable entities are sorted into the Simulation's group lists.
		/// </summary>
		public bool Filterable
		{
			get { return m_filterable; }
			set { m_filterable = value; }
		}

		public AllianceManager.Team Team
		{
			get { return m_team; }
			set { m_team = value; }
		}

		/// <summary>
		/// The player this entity was spawned for, null for non-player entities.
		/// </summary>
		public SimulationPlayer Player { get; private set; }

		public int PlayerID
		{
			get { return Player != null ? Player.ID : kNoPlayerID; }
		}

		/// <summary>
		/// Changing the owner fires OwnerChange.
		/// </summary>
		public Entity Owner
		{
			get { return mOwner; }
			set
			{
				if (!ReferenceEquals(mOwner, value))
				{
					Entity oldOwner = mOwner;
					mOwner = value;
					FireEvent(new EntityEvent.OwnerChange(Position, oldOwner, value));
				}
			}
		}

		/// <summary>
		/// The top most Entity in the owner hierarchy; the entity itself when it has no owner.
		/// </summary>
		public Entity Root
		{
			get
			{
				Entity root = this;
				for (int depth = 0; root.mOwner != null && depth < kMaxOwnerDepth; ++depth)
				{
					root = root.mOwner;
				}
				return root;
			}
		}

		/// <summary>
		/// The entity linked to this one (a carried payload, the other end of a portal or a pair).
		/// Changing it fires Linked, and UnLinked when it is cleared.
		/// </summary>
		public Entity Link
		{
			get { return mLink; }
			set
			{
				if (!ReferenceEquals(mLink, value))
				{
					mLink = value;
					FireEvent(new EntityEvent.Linked(Position, value));
					if (value == null)
					{
						FireEvent(new EntityEvent.UnLinked(Position));
					}
				}
			}
		}

		/// <summary>
		/// All modifiers, keyed by Modifier.GetKey of their extension type and member name, each
		/// list in Modifier.Sort order.
		/// </summary>
		public Dictionary<int, List<Modifier>> Modifiers
		{
			get { return mModifiers; }
		}

		/// <summary>
		/// The tags set on the prefab followed by those added at runtime.
		/// </summary>
		public IEnumerable<Tag> Tags
		{
			get
			{
				if (m_tags != null)
				{
					foreach (Tag tag in m_tags)
					{
						if (tag != null)
						{
							yield return tag;
						}
					}
				}
				foreach (string tag in mTags)
				{
					yield return tag;
				}
			}
		}

		public Vector3 Position
		{
			get { return transform.position; }
		}

		/// <summary>
		/// The position of the entity's visual when it has one, else its position.
		/// </summary>
		public Vector3 Center
		{
			get
			{
				VisualExt visual = GetExtension<VisualExt>();
				return visual != null && visual.Visual != null ? visual.Position : Position;
			}
		}

		public Vector3 Forward
		{
			get { return transform.forward; }
		}

		public Vector3 Left
		{
			get { return -transform.right; }
		}

		public Vector3 Right
		{
			get { return transform.right; }
		}

		/// <summary>
		/// The NavMesh agent type the entity walks as: the override when one is set, else its own.
		/// </summary>
		public int AgentTypeID
		{
			get { return mAgentTypeIDOverride != kNoAgentTypeIDOverride ? mAgentTypeIDOverride : m_agentTypeID; }
		}

		/// <summary>
		/// -1 clears the override.
		/// </summary>
		public int AgentTypeIDOverride
		{
			get { return mAgentTypeIDOverride; }
			set { mAgentTypeIDOverride = value; }
		}

		public Animator Animator
		{
			get { return m_animator; }
		}

		public float AnimationSpeed
		{
			get { return mAnimationSpeed; }
			set
			{
				mAnimationSpeed = value;
				if (m_animator != null)
				{
					m_animator.speed = value;
				}
			}
		}

		#endregion
		#region Lifecycle

		/// <summary>
		/// Initializes a fresh entity and its extensions, in the Simulation's extension initialize
		/// order. Returns false, doing nothing, when the entity was initialized before.
		/// </summary>
		public bool Initialize()
		{
			if (mIsInitialized)
			{
				return false;
			}
			mIsInitialized = true;

			if (m_animator == null)
			{
				m_animator = FindOwnAnimator();
			}
			if (m_animator != null)
			{
				m_animator.speed = mAnimationSpeed;
			}

			foreach (Extension extension in InitializeOrder)
			{
				extension.Initialize();
			}
			return true;
		}

		/// <summary>
		/// Called by Simulation.SpawnEntity before Setup, for fresh and pooled instances alike. A
		/// pooled instance comes back to life here.
		/// </summary>
		public void PreSetup(SimulationPlayer player, Entity owner)
		{
			if (mIsShutdown)
			{
				Revive();
			}

			Player = player;
			Owner = owner;

			if (owner != null && GetExtension<FollowerExt>() != null && !owner.mFollowers.Contains(this))
			{
				owner.mFollowers.Add(this);
			}

			foreach (Extension extension in InitializeOrder)
			{
				extension.PreSetup();
			}
		}

		/// <summary>
		/// Sets up the extensions and fires Spawns. Runs once per life: further calls before the
		/// next Shutdown do nothing.
		/// </summary>
		public void Setup()
		{
			if (mIsSetup || mIsShutdown)
			{
				return;
			}
			mIsSetup = true;

			foreach (Extension extension in InitializeOrder)
			{
				extension.Setup();
			}

			FireEvent(new EntityEvent.Spawns(Position));
		}

		public void Process()
		{
			if (!mIsInitialized || mIsShutdown)
			{
				return;
			}

			mAge += Time.deltaTime;

			foreach (Extension extension in ProcessOrder)
			{
				extension.Process();
			}
		}

		public void FixedProcess()
		{
			if (!mIsInitialized || mIsShutdown)
			{
				return;
			}

			foreach (Extension extension in ProcessOrder)
			{
				extension.FixedProcess();
			}
		}

		public void PostProcess()
		{
			if (!mIsInitialized || mIsShutdown)
			{
				return;
			}

			foreach (Extension extension in ProcessOrder)
			{
				extension.PostProcess();
			}
		}

		/// <summary>
		/// Fires Despawns, shuts the extensions down and deactivates the GameObject, which then
		/// waits to be recycled or destroyed. Returns false when the entity was already shut down.
		/// </summary>
		public bool Shutdown()
		{
			if (mIsShutdown)
			{
				return false;
			}
			mIsShutdown = true;

			if (mOwner != null)
			{
				mOwner.mFollowers.Remove(this);
			}

			if (mIsInitialized)
			{
				FireEvent(new EntityEvent.Despawns(Position));

				foreach (Extension extension in InitializeOrder)
				{
					extension.Shutdown();
				}
			}

			gameObject.SetActive(false);
			return true;
		}

		/// <summary>
		/// Lets the extensions release what they hold before the GameObject is destroyed. Returns
		/// false when the entity was already destroyed.
		/// </summary>
		public bool Destroy()
		{
			if (mIsDestroyed)
			{
				return false;
			}
			mIsDestroyed = true;

			if (mIsInitialized)
			{
				foreach (Extension extension in InitializeOrder)
				{
					extension.Destroy();
				}
			}

			Array.Clear(mEvents, 0, mEvents.Length);
			return true;
		}

		/// <summary>
		/// Returns false when the entity was not disabled.
		/// </summary>
		public bool Enable()
		{
			if (!mIsDisabled)
			{
				return false;
			}
			mIsDisabled = false;

			foreach (Extension extension in InitializeOrder)
			{
				extension.Enable();
			}
			return true;
		}

		/// <summary>
		/// Returns false when the entity was already disabled.
		/// </summary>
		public bool Disable()
		{
			if (mIsDisabled)
			{
				return false;
			}
			mIsDisabled = true;

			foreach (Extension extension in InitializeOrder)
			{
				extension.Disable();
			}
			return true;
		}

		#endregion
		#region Data

		/// <summary>
		/// Replaces the entity's data and fires DataChange.
		/// </summary>
		public void SetData(EntityData data)
		{
			m_data = data;
			FireEvent(new EntityEvent.DataChange(Position));
		}

		/// <summary>
		/// Destroys the entities that follow this one (entities with a FollowerExt spawned with this
		/// entity as their owner) and empties the list.
		/// </summary>
		public void ClearFollowers()
		{
			List<Entity> followers = new List<Entity>(mFollowers);
			mFollowers.Clear();

			foreach (Entity follower in followers)
			{
				if (follower != null && !follower.IsShutdown && Game.Instance != null)
				{
					Game.Instance.Simulation.DestroyEntity(follower);
				}
			}
		}

		#endregion
		#region Extensions

		public T GetExtension<T>() where T : Extension
		{
			List<Extension> extensions = Extensions;
			for (int i = 0; i < extensions.Count; ++i)
			{
				T extension = extensions[i] as T;
				if (extension != null)
				{
					return extension;
				}
			}
			return null;
		}

		/// <summary>
		/// Clears the list and fills it with every extension of type T; true when any was found.
		/// </summary>
		public bool GetExtensions<T>(List<T> output) where T : Extension
		{
			output.Clear();

			List<Extension> extensions = Extensions;
			for (int i = 0; i < extensions.Count; ++i)
			{
				T extension = extensions[i] as T;
				if (extension != null)
				{
					output.Add(extension);
				}
			}
			return output.Count > 0;
		}

		/// <summary>
		/// The first extension that is of the given type or derives from it; null when none is.
		/// </summary>
		public Extension GetExtensionByType(Type type)
		{
			if (type == null)
			{
				return null;
			}

			List<Extension> extensions = Extensions;
			for (int i = 0; i < extensions.Count; ++i)
			{
				if (type.IsInstanceOfType(extensions[i]))
				{
					return extensions[i];
				}
			}
			return null;
		}

		/// <summary>
		/// The field or property named memberName (exact case first, then any case) on the type
		/// named typeName or its bases; null when either is unknown. Lookups are cached.
		/// </summary>
		public static MemberInfo GetMemberInfo(string typeName, string memberName)
		{
			if (string.IsNullOrEmpty(typeName) || string.IsNullOrEmpty(memberName))
			{
				return null;
			}

			string key = string.Concat(typeName, ".", memberName);
			MemberInfo member;
			if (!sMemberInfos.TryGetValue(key, out member))
			{
				Type type = Type.GetType(typeName);
				member = type != null ? FindMember(type, memberName, StringComparison.Ordinal) ?? FindMember(type, memberName, StringComparison.OrdinalIgnoreCase) : null;
				sMemberInfos.Add(key, member);
			}
			return member;
		}

		#endregion
		#region Events

		/// <summary>
		/// Adds a handler for one event type. The same handler registered twice is called twice.
		/// </summary>
		public void RegisterEvent(EntityEvent.EventType type, EventHandler handler)
		{
			int eventType = (int)type;
			if (eventType >= 0 && eventType < mEvents.Length)
			{
				mEvents[eventType] += handler;
			}
		}

		public void UnregisterEvent(EntityEvent.EventType type, EventHandler handler)
		{
			int eventType = (int)type;
			if (eventType >= 0 && eventType < mEvents.Length)
			{
				mEvents[eventType] -= handler;
			}
		}

		/// <summary>
		/// Calls the handlers of the event's type in registration order. Handlers added or removed
		/// while it runs take effect from the next event.
		/// </summary>
		public void FireEvent(EntityEvent entityEvent)
		{
			if (!mEventsEnabled || entityEvent == null)
			{
				return;
			}

			int eventType = (int)entityEvent.Type;
			if (eventType >= 0 && eventType < mEvents.Length)
			{
				EventHandler handler = mEvents[eventType];
				if (handler != null)
				{
					handler(this, entityEvent);
				}
			}
		}

		#endregion
		#region Modifiers

		/// <summary>
		/// Adds a copy of the modifier bound to this entity, so later changes to the given object
		/// do not reach it, and fires GainsModifier.
		/// </summary>
		public void AddModifier(Modifier modifier)
		{
			if (ReferenceEquals(modifier, null))
			{
				return;
			}

			Type type = string.IsNullOrEmpty(modifier.typeName) ? null : Type.GetType(modifier.typeName);
			if (type == null || string.IsNullOrEmpty(modifier.memberName))
			{
				Debug.LogWarningFormat("Unknown Modifier target: {0}.{1}", modifier.typeName, modifier.memberName);
				return;
			}

			int key = Modifier.GetKey(type, modifier.memberName);
			List<Modifier> modifiers;
			if (!mModifiers.TryGetValue(key, out modifiers))
			{
				modifiers = new List<Modifier>();
				mModifiers.Add(key, modifiers);
			}

			Modifier copy = new Modifier(modifier, this);
			modifiers.Add(copy);
			StableSort(modifiers, Modifier.Sort);

			FireEvent(new EntityEvent.GainsModifier(Position, key, copy));
		}

		/// <summary>
		/// Removes every modifier with this id, firing LosesModifier for each; true when any was
		/// removed.
		/// </summary>
		public bool RemoveModifier(string id)
		{
			bool removed = false;
			foreach (KeyValuePair<int, List<Modifier>> pair in new List<KeyValuePair<int, List<Modifier>>>(mModifiers))
			{
				List<Modifier> modifiers = pair.Value;
				for (int i = 0; i < modifiers.Count; )
				{
					Modifier modifier = modifiers[i];
					if (IsModifierID(modifier, id))
					{
						modifiers.RemoveAt(i);
						removed = true;
						FireEvent(new EntityEvent.LosesModifier(Position, pair.Key, modifier));
					}
					else
					{
						++i;
					}
				}
				if (modifiers.Count == 0)
				{
					mModifiers.Remove(pair.Key);
				}
			}
			return removed;
		}

		public bool HasModifier(string id)
		{
			return GetModifier(id) != null;
		}

		/// <summary>
		/// The first modifier with this id, null when there is none.
		/// </summary>
		public Modifier GetModifier(string id)
		{
			foreach (List<Modifier> modifiers in mModifiers.Values)
			{
				foreach (Modifier modifier in modifiers)
				{
					if (IsModifierID(modifier, id))
					{
						return modifier;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The value of a member of an extension type (or of Entity) after the modifiers that target
		/// it, applied in Modifier.Sort order the way Modifier defines for bool, short, int and float.
		/// Any other type, or a member no modifier targets, gives the value back unchanged.
		/// </summary>
		public T GetModifiedValue<T>(Type type, string memberName, T value)
		{
			List<Modifier> modifiers;
			if (mModifiers.Count == 0 || type == null || memberName == null
				|| !mModifiers.TryGetValue(Modifier.GetKey(type, memberName), out modifiers) || modifiers.Count == 0)
			{
				return value;
			}

			object boxed = value;
			if (boxed is float)
			{
				return (T)(object)Modifier.GetModifiedValue((float)boxed, modifiers);
			}
			if (boxed is int)
			{
				return (T)(object)Modifier.GetModifiedValue((int)boxed, modifiers);
			}
			if (boxed is bool)
			{
				return (T)(object)Modifier.GetModifiedValue((bool)boxed, modifiers);
			}
			if (boxed is short)
			{
				return (T)(object)Modifier.GetModifiedValue((short)boxed, modifiers);
			}
			return value;
		}

		#endregion
		#region Tags

		public bool HasTag(string tag)
		{
			if (string.IsNullOrEmpty(tag))
			{
				return false;
			}
			if (m_tags != null)
			{
				foreach (Tag element in m_tags)
				{
					if (element != null && element.Value == tag)
					{
						return true;
					}
				}
			}
			return mTags.Contains(tag);
		}

		/// <summary>
		/// Adds a runtime tag. Each AddTag is undone by one RemoveTag of the same tag.
		/// </summary>
		public void AddTag(Tag tag)
		{
			if (tag != null && !string.IsNullOrEmpty(tag.Value))
			{
				mTags.Add(tag.Value);
			}
		}

		/// <summary>
		/// Removes one runtime tag; the tags set on the prefab stay.
		/// </summary>
		public void RemoveTag(Tag tag)
		{
			if (tag != null)
			{
				mTags.Remove(tag.Value);
			}
		}

		#endregion
		#region Animation

		/// <summary>
		/// Sets the trigger when the animator has it and fires AnimationTriggerChange, so entities
		/// that mirror this one's animation follow.
		/// </summary>
		public void SetAnimationTrigger(string name)
		{
			if (m_animator != null && m_animator.HasParameter(name))
			{
				m_animator.SetTrigger(name);
			}
			FireEvent(new EntityEvent.AnimationTriggerChange(Position, name));
		}

		public void SetAnimationState(string name, bool value = true)
		{
			if (m_animator != null && m_animator.HasParameter(name))
			{
				m_animator.SetBool(name, value);
			}
			FireEvent(new EntityEvent.AnimationStateChange(Position, name, value));
		}

		/// <summary>
		/// Sets a float parameter, or an int parameter to the rounded value.
		/// </summary>
		public void SetAnimationValue(string name, float value)
		{
			if (m_animator != null)
			{
				foreach (AnimatorControllerParameter parameter in m_animator.parameters)
				{
					if (parameter.name == name)
					{
						if (parameter.type == AnimatorControllerParameterType.Float)
						{
							m_animator.SetFloat(name, value);
						}
						else if (parameter.type == AnimatorControllerParameterType.Int)
						{
							m_animator.SetInteger(name, Mathf.RoundToInt(value));
						}
						break;
					}
				}
			}
			FireEvent(new EntityEvent.AnimationValueChange(Position, name, value));
		}

		public void SetAnimationValue(string name, int value)
		{
			SetAnimationValue(name, (float)value);
		}

		/// <summary>
		/// Evaluates the animator at once (so a trigger just set takes effect this frame) and fires
		/// AnimationUpdate.
		/// </summary>
		public void UpdateAnimator()
		{
			if (m_animator != null)
			{
				m_animator.Update(0.0f);
			}
			FireEvent(new EntityEvent.AnimationUpdate(Position));
		}

		/// <summary>
		/// Resets the animator to its defaults and fires AnimationRebind.
		/// </summary>
		public void RebindAnimator()
		{
			if (m_animator != null)
			{
				m_animator.Rebind();
				m_animator.speed = mAnimationSpeed;
			}
			FireEvent(new EntityEvent.AnimationRebind(Position));
		}

		#endregion
		#region Items

		/// <summary>
		/// Fills items with the item data of this entity's status effects and equipment.
		/// </summary>
		public bool GetItems(List<ItemData> items)
		{
			return InventoryExt.GetItems(this, items);
		}

		public int GetItemCount(ItemData.ItemHint hint)
		{
			return InventoryExt.GetItemCount(this, hint);
		}

		public bool HasItem(ItemData item)
		{
			return InventoryExt.HasItem(this, item);
		}

		/// <summary>
		/// The status effect or equipment entity of this entity that carries the item, null when
		/// there is none.
		/// </summary>
		public Entity GetItem(ItemData item)
		{
			return InventoryExt.GetItem(this, item);
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// The extensions on this GameObject, in component order.
		/// </summary>
		private List<Extension> Extensions
		{
			get
			{
				if (mExtensions == null)
				{
					mExtensions = new List<Extension>(GetComponents<Extension>());
				}
				return mExtensions;
			}
		}

		private List<Extension> InitializeOrder
		{
			get
			{
				if (mInitializeOrder == null)
				{
					mInitializeOrder = new List<Extension>(Extensions);
					Simulation simulation = Game.Instance != null ? Game.Instance.Simulation : null;
					if (simulation != null)
					{
						StableSort(mInitializeOrder, simulation.ExtensionInitCompare);
					}
				}
				return mInitializeOrder;
			}
		}

		private List<Extension> ProcessOrder
		{
			get
			{
				if (mProcessOrder == null)
				{
					mProcessOrder = new List<Extension>(Extensions);
					Simulation simulation = Game.Instance != null ? Game.Instance.Simulation : null;
					if (simulation != null)
					{
						StableSort(mProcessOrder, simulation.ExtensionProcessCompare);
					}
				}
				return mProcessOrder;
			}
		}

		/// <summary>
		/// Brings a shut down (pooled) entity back to a fresh life before it is set up again.
		/// </summary>
		private void Revive()
		{
			mIsShutdown = false;
			mIsSetup = false;
			mIsDisabled = false;
			mAlive = true;
			mEventsEnabled = true;
			mAge = 0.0f;
			mAgentTypeIDOverride = kNoAgentTypeIDOverride;
			mLink = null;
			KillerSource = null;
			KillerOrigin = null;
			mModifiers.Clear();
			mTags.Clear();
			mFollowers.Clear();
		}

		/// <summary>
		/// The first animator at or below this entity that does not belong to a nested entity.
		/// </summary>
		private Animator FindOwnAnimator()
		{
			foreach (Animator animator in GetComponentsInChildren<Animator>(true))
			{
				if (animator.GetComponentInParent<Entity>(true) == this)
				{
					return animator;
				}
			}
			return null;
		}

		private static bool IsModifierID(Modifier modifier, string id)
		{
			return string.Equals(modifier.id, id, StringComparison.OrdinalIgnoreCase);
		}

		private static MemberInfo FindMember(Type type, string memberName, StringComparison comparison)
		{
			const BindingFlags kFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for (Type current = type; current != null; current = current.BaseType)
			{
				foreach (MemberInfo member in current.GetMembers(kFlags))
				{
					if ((member.MemberType == MemberTypes.Field || member.MemberType == MemberTypes.Property)
						&& string.Equals(member.Name, memberName, comparison))
					{
						return member;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Insertion sort, so elements that compare equal keep their order.
		/// </summary>
		private static void StableSort<T>(List<T> list, Comparison<T> comparison)
		{
			for (int i = 1; i < list.Count; ++i)
			{
				T item = list[i];
				int j = i - 1;
				while (j >= 0 && comparison(list[j], item) > 0)
				{
					list[j + 1] = list[j];
					--j;
				}
				list[j + 1] = item;
			}
		}

		#endregion
	}
}
