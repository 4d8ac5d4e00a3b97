/*
 * Exercises combat end to end. Each test boots the game and builds an entity prefab in code:
 * Target gives a Team2 golem with health, and Hazard gives a grid hazard. It sets the prefab's
 * private fields by name through Startup.Set and spawns it. The test then hurts it through
 * HealthExt.ChangeHP, through a behaviour tree run by BehaviorTreeRunner, or through pressed
 * input. ChangeHP returns a result kind and hands back the HP actually changed through its out
 * argument. Record and Scenes.Record collect event types in the order they fire, and TestGame
 * frames let deferred steps such as shutdown, effects and tree waits take place.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Landetor.Example;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using DamageType = Landetor.HealthExt.DamageType;
using Result = Landetor.HealthExt.ChangeHPResult;

namespace Landetor.Tests
{
	public class CombatTests
	{
		[Fact]
		public void HitsGoThroughTheShieldAndArmourAndAKillFiresTheDeathEventsAndDestroysTheEntity()
		{
			Game game = Scenes.Boot();
			Entity hero = Spawn(game, Prefabs.Entity("Hero", AllianceManager.Team.Team1));
			Entity prefab = Target(10, typeof(ShieldExt), typeof(DeathExt));
			Startup.Set(prefab.GetComponent<HealthExt>(), "m_armor", new List<HealthExt.Armor> { new HealthExt.Armor { id = "fireproof", damageType = DamageType.Fire, percent = 0.5f } });
			Startup.Set(prefab.GetComponent<ShieldExt>(), "m_shield", new List<ShieldExt.Shield> { new ShieldExt.Shield { shieldType = ShieldExt.Shield.ShieldType.DamageType, damageType = DamageType.Physical } });
			Startup.Set(prefab.GetComponent<ShieldExt>(), "m_charges", 1);
			Startup.Set(prefab.GetComponent<ShieldExt>(), "m_showImmuneKicker", false);
			// A blast of all the visual's sprites, on a golem that has no visual.
			Startup.Set(prefab.GetComponent<DeathExt>(), "m_deaths", new List<DeathExt.DeathData> { new DeathExt.DeathData { type = DeathExt.DeathType.BlastAll } });
			Entity golem = Spawn(game, prefab);
			HealthExt health = golem.GetExtension<HealthExt>();
			List<EntityEvent.EventType> golemEvents = Record(golem, EntityEvent.EventType.Shield, EntityEvent.EventType.TakesDamage, EntityEvent.EventType.Dies, EntityEvent.EventType.Despawns);
			List<int> hpDeltas = new List<int>();
			golem.RegisterEvent(EntityEvent.EventType.TakesDamage, (target, entityEvent) => hpDeltas.Add(((EntityEvent.TakesDamage)entityEvent).HPDelta));
			List<EntityEvent.EventType> heroEvents = Record(hero, EntityEvent.EventType.DealsDamage, EntityEvent.EventType.Kills);
			List<SimulationEvent.EventType> events = Scenes.Record(game, SimulationEvent.EventType.EntityDies, SimulationEvent.EventType.EntityDestroyed);

			// The shield blocks the Physical hit and uses up its one charge. The Fire hit then
			// passes, and the 50% fire armour turns -5 into -2, so HP goes from 10 to 8.
			Assert.Equal(Result.Blocked, health.ChangeHP(hero, hero, DamageType.Physical, false, -4, out int result));
			Assert.Equal(Result.Success, health.ChangeHP(hero, hero, DamageType.Fire, false, -5, out result));
			Assert.Equal(-2, result);
			Assert.Equal(8, health.CurrentHP);
			// With no charge left, this hit lands and HP stops at 0. The TakesDamage deltas hold
			// the 8 actually lost, not 20, and the blocked hit adds no delta.
			Assert.Equal(Result.Success, health.ChangeHP(hero, hero, DamageType.Physical, false, -20, out result));
			Assert.Equal(0, health.CurrentHP);
			Assert.Equal(new[] { 2, 8 }, hpDeltas);
			Assert.False(golem.Alive);
			Assert.Same(hero, golem.KillerSource);

			// Alive and KillerSource change at once, but the shutdown waits for these two frames.
			TestGame.Frames(2);
			Assert.True(golem.IsShutdown);
			Assert.Equal(new[] { EntityEvent.EventType.Shield, EntityEvent.EventType.TakesDamage, EntityEvent.EventType.TakesDamage, EntityEvent.EventType.Dies, EntityEvent.EventType.Despawns }, golemEvents);
			// The hero gets two DealsDamage, one for each hit that landed, while the blocked hit
			// fires Shield on the golem instead.
			Assert.Equal(new[] { EntityEvent.EventType.DealsDamage, EntityEvent.EventType.DealsDamage, EntityEvent.EventType.Kills }, heroEvents);
			Assert.Equal(new[] { SimulationEvent.EventType.EntityDies, SimulationEvent.EventType.EntityDestroyed }, events);
		}

		[Fact]
		public void ASpriteDrawsWithTheMaterialPassesOfItsVisualAndItsDeathEmitsTheNamedEffect()
		{
			Game game = Scenes.Boot();
			Entity prefab = Target(1, typeof(DeathExt), typeof(VisualExt));
			Startup.Set(prefab.GetComponent<DeathExt>(), "m_deaths", new List<DeathExt.DeathData> { new DeathExt.DeathData { type = DeathExt.DeathType.Emit, emit = "Death" } });
			SortingGroup visual = Startup.Add<SortingGroup>(prefab.gameObject, "Visual");
			Startup.Add<SpriteMaterialContainer>(visual.gameObject, "Sprite");
			Startup.Set(prefab.GetComponent<VisualExt>(), "m_visual", visual);
			Entity golem = Spawn(game, prefab);
			// The material passes are checked only after one frame, and their shaders must come in
			// this order.
			TestGame.Frames(1);
			Material[] passes = golem.GetComponentInChildren<SpriteRenderer>().sharedMaterials;
			Assert.Equal(new[] { Shader.Find("Sprites/Default"), Shader.Find("Sprites/Reflection") }, System.Array.ConvertAll(passes, pass => pass.shader));

			// A Direct hit of -1 with no source takes the golem's only HP point. Two frames later
			// it is shut down, and the Emit death has put one particle into the FxManager's child
			// named Death.
			golem.GetExtension<HealthExt>().ChangeHP(null, null, DamageType.Direct, true, -1, out int result);
			TestGame.Frames(2);
			Assert.True(golem.IsShutdown);
			Assert.Equal(1, game.FxManager.transform.Find("Death").GetComponent<ParticleSystem>().particleCount);
		}

		[Fact]
		public void PaddingTakesAWholeHitGraceIgnoresTheNextAndTheSourcesAmpScalesTheRest()
		{
			Game game = Scenes.Boot();
			Entity prefab = Target(10);
			Startup.Set(prefab.GetComponent<HealthExt>(), "m_maxPadding", 1);
			Startup.Set(prefab.GetComponent<HealthExt>(), "m_gracePeriod", 0.5f);
			HealthExt health = Spawn(game, prefab).GetExtension<HealthExt>();
			Entity brute = Spawn(game, Prefabs.Entity("Brute", AllianceManager.Team.Team2, typeof(DamageExt)));
			Startup.Set(brute.GetExtension<DamageExt>(), "m_damageAmp", new List<DamageExt.DamageAmpData> { new DamageExt.DamageAmpData { type = DamageType.Physical, amount = 2f } });

			// The one point of padding takes the whole first hit, so no HP is lost and padding
			// drops to 0.
			Assert.Equal(Result.Success, health.ChangeHP(brute, brute, DamageType.Physical, false, -3, out int result));
			Assert.Equal(0, result);
			Assert.Equal(0, health.Padding);
			// A second hit right after lands inside the 0.5 s grace period and is ignored.
			Assert.Equal(Result.Grace, health.ChangeHP(brute, brute, DamageType.Physical, false, -3, out result));
			Assert.Equal(10, health.CurrentHP);

			// 40 frames at 1/60 s is about 0.67 s, past the grace period. The brute's 2x Physical
			// amp turns -3 into -6, leaving 4 of 10 HP.
			TestGame.Frames(40);
			Assert.Equal(Result.Success, health.ChangeHP(brute, brute, DamageType.Physical, false, -3, out result));
			Assert.Equal(4, health.CurrentHP);
			// While the golem is invulnerable, a Fire hit is refused, but Direct damage still
			// lands and takes HP from 4 to 3.
			health.Invulnerable = true;
			Assert.Equal(Result.Invulnerable, health.ChangeHP(null, null, DamageType.Fire, true, -1, out result));
			Assert.Equal(Result.Success, health.ChangeHP(null, null, DamageType.Direct, true, -1, out result));
			Assert.Equal(3, health.CurrentHP);
		}

		[Fact]
		public void AStatusEffectIsAbsorbedByArmourBlockedByAShieldAndOtherwiseTakenOnceWhenItDoesNotStack()
		{
			Game game = Scenes.Boot();
			Entity hero = Spawn(game, Prefabs.Entity("Hero", AllianceManager.Team.Team1));
			StatusEffectExt burning = Prefabs.Entity("Burning", AllianceManager.Team.Team3, typeof(StatusEffectExt)).GetComponent<StatusEffectExt>();
			Startup.Set(burning.Entity, "m_tags", new List<Tag> { "fire" });
			Startup.Set(burning, "m_defaultDuration", 5f);
			Entity fireproof = Target(10);
			Startup.Set(fireproof.GetComponent<HealthExt>(), "m_armor", new List<HealthExt.Armor> { new HealthExt.Armor { id = "asbestos", armorType = HealthExt.Armor.ArmorType.StatusTag, tag = "fire" } });
			Entity warded = Target(10, typeof(ShieldExt));
			Startup.Set(warded.GetComponent<ShieldExt>(), "m_shield", new List<ShieldExt.Shield> { new ShieldExt.Shield { shieldType = ShieldExt.Shield.ShieldType.StatusTag, tag = "fire" } });

			// The burning prefab is applied without being spawned. Armour matching its fire tag
			// absorbs it, and a shield matching that tag blocks it.
			Assert.Equal(HealthExt.AddStatusEffectResult.Absorbed, Spawn(game, fireproof).GetExtension<HealthExt>().AddStatusEffect(burning, new StatusEffectExt.StatusEffectData(), hero));
			Assert.Equal(HealthExt.AddStatusEffectResult.Blocked, Spawn(game, warded).GetExtension<HealthExt>().AddStatusEffect(burning, new StatusEffectExt.StatusEffectData(), hero));
			HealthExt health = Spawn(game, Target(10)).GetExtension<HealthExt>();
			Assert.Equal(HealthExt.AddStatusEffectResult.Success, health.AddStatusEffect(burning, new StatusEffectExt.StatusEffectData(), hero));
			// A second add of this non-stacking effect is refused, so only one instance exists. It
			// keeps the 5 s default duration and takes the hero's Team1 and the target as its
			// owner, not the prefab's Team3.
			Assert.Equal(HealthExt.AddStatusEffectResult.NonStacking, health.AddStatusEffect(burning, new StatusEffectExt.StatusEffectData(), hero));
			StatusEffectExt effect = Assert.Single(health.StatusEffects);
			Assert.True(health.HasStatusEffect(burning.Entity));
			Assert.Equal(5f, effect.RemainingDuration);
			Assert.Equal(AllianceManager.Team.Team1, effect.Entity.Team);
			Assert.Same(health.Entity, effect.Entity.Owner);
		}

		[Fact]
		public void TheAvatarsDeathEndsTheRunThroughItsDiesEventTree()
		{
			Game game = Scenes.Boot();
			game.Simulation.SpawnAvatars();
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			List<SimulationEvent.EventType> events = Scenes.Record(game, SimulationEvent.EventType.GameOver);
			// One frame after the avatars spawn, the game is Playing. A Direct hit of the avatar's
			// full MaxHP then moves the game to GameOver within two frames, firing GameOver once.
			TestGame.Frames(1);
			Assert.Equal(Game.GameState.Playing, game.State);

			HealthExt health = avatar.GetExtension<HealthExt>();
			health.ChangeHP(null, null, DamageType.Direct, true, -health.MaxHP, out int result);
			TestGame.Frames(2);
			Assert.Equal(Game.GameState.GameOver, game.State);
			Assert.Equal(new[] { SimulationEvent.EventType.GameOver }, events);
		}

		[Fact]
		public void AnAvatarInALetterboxedCutsceneIsInactiveSoHitsMissUntilTheCutsceneEnds()
		{
			Game game = Scenes.Boot();
			game.Simulation.SpawnAvatars();
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			HealthExt health = avatar.GetExtension<HealthExt>();
			Transform letterBox = game.Hud.transform.Find("LetterBox");

			// StartNIS and EndNIS bracket the scene on the avatar, and the LetterBox steps close
			// and open the letterbox around a 0.3 s wait.
			game.BehaviorTreeRunner.Run(Prefabs.Tree(new Sequence
			{
				new StartNIS().Ref("m_target", "Self"),
				new LetterBox().With("m_state", true).With("m_speed", 0.1f),
				new Wait(0.3f, 0.3f, false),
				new LetterBox().With("m_state", false).With("m_speed", 0.1f),
				new EndNIS().Ref("m_target", "Self"),
			}), avatar, null);
			// StartNIS has already run inside Run, so the avatar is inactive before any frame
			// passes, and a hit on it returns Inactive.
			Assert.False(avatar.Active);
			Assert.Equal(Result.Inactive, health.ChangeHP(null, null, DamageType.Physical, true, -1, out int result));
			TestGame.Frames(12);
			// After 12 frames the letterbox's vertical scale is 0.8, compared to 3 decimal places.
			Assert.Equal(0.8f, letterBox.localScale.y, 3);
			// Once EndNIS makes the avatar active again, 7 more frames bring the scale back to 1,
			// and a hit lands for 1 point.
			TestGame.RunUntil(() => avatar.Active, 30);
			TestGame.Frames(7);
			Assert.Equal(1f, letterBox.localScale.y, 3);
			Assert.Equal(Result.Success, health.ChangeHP(null, null, DamageType.Physical, true, -1, out result));
			Assert.Equal(health.MaxHP - 1, health.CurrentHP);
		}

		[Fact]
		public void TheHydraRisesAHeadToBeginItsFightAndItsDeathPutsTheHeadsDownAndEndsIt()
		{
			Game game = Scenes.Boot();
			Scenes.Room("HydraRoom", build: root =>
			{
				// The boss room holds the Hydra with its four heads, each with its base and gem.
				Entity boss = Startup.Add<Entity>(root, "Hydra");
				Startup.Set(boss, "m_team", AllianceManager.Team.Team2);
				Startup.Set(boss, "m_sortingType", Entity.SortType.Boss);
				HealthExt health = boss.gameObject.AddComponent<HealthExt>();
				Startup.Set(health, "m_maxHP", 20);
				Hydra hydra = boss.gameObject.AddComponent<Hydra>();
				// Each head becomes a child named NW, SW, NE or SE. Its controller goes into the
				// Hydra field whose name is built from the corner, such as m_swHydra, so these
				// strings must match the field names.
				foreach (string corner in new[] { "nw", "sw", "ne", "se" })
				{
					HydraController head = Startup.Add<HydraController>(boss.gameObject, corner.ToUpperInvariant());
					Startup.Set(head, "m_hydra", boss);
					Startup.Set(head, "m_animator", head.gameObject.AddComponent<Animator>());
					Startup.Set(head, "m_head", Startup.Add<ColliderExt>(head.gameObject, "Head").Entity);
					Startup.Set(head.GetComponentInChildren<ColliderExt>(), "m_enabled", false);
					Startup.Set(head, "m_base", Startup.Add<Entity>(head.gameObject, "Base"));
					Startup.Set(head, "m_gem", Startup.Add<BehaviorExt>(head.gameObject, "Gem").Entity);
					Startup.Set(hydra, "m_" + corner + "Hydra", head);
				}
				Startup.Set(hydra, "m_riseDelay", 0.5f);
				Startup.Set(hydra, "m_hideDelay", 0.5f);
				Startup.Set(hydra, "m_slamDelay", 0.5f);
				Startup.Set(hydra, "m_scaleTag", "scale");
			});
			// The built room is loaded as the only room of a fixed-layout zone.
			Zone zone = Scenes.Load(game, Scenes.Zone("Lair", ZoneData.ZoneLayoutType.Fixed, new[] { "HydraRoom" }));
			game.Simulation.SpawnAvatars();
			Entity boss = zone.CurrentRoom.GetComponentInChildren<Hydra>().GetComponent<Entity>();
			List<string> custom = new List<string>();
			boss.RegisterEvent(EntityEvent.EventType.Custom, (target, entityEvent) => custom.Add(((EntityEvent.Custom)entityEvent).Name));
			TestGame.Frames(1);
			Assert.Contains(boss, game.Simulation.Bosses);

			// Within 300 frames the boss fires intro and then begin, and by then the SW head
			// object is active.
			TestGame.RunUntil(() => custom.Count == 2, 300);
			Assert.Equal(new[] { "intro", "begin" }, custom);
			Assert.True(boss.transform.Find("SW").gameObject.activeSelf);
			// -20 of Direct damage is the boss's whole max HP. Its death is followed by an end
			// event, the SW head object deactivated and its Head entity shut down.
			boss.GetExtension<HealthExt>().ChangeHP(null, null, DamageType.Direct, true, -20, out int result);
			TestGame.RunUntil(() => custom.Count == 3, 300);
			Assert.Equal("end", custom[2]);
			Assert.False(boss.transform.Find("SW").gameObject.activeSelf);
			Assert.True(boss.transform.Find("SW/Head").GetComponent<Entity>().IsShutdown);
		}

		[Fact]
		public void AHitShowsItsDamageNumberAndAPuntedDeathBlastsTheEntityOffAndDestroysIt()
		{
			Game game = Scenes.Boot();
			Entity prefab = Target(10, typeof(DeathExt), typeof(VisualExt));
			Startup.Set(prefab.GetComponent<DeathExt>(), "m_deaths", new List<DeathExt.DeathData> { new DeathExt.DeathData { type = DeathExt.DeathType.Punt } });
			SortingGroup visual = Startup.Add<SortingGroup>(prefab.gameObject, "Visual");
			Startup.Add<SpriteRenderer>(visual.gameObject, "Sprite");
			Startup.Set(prefab.GetComponent<VisualExt>(), "m_visual", visual);
			Entity golem = Spawn(game, prefab);
			// The tree damages its own golem for a custom 3 Physical with crits off. One frame
			// later a damage popup shows -3.
			game.BehaviorTreeRunner.Run(Prefabs.Tree(new DamageTarget().Ref("m_source", "Self").Ref("m_target", "Self")
				.With("m_data.category", DamageExt.DamageCategory.Custom).With("m_data.customAmount", 3).With("m_data.customType", DamageType.Physical)
				.With("m_canCrit", false).With("m_result", Result.Success).With("m_critResult", false)), golem, null);
			TestGame.Frames(1);
			// Object here is UnityEngine.Object, since System is not imported.
			Assert.Equal("-3", Object.FindObjectOfType<DamagePopup>().GetComponentInChildren<LocalizedText>().Text);

			Entity spawned = null;
			// The handler overwrites spawned each time, so after the kill it holds the last entity
			// spawned, which must be the blast-off effect.
			game.Simulation.RegisterEvent(SimulationEvent.EventType.EntitySpawned, e => spawned = ((SimulationEvent.EntitySpawned)e).Target);
			golem.GetExtension<HealthExt>().ChangeHP(null, null, DamageType.Direct, true, -10, out int result);
			TestGame.Frames(2);
			Assert.True(golem.IsShutdown);
			Assert.Equal("entity-effect-blast-off", spawned.Guid);
		}

		[Fact]
		public void AFireHazardLaidOutInTheRoomHurtsAnEntityStandingOnIt()
		{
			Game game = Scenes.Boot();
			Scenes.Room("EmberRoom", build: root =>
			{
				// A 3x3 patch of fire at the room's centre, whose tree damages whatever triggers it.
				HazardExt hazard = Hazard(Startup.Add<GridElemental>(root, "Fire"), HazardExt.HazardType.Fire);
				// The hazard's tree waits for a trigger on itself and writes the triggering entity
				// into Target. It then damages that entity for 3 Fire, with variance off so the
				// hit is exact.
				hazard.gameObject.AddComponent<BehaviorExt>().Behaviors.Add(Prefabs.Tree(new WaitForTriggersEvent
				{
					new DamageTarget().Ref("m_source", "Self").Ref("m_target", "Target").With("m_addVariance", false)
						.With("m_data.category", DamageExt.DamageCategory.Custom).With("m_data.customAmount", 3).With("m_data.customType", DamageType.Fire)
				}.Ref("m_target", "Self").Ref("m_sourceOutput", "Target").Ref("m_positionOutput", "Position")));
			});
			Zone zone = Scenes.Load(game, Scenes.Zone("Embers", ZoneData.ZoneLayoutType.Fixed, new[] { "EmberRoom" }));
			Assert.Single(zone.CurrentRoom.Hazards);
			// The 4x4 corners of the 3x3 patch map a third of the texture per cell.
			Vector2 uv = zone.CurrentRoom.Hazards[0].GetComponent<MeshFilter>().mesh.uv[5];
			// With 4 corners per row, index 5 is row 1, column 1 (5 = 1 × 4 + 1), so both
			// coordinates are 1/3.
			Assert.Equal(1f / 3f, uv.x, 3);
			Assert.Equal(1f / 3f, uv.y, 3);
			Entity prefab = Target(10, typeof(HazardAgentExt));
			HealthExt health = Spawn(game, prefab).GetExtension<HealthExt>();

			// The golem spawned at the origin takes one hit within 10 frames: 10 − 3 = 7.
			TestGame.RunUntil(() => health.CurrentHP < 10, 10);
			Assert.Equal(7, health.CurrentHP);
		}

		[Fact]
		public void ACreatureThatSurvivesAFallIntoAHoleRespawnsAtTheStartWithItsControlBack()
		{
			Game game = Scenes.Boot();
			Scenes.Room("PitRoom", build: root =>
			{
				GridElementalHole pit = Startup.Add<GridElementalHole>(root, "Pit");
				pit.transform.localPosition = new Vector3(8f, 0f, 0f);
				// The 7x7 hole grid carries a HoleExt and is placed at x = 8, where both entities
				// below are spawned.
				Hazard(pit, HazardExt.HazardType.Hole, 7).gameObject.AddComponent<HoleExt>();
			});
			Scenes.Load(game, Scenes.Zone("Pits", ZoneData.ZoneLayoutType.Fixed, new[] { "PitRoom" }));
			Entity prefab = Target(10, typeof(HazardAgentExt), typeof(MoverExt), typeof(ColliderExt), typeof(BehaviorExt));
			Startup.Set(prefab.GetComponent<HealthExt>(), "m_fallFatal", false);
			// m_fallFatal is off and the movement flags, combined with |, include Fall, so the
			// fall is not fatal.
			Startup.Set(prefab.GetComponent<MoverExt>(), "m_moveType", MoverExt.MovementType.Move | MoverExt.MovementType.Teleport | MoverExt.MovementType.Fall);
			Entity creature = game.Simulation.SpawnEntity(prefab, new Vector3(8f, 0f, 0f), Quaternion.identity);
			SimulationPlayer player = game.Simulation.GetPlayerByIndex(0);
			// This second copy is spawned for player 0, whose input is then enabled.
			Entity controlled = game.Simulation.SpawnEntity(prefab, new Vector3(8f, 0f, 0f), Quaternion.identity, player.ID);
			player.EnableInput();
			int respawns = 0;
			Object.FindObjectOfType<HoleExt>().Entity.RegisterEvent(EntityEvent.EventType.Custom, (target, entityEvent) => respawns++);

			// Within 10 frames the uncontrolled creature has fallen: it is inactive with its
			// behaviour trees off, and the player's input is disabled.
			TestGame.RunUntil(() => !creature.Active && !player.InputEnabled, 10);
			Assert.False(creature.GetExtension<BehaviorExt>().IsEnabled);
			// The test counts the hole's Custom events and waits for two, one for each entity that
			// fell. It then checks that the creature is back at the origin rather than at x = 8,
			// with its trees and input restored.
			TestGame.RunUntil(() => respawns == 2, 300);
			Assert.True(creature.Active && controlled.Active);
			Assert.Equal(Vector3.zero, creature.Position);
			Assert.True(creature.GetExtension<BehaviorExt>().IsEnabled);
			Assert.True(player.InputEnabled);
		}

		[Fact]
		public void PressingJumpLiftsTheAvatarOffTheGround()
		{
			Game game = Scenes.Boot();
			game.Simulation.SpawnAvatars();
			SimulationPlayer player = game.Simulation.GetPlayerByIndex(0);
			player.EnableInput();
			List<EntityEvent.EventType> jumps = Record(player.Avatar, EntityEvent.EventType.Jumps);

			// By the time Press returns, the avatar has fired one Jumps event, is off the ground
			// and is moving up.
			TestGame.Press(RewiredConsts.Action.jump);
			ColliderExt collider = player.Avatar.GetExtension<ColliderExt>();
			Assert.Single(jumps);
			Assert.False(collider.IsGrounded);
			Assert.True(collider.Velocity.y > 0f);
		}

		[Fact]
		public void DestroyingTheAvatarLeavesItsIdleJumpUnused()
		{
			Game game = Scenes.Boot();
			game.Simulation.SpawnAvatars();
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			Entity jump = avatar.GetExtension<CasterExt>().GetAbility("jump").Entity;
			List<EntityEvent.EventType> jumps = Record(avatar, EntityEvent.EventType.Jumps);
			List<EntityEvent.EventType> begins = Record(jump, EntityEvent.EventType.Begin);
			TestGame.Frames(1);

			// A frame passes first. Destroying the avatars then shuts down the jump ability's
			// entity before it ever fires Begin or the avatar fires Jumps.
			game.Simulation.DestroyAvatars();
			Assert.True(jump.IsShutdown);
			Assert.Empty(begins);
			Assert.Empty(jumps);
		}

		[Fact]
		public void PressingBombSpendsABombWhoseBlastHurtsAnEnemyInRange()
		{
			Game game = Scenes.Boot();
			game.Simulation.SpawnAvatars();
			SimulationPlayer player = game.Simulation.GetPlayerByIndex(0);
			player.EnableInput();
			InventoryExt inventory = player.Avatar.GetExtension<InventoryExt>();
			// One bomb is added, and the goblin stands 2 units to the avatar's right.
			inventory.ChangeResource(GameData.Instance.BombResource, 1);
			Entity goblin = game.Simulation.SpawnEntity(Resources.Load<Entity>("Entities/Dynamic/Enemies/Goblin"), player.Avatar.Position + new Vector3(2f, 0f, 0f), Quaternion.identity);

			// The true argument makes the search include inactive objects, so the panel is found
			// even while hidden.
			Assert.Same(Resources.Load<ItemData>("Data/Items/Bomb"), game.Hud.GetComponentInChildren<BombPanel>(true).Data);

			// Pressing bomb spends the only bomb at once, but the goblin lives until the blast,
			// which is checked for up to 120 frames.
			TestGame.Press(RewiredConsts.Action.bomb);
			Assert.Equal(0, inventory.GetResource(GameData.Instance.BombResource));
			Assert.True(goblin.Alive);
			TestGame.RunUntil(() => !goblin.Alive, 120);
		}

		/// <summary>
		/// A Team2 prefab with health (max HP as given) and the extensions named.
		/// </summary>
		static Entity Target(int maxHP, params System.Type[] extensions)
		{
			Entity prefab = Prefabs.Entity("Golem", AllianceManager.Team.Team2, extensions);
			HealthExt health = prefab.gameObject.AddComponent<HealthExt>();
			// Current HP is set along with max HP so the spawned golem starts full, which the
			// 10-to-8 step in the first test relies on.
			Startup.Set(health, "m_maxHP", maxHP);
			Startup.Set(health, "m_currentHP", maxHP);
			return prefab;
		}

		/// <summary>
		/// A hazard over a square grid whose cells are all of its own type, filled as the room loads.
		/// </summary>
		static HazardExt Hazard(GridElemental grid, HazardExt.HazardType type, int size = 3)
		{
			// One GridData carries the hazard type as a long, and that same instance fills every
			// cell of the size × size map: 9 by default, 49 for the 7-wide pit.
			GridData data = ScriptableObject.CreateInstance<GridData>();
			Startup.Set(data, "m_type64", (long)type);
			GridData empty = Resources.Load<GridData>("Data/GridData/Empty");
			Startup.Set(grid, "m_source", new Grid.GridMap { size = new Vector2Int(size, size), map = Enumerable.Repeat(data, size * size).ToArray() });
			Startup.Set(grid, "m_forbid", empty);
			Startup.Set(grid, "m_forbid2", empty);
			Startup.Set(grid, "m_meshFilter", grid.gameObject.AddComponent<MeshFilter>());
			HazardExt hazard = grid.gameObject.AddComponent<HazardExt>();
			Startup.Set(hazard, "m_type", type);
			Startup.Set(hazard, "m_grid", grid);
			Startup.Set(hazard, "m_fillData", data);
			// m_fillData is the same instance that fills the map, so the auto-fill uses the
			// hazard's own type.
			Startup.Set(hazard, "m_autoFill", true);
			return hazard;
		}

		static Entity Spawn(Game game, Entity prefab)
		{
			return game.Simulation.SpawnEntity(prefab, Vector3.zero, Quaternion.identity);
		}

		static List<EntityEvent.EventType> Record(Entity entity, params EntityEvent.EventType[] types)
		{
			List<EntityEvent.EventType> fired = new List<EntityEvent.EventType>();
			foreach (EntityEvent.EventType type in types)
			{
				// All handlers add to one list, so it holds the recorded types in the order the
				// events fired, whatever their type.
				entity.RegisterEvent(type, (target, entityEvent) => fired.Add(entityEvent.Type));
			}
			return fired;
		}
	}
}
