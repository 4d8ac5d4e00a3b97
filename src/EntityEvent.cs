/*
 * Defines the payload objects passed around as entity events: an abstract base that holds an
 * EventType tag and a Unity world position, and one nested class per kind of event that adds the
 * fields that kind carries. Each nested constructor passes its own same-named EventType member and
 * the position up to the base constructor, so a freshly built event's Type matches its runtime
 * class. Code that receives an EntityEvent can therefore switch on Type and cast to the matching
 * nested class to read its fields. No constructor checks its arguments: entity references,
 * including null, and numbers are stored exactly as given in public, writable fields. The
 * EventType enum gives every kind a fixed integer, with one implicit value, and ends with a Count
 * sentinel.
 */
using System;
using UnityEngine;
namespace Landetor
{
	/// <summary>
	/// Abstract, so an instance only ever exists as one of the nested classes; the base keeps just
	/// the shared tag and position, and every other field lives on the subclass named by Type.
	/// </summary>
	public abstract class EntityEvent
	{
		/// <summary>
		/// The only collision event that also keeps Unity's Collision object, so contact details
		/// are available here. ExitCollides and StayCollides carry just the other entity.
		/// </summary>
		public class Collides : EntityEvent
		{
			public Entity Collider;

			/// <summary>
			/// Held by reference as passed in; nothing here copies it or reads contact data out of
			/// it.
			/// </summary>
			public Collision Collision;

			public Collides(Vector3 position, Entity collider, Collision collision) : base(EventType.Collides, position)
			{
				this.Collider = collider;
				this.Collision = collision;
			}
		}

		/// <summary>
		/// Same shape as StayCollides below; the two differ only in the EventType they pass up.
		/// </summary>
		public class ExitCollides : EntityEvent
		{
			public Entity Collider;

			public ExitCollides(Vector3 position, Entity collider) : base(EventType.ExitCollides, position)
			{
				this.Collider = collider;
			}
		}

		public class StayCollides : EntityEvent
		{
			public Entity Collider;

			public StayCollides(Vector3 position, Entity collider) : base(EventType.StayCollides, position)
			{
				this.Collider = collider;
			}
		}

		/// <summary>
		/// Trigger counterpart of Collides with no Collision payload. The enum has enter and exit
		/// kinds for triggers but no stay kind.
		/// </summary>
		public class Triggers : EntityEvent
		{
			public Entity Trigger;

			public Triggers(Vector3 position, Entity trigger) : base(EventType.Triggers, position)
			{
				this.Trigger = trigger;
			}
		}

		public class ExitTriggers : EntityEvent
		{
			public Entity Trigger;

			public ExitTriggers(Vector3 position, Entity trigger) : base(EventType.ExitTriggers, position)
			{
				this.Trigger = trigger;
			}
		}

		/// <summary>
		/// Source and Origin are stored as two independent references. The constructor does not
		/// relate them, so they may point at the same entity, different entities or null.
		/// </summary>
		public class Attacked : EntityEvent
		{
			public Entity Source;

			public Entity Origin;

			public Attacked(Vector3 position, Entity source, Entity origin) : base(EventType.Attacked, position)
			{
				this.Source = source;
				this.Origin = origin;
			}
		}

		/// <summary>
		/// DamageAmount and HPDelta are kept as separate numbers and neither is derived from the
		/// other here. A receiver that needs the actual change in hit points reads HPDelta rather
		/// than assuming it equals DamageAmount.
		/// </summary>
		public class TakesDamage : EntityEvent
		{
			public Entity Attacker;

			public int DamageAmount;

			public int HPDelta;

			public HealthExt.DamageType DamageType;

			public TakesDamage(Vector3 position, Entity attacker, int damageAmount, int hpDelta, HealthExt.DamageType damageType) : base(EventType.TakesDamage, position)
			{
				this.Attacker = attacker;
				this.DamageAmount = damageAmount;
				this.HPDelta = hpDelta;
				this.DamageType = damageType;
			}
		}

		/// <summary>
		/// Carries victim, amount and damage type, but unlike TakesDamage it has no HPDelta field.
		/// </summary>
		public class DealsDamage : EntityEvent
		{
			public Entity Victim;

			public int DamageAmount;

			public HealthExt.DamageType DamageType;

			public DealsDamage(Vector3 position, Entity victim, int damageAmount, HealthExt.DamageType damageType) : base(EventType.DealsDamage, position)
			{
				this.Victim = victim;
				this.DamageAmount = damageAmount;
				this.DamageType = damageType;
			}
		}

		/// <summary>
		/// Generic hit that carries its DamageType as a field. HitPhysical, HitFire, HitIce,
		/// HitLightning and HitExplosive below encode the kind in their EventType instead and have
		/// no DamageType field.
		/// </summary>
		public class Hit : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public int DamageAmount;

			public HealthExt.DamageType DamageType;

			public Hit(Vector3 position, Entity hitter, Entity source, int damageAmount, HealthExt.DamageType damageType) : base(EventType.Hit, position)
			{
				this.Hitter = hitter;
				this.Source = source;
				this.DamageAmount = damageAmount;
				this.DamageType = damageType;
			}
		}

		/// <summary>
		/// Same fields as Hit minus DamageType; the physical kind is implied by
		/// EventType.HitPhysical.
		/// </summary>
		public class HitPhysical : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public int DamageAmount;

			public HitPhysical(Vector3 position, Entity hitter, Entity source, int damageAmount) : base(EventType.HitPhysical, position)
			{
				this.Hitter = hitter;
				this.Source = source;
				this.DamageAmount = damageAmount;
			}
		}

		public class HitFire : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public int DamageAmount;

			public HitFire(Vector3 position, Entity hitter, Entity source, int damageAmount) : base(EventType.HitFire, position)
			{
				this.Hitter = hitter;
				this.Source = source;
				this.DamageAmount = damageAmount;
			}
		}

		public class HitIce : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public int DamageAmount;

			public HitIce(Vector3 position, Entity hitter, Entity source, int damageAmount) : base(EventType.HitIce, position)
			{
				this.Hitter = hitter;
				this.Source = source;
				this.DamageAmount = damageAmount;
			}
		}

		public class HitLightning : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public int DamageAmount;

			public HitLightning(Vector3 position, Entity hitter, Entity source, int damageAmount) : base(EventType.HitLightning, position)
			{
				this.Hitter = hitter;
				this.Source = source;
				this.DamageAmount = damageAmount;
			}
		}

		public class HitExplosive : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public int DamageAmount;

			public HitExplosive(Vector3 position, Entity hitter, Entity source, int damageAmount) : base(EventType.HitExplosive, position)
			{
				this.Hitter = hitter;
				this.Source = source;
				this.DamageAmount = damageAmount;
			}
		}

		/// <summary>
		/// HitInvulnerable, HitBlocked and HitAbsorbed carry no damage amount, only the hitting
		/// entity and its source.
		/// </summary>
		public class HitInvulnerable : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public HitInvulnerable(Vector3 position, Entity hitter, Entity source) : base(EventType.HitInvulnerable, position)
			{
				this.Hitter = hitter;
				this.Source = source;
			}
		}

		public class HitBlocked : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public HitBlocked(Vector3 position, Entity hitter, Entity source) : base(EventType.HitBlocked, position)
			{
				this.Hitter = hitter;
				this.Source = source;
			}
		}

		public class HitAbsorbed : EntityEvent
		{
			public Entity Hitter;

			public Entity Source;

			public HitAbsorbed(Vector3 position, Entity hitter, Entity source) : base(EventType.HitAbsorbed, position)
			{
				this.Hitter = hitter;
				this.Source = source;
			}
		}

		/// <summary>
		/// Mirrors TakesDamage: HealAmount and HPDelta are stored side by side as given, and it
		/// also carries a DamageType.
		/// </summary>
		public class Healed : EntityEvent
		{
			public Entity Healer;

			public Entity Source;

			public int HealAmount;

			public int HPDelta;

			public HealthExt.DamageType DamageType;

			public Healed(Vector3 position, Entity healer, Entity source, int healAmount, int hpDelta, HealthExt.DamageType damageType) : base(EventType.Healed, position)
			{
				this.Healer = healer;
				this.Source = source;
				this.HealAmount = healAmount;
				this.HPDelta = hpDelta;
				this.DamageType = damageType;
			}
		}

		/// <summary>
		/// Position-only event: the base Type and Position are the whole payload, as with Spawns,
		/// Despawns, Teleports, Timer, Opened, Closed and Jumps.
		/// </summary>
		public class LimitReached : EntityEvent
		{
			public LimitReached(Vector3 position) : base(EventType.LimitReached, position)
			{
			}
		}

		public class Spawns : EntityEvent
		{
			public Spawns(Vector3 position) : base(EventType.Spawns, position)
			{
			}
		}

		public class Despawns : EntityEvent
		{
			public Despawns(Vector3 position) : base(EventType.Despawns, position)
			{
			}
		}

		public class Dies : EntityEvent
		{
			public Entity Killer;

			public Dies(Vector3 position, Entity killer) : base(EventType.Dies, position)
			{
				this.Killer = killer;
			}
		}

		/// <summary>
		/// Pairs the ability entity with an ActivationStage value, so one event kind covers several
		/// stages of a single use.
		/// </summary>
		public class UsesAbility : EntityEvent
		{
			public Entity Ability;

			public ActivationStage ActivationStage;

			public UsesAbility(Vector3 position, Entity ability, ActivationStage activationStage) : base(EventType.UsesAbility, position)
			{
				this.Ability = ability;
				this.ActivationStage = activationStage;
			}
		}

		/// <summary>
		/// Slot is an arbitrary string stored as given; no format is enforced and it may be null.
		/// LosesAbility has the same shape.
		/// </summary>
		public class GainsAbility : EntityEvent
		{
			public Entity Ability;

			public string Slot;

			public GainsAbility(Vector3 position, Entity ability, string slot) : base(EventType.GainsAbility, position)
			{
				this.Ability = ability;
				this.Slot = slot;
			}
		}

		public class LosesAbility : EntityEvent
		{
			public Entity Ability;

			public string Slot;

			public LosesAbility(Vector3 position, Entity ability, string slot) : base(EventType.LosesAbility, position)
			{
				this.Ability = ability;
				this.Slot = slot;
			}
		}

		public class GainsGold : EntityEvent
		{
			public int GoldAmount;

			public GainsGold(Vector3 position, int goldAmount) : base(EventType.GainsGold, position)
			{
				this.GoldAmount = goldAmount;
			}
		}

		public class LosesGold : EntityEvent
		{
			public int GoldAmount;

			public LosesGold(Vector3 position, int goldAmount) : base(EventType.LosesGold, position)
			{
				this.GoldAmount = goldAmount;
			}
		}

		/// <summary>
		/// Unlike GainsGold and LosesGold, this carries a DataObject rather than an amount.
		/// </summary>
		public class GoldStolen : EntityEvent
		{
			public DataObject Data;

			public GoldStolen(Vector3 position, DataObject data) : base(EventType.GoldStolen, position)
			{
				this.Data = data;
			}
		}

		public class GainsBomb : EntityEvent
		{
			public int BombAmount;

			public GainsBomb(Vector3 position, int bombAmount) : base(EventType.GainsBomb, position)
			{
				this.BombAmount = bombAmount;
			}
		}

		public class LosesBomb : EntityEvent
		{
			public int BombAmount;

			public LosesBomb(Vector3 position, int bombAmount) : base(EventType.LosesBomb, position)
			{
				this.BombAmount = bombAmount;
			}
		}

		/// <summary>
		/// Thorium events store a plain int Amount; the sign is whatever the caller passes, since
		/// the constructor does not check it.
		/// </summary>
		public class GainsThorium : EntityEvent
		{
			public int Amount;

			public GainsThorium(Vector3 position, int amount) : base(EventType.GainsThorium, position)
			{
				this.Amount = amount;
			}
		}

		public class LosesThorium : EntityEvent
		{
			public int Amount;

			public LosesThorium(Vector3 position, int amount) : base(EventType.LosesThorium, position)
			{
				this.Amount = amount;
			}
		}

		/// <summary>
		/// Picker is the entity that did the picking up. PicksUp further down instead names the
		/// picked entity (Pickee) and carries its ItemData.
		/// </summary>
		public class PickedUp : EntityEvent
		{
			public Entity Picker;

			public string Slot;

			public PickedUp(Vector3 position, Entity picker, string slot) : base(EventType.PickedUp, position)
			{
				this.Picker = picker;
				this.Slot = slot;
			}
		}

		public class Dropped : EntityEvent
		{
			public Entity Dropper;

			public Dropped(Vector3 position, Entity dropper) : base(EventType.Dropped, position)
			{
				this.Dropper = dropper;
			}
		}

		public class Teleports : EntityEvent
		{
			public Teleports(Vector3 position) : base(EventType.Teleports, position)
			{
			}
		}

		/// <summary>
		/// Carries two positions: the base Position and LandPoint, stored independently, plus the
		/// hole entity.
		/// </summary>
		public class Falls : EntityEvent
		{
			public Vector3 LandPoint;
			public Entity Hole;

			public Falls(Vector3 position, Vector3 landPoint, Entity hole) : base(EventType.Falls, position)
			{
				this.LandPoint = landPoint;
				this.Hole = hole;
			}
		}

		public class Lands : EntityEvent
		{
			public Entity Landee;

			public Lands(Vector3 position, Entity landee) : base(EventType.Lands, position)
			{
				this.Landee = landee;
			}
		}

		public class Equipped : EntityEvent
		{
			public Entity Equipper;

			public Equipped(Vector3 position, Entity equipper) : base(EventType.Equipped, position)
			{
				this.Equipper = equipper;
			}
		}

		public class Unequipped : EntityEvent
		{
			public Entity Unequipper;

			public Unequipped(Vector3 position, Entity unequipper) : base(EventType.Unequipped, position)
			{
				this.Unequipper = unequipper;
			}
		}

		/// <summary>
		/// GainsEquipment records a slot string, but LosesEquipment has no slot field, so a loss
		/// event identifies the item only by entity.
		/// </summary>
		public class GainsEquipment : EntityEvent
		{
			public Entity Equipment;

			public string Slot;

			public GainsEquipment(Vector3 position, Entity equipment, string slot) : base(EventType.GainsEquipment, position)
			{
				this.Equipment = equipment;
				this.Slot = slot;
			}
		}

		public class LosesEquipment : EntityEvent
		{
			public Entity Equipment;

			public LosesEquipment(Vector3 position, Entity equipment) : base(EventType.LosesEquipment, position)
			{
				this.Equipment = equipment;
			}
		}

		public class GainsIngredient : EntityEvent
		{
			public Entity Ingredient;

			public GainsIngredient(Vector3 position, Entity ingredient) : base(EventType.GainsIngredient, position)
			{
				this.Ingredient = ingredient;
			}
		}

		public class LosesIngredient : EntityEvent
		{
			public Entity Ingredient;

			public LosesIngredient(Vector3 position, Entity ingredient) : base(EventType.LosesIngredient, position)
			{
				this.Ingredient = ingredient;
			}
		}

		public class GainsRecipe : EntityEvent
		{
			public Entity Recipe;

			public GainsRecipe(Vector3 position, Entity recipe) : base(EventType.GainsRecipe, position)
			{
				this.Recipe = recipe;
			}
		}

		public class LosesRecipe : EntityEvent
		{
			public Entity Recipe;

			public LosesRecipe(Vector3 position, Entity recipe) : base(EventType.LosesRecipe, position)
			{
				this.Recipe = recipe;
			}
		}

		/// <summary>
		/// Declared here, but its enum value is 119. Because every enum member except Prays has an
		/// explicit value, the order of declaration has no effect on the numbers.
		/// </summary>
		public class AnimationUpdate : EntityEvent
		{
			public AnimationUpdate(Vector3 position) : base(EventType.AnimationUpdate, position)
			{
			}
		}

		public class AnimationRebind : EntityEvent
		{
			public AnimationRebind(Vector3 position) : base(EventType.AnimationRebind, position)
			{
			}
		}

		/// <summary>
		/// The three animation-change kinds differ by value type: this one a float,
		/// AnimationStateChange a bool, AnimationTriggerChange only a name.
		/// </summary>
		public class AnimationValueChange : EntityEvent
		{
			public string Name;

			public float Value;

			public AnimationValueChange(Vector3 position, string name, float value) : base(EventType.AnimationValueChange, position)
			{
				this.Name = name;
				this.Value = value;
			}
		}

		public class AnimationStateChange : EntityEvent
		{
			public string Name;

			public bool Value;

			public AnimationStateChange(Vector3 position, string name, bool value) : base(EventType.AnimationStateChange, position)
			{
				this.Name = name;
				this.Value = value;
			}
		}

		public class AnimationTriggerChange : EntityEvent
		{
			public string Name;

			public AnimationTriggerChange(Vector3 position, string name) : base(EventType.AnimationTriggerChange, position)
			{
				this.Name = name;
			}
		}

		/// <summary>
		/// PromptType comes from InteractableExt.PromptType and is stored unchanged alongside the
		/// prompting entity.
		/// </summary>
		public class Prompted : EntityEvent
		{
			public Entity Prompter;

			public InteractableExt.PromptType PromptType;

			public Prompted(Vector3 position, Entity prompter, InteractableExt.PromptType promptType) : base(EventType.Prompted, position)
			{
				this.Prompter = prompter;
				this.PromptType = promptType;
			}
		}

		public class Timer : EntityEvent
		{
			public Timer(Vector3 position) : base(EventType.Timer, position)
			{
			}
		}

		public class Opened : EntityEvent
		{
			public Opened(Vector3 position) : base(EventType.Opened, position)
			{
			}
		}

		public class Closed : EntityEvent
		{
			public Closed(Vector3 position) : base(EventType.Closed, position)
			{
			}
		}

		public class Jumps : EntityEvent
		{
			public Jumps(Vector3 position) : base(EventType.Jumps, position)
			{
			}
		}

		/// <summary>
		/// Unlike Falls, which records the hole and a landing point, this records the hole and the
		/// entity that fell in.
		/// </summary>
		public class FallsIn : EntityEvent
		{
			public Entity Hole;

			public Entity Faller;

			public FallsIn(Vector3 position, Entity hole, Entity faller) : base(EventType.FallsIn, position)
			{
				this.Hole = hole;
				this.Faller = faller;
			}
		}

		public class GainsScrap : EntityEvent
		{
			public int Amount;

			public GainsScrap(Vector3 position, int amount) : base(EventType.GainsScrap, position)
			{
				this.Amount = amount;
			}
		}

		public class LosesScrap : EntityEvent
		{
			public int Amount;

			public LosesScrap(Vector3 position, int amount) : base(EventType.LosesScrap, position)
			{
				this.Amount = amount;
			}
		}

		/// <summary>
		/// Name-only event, distinct from the AnimationValueChange/StateChange/TriggerChange kinds
		/// by its own EventType.Animation value.
		/// </summary>
		public class Animation : EntityEvent
		{
			public string Name;

			public Animation(Vector3 position, string name) : base(EventType.Animation, position)
			{
				this.Name = name;
			}
		}

		public class GainsKey : EntityEvent
		{
			public int Amount;

			public GainsKey(Vector3 position, int amount) : base(EventType.GainsKey, position)
			{
				this.Amount = amount;
			}
		}

		public class LosesKey : EntityEvent
		{
			public int Amount;

			public LosesKey(Vector3 position, int amount) : base(EventType.LosesKey, position)
			{
				this.Amount = amount;
			}
		}

		/// <summary>
		/// Frenzy amounts are floats, unlike the int amounts of gold, bombs, keys, scrap and mana.
		/// </summary>
		public class GainsFrenzy : EntityEvent
		{
			public float Amount;

			public GainsFrenzy(Vector3 position, float amount) : base(EventType.GainsFrenzy, position)
			{
				this.Amount = amount;
			}
		}

		public class LosesFrenzy : EntityEvent
		{
			public float Amount;

			public LosesFrenzy(Vector3 position, float amount) : base(EventType.LosesFrenzy, position)
			{
				this.Amount = amount;
			}
		}

		public class LandedOn : EntityEvent
		{
			public Entity Lander;

			public LandedOn(Vector3 position, Entity lander) : base(EventType.LandedOn, position)
			{
				this.Lander = lander;
			}
		}

		public class AudioMarker : EntityEvent
		{
			public string Name;

			public AudioMarker(Vector3 position, string name) : base(EventType.AudioMarker, position)
			{
				this.Name = name;
			}
		}

		/// <summary>
		/// Amount, Total and TotalDelta are three independent ints stored as passed. For example,
		/// given amount 5, total 12 and totalDelta 5, the event holds exactly 5, 12 and 5; nothing
		/// checks that 12 equals an earlier total plus 5 or that TotalDelta equals Amount.
		/// </summary>
		public class GainsResource : EntityEvent
		{
			public ResourceData ResourceData;

			public int Amount;

			public int Total;

			public int TotalDelta;

			public Entity Source;

			public GainsResource(Vector3 position, ResourceData data, int amount, int total, int totalDelta, Entity source) : base(EventType.GainsResource, position)
			{
				this.ResourceData = data;
				this.Amount = amount;
				this.Total = total;
				this.TotalDelta = totalDelta;
				Source = source;
			}
		}

		/// <summary>
		/// Same fields and same lack of cross-checks as GainsResource; only the EventType differs.
		/// </summary>
		public class LosesResource : EntityEvent
		{
			public ResourceData ResourceData;

			public int Amount;

			public int Total;

			public int TotalDelta;

			public Entity Source;

			public LosesResource(Vector3 position, ResourceData data, int amount, int total, int totalDelta, Entity source) : base(EventType.LosesResource, position)
			{
				this.ResourceData = data;
				this.Amount = amount;
				this.Total = total;
				this.TotalDelta = totalDelta;
				this.Source = source;
			}
		}

		/// <summary>
		/// Pickee is the entity being picked and Data its ItemData. The two are stored separately,
		/// so they are not checked to belong together.
		/// </summary>
		public class PicksUp : EntityEvent
		{
			public Entity Pickee;

			public ItemData Data;

			public PicksUp(Vector3 position, Entity pickee, ItemData data) : base(EventType.PicksUp, position)
			{
				this.Pickee = pickee;
				this.Data = data;
			}
		}

		public class Kills : EntityEvent
		{
			public Entity Killee;

			public Kills(Vector3 position, Entity killee) : base(EventType.Kills, position)
			{
				this.Killee = killee;
			}
		}

		/// <summary>
		/// Key is a plain int stored next to the Modifier; this class does not derive it from the
		/// modifier.
		/// </summary>
		public class GainsModifier : EntityEvent
		{
			public int Key;

			public Modifier Modifier;

			public GainsModifier(Vector3 position, int key, Modifier modifier) : base(EventType.GainsModifier, position)
			{
				this.Key = key;
				this.Modifier = modifier;
			}
		}

		public class LosesModifier : EntityEvent
		{
			public int Key;

			public Modifier Modifier;

			public LosesModifier(Vector3 position, int key, Modifier modifier) : base(EventType.LosesModifier, position)
			{
				this.Key = key;
				this.Modifier = modifier;
			}
		}

		public class Glanced : EntityEvent
		{
			public Entity Glancer;

			public HealthExt.DamageType DamageType;

			public Glanced(Vector3 position, Entity glancer, HealthExt.DamageType damageType) : base(EventType.Glanced, position)
			{
				this.Glancer = glancer;
				this.DamageType = damageType;
			}
		}

		/// <summary>
		/// The constructor parameter is named currentChargeLevel, but the value lands in
		/// ChargeLevel unchanged.
		/// </summary>
		public class AbilityCharge : EntityEvent
		{
			public Entity Ability;

			public float ChargeLevel;

			public AbilityCharge(Vector3 position, Entity ability, float currentChargeLevel) : base(EventType.AbilityCharge, position)
			{
				this.Ability = ability;
				this.ChargeLevel = currentChargeLevel;
			}
		}

		/// <summary>
		/// Data defaults to null, so a Custom event built with just a name carries no entity and a
		/// receiver reading Data must handle null. Name is the only thing that tells two Custom
		/// events apart.
		/// </summary>
		public class Custom : EntityEvent
		{
			public string Name;

			public Entity Data;

			public Custom(Vector3 position, string name, Entity data = null) : base(EventType.Custom, position)
			{
				this.Name = name;
				this.Data = data;
			}
		}

		/// <summary>
		/// Level is the number passed in; this class does not compute it. LevelDown has the same
		/// shape.
		/// </summary>
		public class LevelUp : EntityEvent
		{
			public Entity Leveller;

			public int Level;

			public LevelUp(Vector3 position, Entity leveller, int level) : base(EventType.LevelUp, position)
			{
				this.Leveller = leveller;
				this.Level = level;
			}
		}

		public class LevelDown : EntityEvent
		{
			public Entity Leveller;

			public int Level;

			public LevelDown(Vector3 position, Entity leveller, int level) : base(EventType.LevelDown, position)
			{
				this.Leveller = leveller;
				this.Level = level;
			}
		}

		/// <summary>
		/// Streak and Combo share a shape: an entity plus an int Count, separated only by
		/// EventType.
		/// </summary>
		public class Streak : EntityEvent
		{
			public Entity Streaker;

			public int Count;

			public Streak(Vector3 position, Entity streaker, int count) : base(EventType.Streak, position)
			{
				this.Streaker = streaker;
				this.Count = count;
			}
		}

		public class Combo : EntityEvent
		{
			public Entity Comboer;

			public int Count;

			public Combo(Vector3 position, Entity comboer, int count) : base(EventType.Combo, position)
			{
				this.Comboer = comboer;
				this.Count = count;
			}
		}

		public class CarryPayload : EntityEvent
		{
			public Entity Payload;

			public CarryPayload(Vector3 position, Entity payload) : base(EventType.CarryPayload, position)
			{
				this.Payload = payload;
			}
		}

		public class DropPayload : EntityEvent
		{
			public Entity Payload;

			public DropPayload(Vector3 position, Entity payload) : base(EventType.DropPayload, position)
			{
				this.Payload = payload;
			}
		}

		/// <summary>
		/// User is stored as given; no check ties it to the position passed to the base.
		/// </summary>
		public class Used : EntityEvent
		{
			public Entity User;

			public Used(Vector3 position, Entity user) : base(EventType.Used, position)
			{
				this.User = user;
			}
		}

		/// <summary>
		/// Begin and End are paired by name, but their enum values are 99 and 72, so they are not
		/// adjacent numbers. End adds a Success flag.
		/// </summary>
		public class Begin : EntityEvent
		{
			public Entity Entity;

			public Begin(Vector3 position, Entity entity) : base(EventType.Begin, position)
			{
				this.Entity = entity;
			}
		}

		public class End : EntityEvent
		{
			public Entity Entity;

			public bool Success;

			public End(Vector3 position, Entity entity, bool success) : base(EventType.End, position)
			{
				this.Entity = entity;
				this.Success = success;
			}
		}

		/// <summary>
		/// AbilityStateChanged carries an AbilityState and AbilityStageChanged an AbilityStage;
		/// these are two different enum types.
		/// </summary>
		public class AbilityStateChanged : EntityEvent
		{
			public Entity Entity;

			public AbilityState State;

			public AbilityStateChanged(Vector3 position, Entity entity, AbilityState state) : base(EventType.AbilityStateChanged, position)
			{
				this.Entity = entity;
				this.State = state;
			}
		}

		public class AbilityStageChanged : EntityEvent
		{
			public Entity Entity;

			public AbilityStage Stage;

			public AbilityStageChanged(Vector3 position, Entity entity, AbilityStage stage) : base(EventType.AbilityStageChanged, position)
			{
				this.Entity = entity;
				this.Stage = stage;
			}
		}

		public class GainsMana : EntityEvent
		{
			public int Amount;

			public GainsMana(Vector3 position, int amount) : base(EventType.GainsMana, position)
			{
				this.Amount = amount;
			}
		}

		public class LosesMana : EntityEvent
		{
			public int Amount;

			public LosesMana(Vector3 position, int amount) : base(EventType.LosesMana, position)
			{
				this.Amount = amount;
			}
		}

		public class Poisoned : EntityEvent
		{
			public Poisoned(Vector3 position) : base(EventType.Poisoned, position)
			{
			}
		}

		/// <summary>
		/// Holds both the live status-effect entity and the prefab it came from, plus the source
		/// entity, as three separate references.
		/// </summary>
		public class GainsStatusEffect : EntityEvent
		{
			public Entity Source;

			public Entity StatusEffect;

			public Entity StatusEffectPrefab;

			public GainsStatusEffect(Vector3 position, Entity source, Entity statusEffect, Entity statusEffectPrefab) : base(EventType.GainsStatusEffect, position)
			{
				this.Source = source;
				this.StatusEffect = statusEffect;
				this.StatusEffectPrefab = statusEffectPrefab;
			}
		}

		public class LosesStatusEffect : EntityEvent
		{
			public Entity StatusEffect;

			public LosesStatusEffect(Vector3 position, Entity statusEffect) : base(EventType.LosesStatusEffect, position)
			{
				this.StatusEffect = statusEffect;
			}
		}

		public class Stunned : EntityEvent
		{
			public Stunned(Vector3 position) : base(EventType.Stunned, position)
			{
			}
		}

		/// <summary>
		/// Linked names the linked entity, while UnLinked below carries only a position, so an
		/// unlink event does not say what was unlinked.
		/// </summary>
		public class Linked : EntityEvent
		{
			public Entity Link;

			public Linked(Vector3 position, Entity link) : base(EventType.Linked, position)
			{
				this.Link = link;
			}
		}

		public class UnLinked : EntityEvent
		{
			public UnLinked(Vector3 position) : base(EventType.UnLinked, position)
			{

			}
		}

		/// <summary>
		/// Five surface-specific footstep kinds (dirt, stone, water, oil, sand) plus a generic
		/// Footstep, all position-only.
		/// </summary>
		public class FootstepDirt : EntityEvent
		{
			public FootstepDirt(Vector3 position) : base(EventType.FootstepDirt, position)
			{
			}
		}

		public class FootstepStone : EntityEvent
		{
			public FootstepStone(Vector3 position) : base(EventType.FootstepStone, position)
			{
			}
		}

		public class FootstepWater : EntityEvent
		{
			public FootstepWater(Vector3 position) : base(EventType.FootstepWater, position)
			{
			}
		}

		public class FootstepOil : EntityEvent
		{
			public FootstepOil(Vector3 position) : base(EventType.FootstepOil, position)
			{
			}
		}

		public class FootstepSand : EntityEvent
		{
			public FootstepSand(Vector3 position) : base(EventType.FootstepSand, position)
			{
			}
		}

		public class Footstep : EntityEvent
		{
			public Footstep(Vector3 position) : base(EventType.Footstep, position)
			{
			}
		}

		/// <summary>
		/// Critted and CritAmount are stored as given; the amount is an int like the damage amounts
		/// above.
		/// </summary>
		public class Crit : EntityEvent
		{
			public Entity Critted;

			public int CritAmount;

			public Crit(Vector3 position, Entity critted, int critAmount) : base(EventType.Crit, position)
			{
				Critted = critted;
				CritAmount = critAmount;
			}
		}

		public class Drops : EntityEvent
		{
			public Entity Dropee;

			public Drops(Vector3 position, Entity dropee) : base(EventType.Drops, position)
			{
				Dropee = dropee;
			}
		}

		/// <summary>
		/// Toggle, Toggle2 and Toggle3 have identical fields and differ only in the EventType value
		/// they pass up (88, 89, 90).
		/// </summary>
		public class Toggle : EntityEvent
		{
			public Entity Toggler;
			public bool ToggleState;

			public Toggle(Vector3 position, Entity toggler, bool toggleState) : base(EventType.Toggle, position)
			{
				Toggler = toggler;
				ToggleState = toggleState;
			}
		}

		public class Toggle2 : EntityEvent
		{
			public Entity Toggler;
			public bool ToggleState;

			public Toggle2(Vector3 position, Entity toggler, bool toggleState) : base(EventType.Toggle2, position)
			{
				ToggleState = toggleState;
				Toggler = toggler;
			}
		}

		public class Toggle3 : EntityEvent
		{
			public Entity Toggler;
			public bool ToggleState;

			public Toggle3(Vector3 position, Entity toggler, bool toggleState) : base(EventType.Toggle3, position)
			{
				ToggleState = toggleState;
				Toggler = toggler;
			}
		}

		public class Attack : EntityEvent
		{
			public Entity Attackee;

			public Attack(Vector3 position, Entity attackee) : base(EventType.Attack, position)
			{
				Attackee = attackee;
			}
		}

		/// <summary>
		/// Separates the shield's damage source from the shielded entity and carries an int Amount.
		/// </summary>
		public class Shield : EntityEvent
		{
			public Entity DamageSource;
			public Entity Shieldee;
			public int Amount;

			public Shield(Vector3 position, Entity damageSource, Entity shieldee, int amount) : base(EventType.Shield, position)
			{
				DamageSource = damageSource;
				Shieldee = shieldee;
				Amount = amount;
			}
		}

		public class Proc : EntityEvent
		{
			public Proc(Vector3 position) : base(EventType.Proc, position)
			{

			}
		}

		/// <summary>
		/// Its enum member is the only one without an explicit number; see the note in EventType.
		/// </summary>
		public class Prays : EntityEvent
		{
			public ItemData Blessing;

			public Prays(Vector3 position, ItemData blessing) : base(EventType.Prays, position)
			{
				Blessing = blessing;
			}
		}

		public class DataChange : EntityEvent
		{
			public DataChange(Vector3 position) : base(EventType.DataChange, position)
			{

			}
		}

		/// <summary>
		/// Both owners are stored as given, so either may be null when ownership is first set or
		/// cleared.
		/// </summary>
		public class OwnerChange : EntityEvent
		{
			public Entity OldOwner;
			public Entity NewOwner;

			public OwnerChange(Vector3 position, Entity oldOwner, Entity newOwner) : base(EventType.OwnerChange, position)
			{
				OldOwner = oldOwner;
				NewOwner = newOwner;
			}
		}

		/// <summary>
		/// Carries only the requested amount and source, without the Total and TotalDelta fields
		/// that GainsResource carries.
		/// </summary>
		public class TryGainsResource : EntityEvent
		{
			public ResourceData ResourceData;

			public int Amount;

			public Entity Source;

			public TryGainsResource(Vector3 position, ResourceData data, int amount, Entity source) : base(EventType.TryGainsResource, position)
			{
				this.ResourceData = data;
				this.Amount = amount;
				Source = source;
			}
		}

		public class TryLosesResource : EntityEvent
		{
			public ResourceData ResourceData;

			public int Amount;

			public Entity Source;

			public TryLosesResource(Vector3 position, ResourceData data, int amount, Entity source) : base(EventType.TryLosesResource, position)
			{
				this.ResourceData = data;
				this.Amount = amount;
				this.Source = source;
			}
		}

		/// <summary>
		/// Holds a prefab and StatusEffectData, not a status-effect instance. GainsStatusEffect, by
		/// contrast, carries the instance as well.
		/// </summary>
		public class TryGainsStatusEffect : EntityEvent
		{
			public Entity Source;

			public Entity StatusEffectPrefab;

			public StatusEffectExt.StatusEffectData Data;

			public TryGainsStatusEffect(Vector3 position, Entity source, Entity statusEffectPrefab, StatusEffectExt.StatusEffectData data) : base(EventType.TryGainsStatusEffect, position)
			{
				Source = source;
				StatusEffectPrefab = statusEffectPrefab;
				Data = data;
			}
		}

		public class TryLosesStatusEffect : EntityEvent
		{
			public Entity StatusEffect;

			public TryLosesStatusEffect(Vector3 position, Entity statusEffect) : base(EventType.TryLosesStatusEffect, position)
			{
				StatusEffect = statusEffect;
			}
		}

		/// <summary>
		/// State is an InteractableExt.InteractionState, so one Interact kind covers several phases
		/// of an interaction.
		/// </summary>
		public class Interact : EntityEvent
		{
			public Entity Interactor;

			public InteractableExt.InteractionState State;

			public Interact(Vector3 position, Entity interactor, InteractableExt.InteractionState state) : base(EventType.Interact, position)
			{
				Interactor = interactor;
				State = state;
			}
		}

		/// <summary>
		/// Same payload as TryGainsStatusEffect except that it names a Target rather than a Source.
		/// </summary>
		public class TryAppliesStatusEffect : EntityEvent
		{
			public Entity Target;

			public Entity StatusEffectPrefab;

			public StatusEffectExt.StatusEffectData Data;

			public TryAppliesStatusEffect(Vector3 position, Entity target, Entity statusEffectPrefab, StatusEffectExt.StatusEffectData data) : base(EventType.TryAppliesStatusEffect, position)
			{
				Target = target;
				StatusEffectPrefab = statusEffectPrefab;
				Data = data;
			}
		}

		public class GainsPet : EntityEvent
		{
			public Entity Pet;

			public GainsPet(Vector3 position, Entity pet) : base(EventType.GainsPet, position)
			{
				Pet = pet;
			}
		}

		public class LosesPet : EntityEvent
		{
			public Entity Pet;

			public LosesPet(Vector3 position, Entity pet) : base(EventType.LosesPet, position)
			{
				Pet = pet;
			}
		}

		/// <summary>
		/// Uses Delta where GainsResource and LosesResource use Amount. Delta, Total and TotalDelta
		/// are stored independently with no arithmetic relating them.
		/// </summary>
		public class ResourceChange : EntityEvent
		{
			public ResourceData ResourceData;
			public int Delta;
			public int Total;
			public int TotalDelta;
			public Entity Source;

			public ResourceChange (Vector3 position, ResourceData data, int delta, int total, int totalDelta, Entity source) : base (EventType.ResourceChange, position)
			{
				this.ResourceData = data;
				this.Delta = delta;
				this.Total = total;
				this.TotalDelta = totalDelta;
				this.Source = source;
			}
		}

		/// <summary>
		/// GainsPadding and LosesPadding have enum values 120 and 118, not adjacent ones.
		/// </summary>
		public class GainsPadding : EntityEvent
		{
			public Entity Source;

			public GainsPadding(Vector3 position, Entity source) : base(EventType.GainsPadding, position)
			{
				Source = source;
			}
		}

		public class LosesPadding : EntityEvent
		{
			public Entity Source;

			public LosesPadding(Vector3 position, Entity source) : base(EventType.LosesPadding, position)
			{
				Source = source;
			}
		}

		/// <summary>
		/// Receivers switch on this tag. The nested constructors set it to their own kind, but it
		/// is a public field, so any later assignment would break its pairing with the runtime
		/// class.
		/// </summary>
		public EntityEvent.EventType Type;

		/// <summary>
		/// Vector3 is a value type, so the stored position is a copy and later changes to the
		/// caller's vector do not reach it.
		/// </summary>
		public Vector3 Position;

		/// <summary>
		/// Although public, this constructor can only run through a subclass's base call, because
		/// the class is abstract.
		/// </summary>
		public EntityEvent(EntityEvent.EventType type, Vector3 position)
		{
			this.Type = type;
			this.Position = position;
		}

		/// <summary>
		/// Nearly every member has an explicit integer, so reordering declarations does not change
		/// the numbers, while editing a number does.
		/// </summary>
		public enum EventType
		{
			/// <summary>
			/// Collision and trigger kinds take values 0 through 4.
			/// </summary>
			Collides = 0,
			ExitCollides = 1,
			StayCollides = 2,
			Triggers = 3,
			ExitTriggers = 4,
			Attacked = 5,
			TakesDamage = 6,
			DealsDamage = 7,
			Hit = 8,
			Healed = 9,
			LimitReached = 10,
			Spawns = 11,
			Despawns = 12,
			Dies = 13,
			UsesAbility = 14,
			GainsAbility = 15,
			LosesAbility = 16,
			GainsGold = 17,
			LosesGold = 18,
			GoldStolen = 19,
			GainsBomb = 20,
			LosesBomb = 21,
			GainsThorium = 22,
			LosesThorium = 23,
			PickedUp = 24,
			Dropped = 25,
			Teleports = 26,
			Falls = 27,
			Lands = 28,
			Equipped = 29,
			Unequipped = 30,
			GainsEquipment = 31,
			LosesEquipment = 32,
			GainsIngredient = 33,
			LosesIngredient = 34,
			GainsRecipe = 35,
			LosesRecipe = 36,
			AnimationRebind = 37,
			AnimationValueChange = 38,
			AnimationStateChange = 39,
			AnimationTriggerChange = 40,
			Prompted = 41,
			Timer = 42,
			Opened = 43,
			Closed = 44,
			Jumps = 45,
			FallsIn = 46,
			GainsScrap = 47,
			LosesScrap = 48,
			Animation = 49,
			GainsKey = 50,
			LosesKey = 51,
			GainsFrenzy = 52,
			LosesFrenzy = 53,
			LandedOn = 54,
			AudioMarker = 55,
			GainsResource = 56,
			LosesResource = 57,
			PicksUp = 58,
			Kills = 59,
			GainsModifier = 60,
			LosesModifier = 61,
			Glanced = 62,
			AbilityCharge = 63,
            Custom = 64,
			LevelUp = 65,
			LevelDown = 66,
			Streak = 67,
            Combo = 68,
            CarryPayload = 69,
            DropPayload = 70,
            Used = 71,
            End = 72,
            AbilityStateChanged = 73,
            AbilityStageChanged = 74,
            GainsMana = 75,
            LosesMana = 76,
            Poisoned = 77,
            GainsStatusEffect = 78,
            LosesStatusEffect = 79,
            Stunned = 80,
            Linked = 81,
            FootstepDirt = 82,
            FootstepStone = 83,
            FootstepWater = 84,
            FootstepOil = 85,
            Crit = 86,
            Drops = 87,
            Toggle = 88,
            Toggle2 = 89,
            Toggle3 = 90,
            Attack = 91,
            Shield = 92,
            Proc = 93,
            /// <summary>
            /// The only implicit value: it takes Proc + 1, so Prays = 94, which leaves no gap
            /// before DataChange = 95. Changing Proc's number would move Prays with it.
            /// </summary>
            Prays,
            DataChange = 95,
            OwnerChange = 96,
            FootstepSand = 97,
            Footstep = 98,
            Begin = 99,
            TryGainsResource = 100,
            TryLosesResource = 101,
            /// <summary>
            /// The typed hit kinds occupy the contiguous range 102 through 109.
            /// </summary>
            HitPhysical = 102,
            HitFire = 103,
            HitIce = 104,
            HitLightning = 105,
            HitExplosive = 106,
            HitInvulnerable = 107,
            HitBlocked = 108,
            HitAbsorbed = 109,
            TryGainsStatusEffect = 110,
            TryLosesStatusEffect = 111,
            UnLinked = 112,
            Interact = 113,
            TryAppliesStatusEffect = 114,
            GainsPet = 115,
			LosesPet = 116,
			ResourceChange = 117,
            LosesPadding = 118,
            AnimationUpdate = 119,
            GainsPadding = 120,
			/// <summary>
			/// The members above use each value from 0 to 120 exactly once, so Count equals the
			/// number of event kinds and can size an array indexed by (int)type. A new kind
			/// numbered 121 would fall outside such an array unless Count moves past it.
			/// </summary>
			Count = 121,
		}
	}
}
