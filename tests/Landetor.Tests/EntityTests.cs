/*
 * Drives entities through a booted game: pooled spawning and destroying, team lists and the
 * alliance table, and behavior trees that open talk, note and speech popups. Prefabs come from
 * Prefabs.Entity, with private fields set through Startup.Set before spawning. Trees run through
 * BehaviorTreeRunner with a self and a target entity. Each test then steps frames with
 * TestGame.Frames or presses actions with TestGame.Press, and checks the popups and GameData.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class EntityTests
	{
		[Fact]
		public void ASpawnedEntityIsProcessedDestroyedAndComesBackFromThePoolReset()
		{
			Game game = Scenes.Boot();
			// Records only spawn and destroy events, in order, so the list at the end shows the
			// pooled reuse as a second EntitySpawned.
			List<SimulationEvent.EventType> events = Scenes.Record(game, SimulationEvent.EventType.EntitySpawned, SimulationEvent.EventType.EntityDestroyed);
			Entity prefab = Prefabs.Entity("Crate", AllianceManager.Team.Team3, typeof(PoolExt), typeof(HealthExt));
			// Gives the crate a pool id; the later spawn of this prefab must return the very same
			// object, which the Same check relies on.
			Startup.Set(prefab.GetComponent<PoolExt>(), "m_id", "crate");

			Entity crate = game.Simulation.SpawnEntity(prefab, new Vector3(2, 0, 1), Quaternion.Euler(0, 90, 0));
			Assert.Same(prefab, crate.Prefab);
			// A spawned entity is parented under the zone's current room.
			Assert.Same(game.Simulation.Zone.CurrentRoom.transform, crate.transform.parent);
			TestGame.Frames(2);
			// Two frames make Age positive, which shows that the entity is updated while it is
			// spawned.
			Assert.True(crate.Age > 0);
			HealthExt health = crate.GetExtension<HealthExt>();
			// Invulnerable and the marked tag are changed here so that the respawn can show both
			// are reset.
			health.Invulnerable = true;
			crate.AddTag("marked");

			game.Simulation.DestroyEntity(crate);
			// DestroyEntity deactivates the crate at once, but the move under the PoolManager and
			// the removal from Team3 only show a frame later.
			Assert.False(crate.gameObject.activeSelf);
			TestGame.Frames(1);
			Assert.Same(game.PoolManager.transform, crate.transform.parent);
			Assert.Equal(0, game.Simulation.Team3.Count);

			// The respawn must be the pooled crate, active again, with its health flag, tag and
			// age reset. Rotation is compared by angle to three decimal places, because the first
			// spawn was turned 90 degrees.
			Entity again = game.Simulation.SpawnEntity(prefab, Vector3.zero, Quaternion.identity);
			Assert.Same(crate, again);
			Assert.True(again.gameObject.activeInHierarchy);
			Assert.False(health.Invulnerable);
			Assert.False(again.HasTag("marked"));
			Assert.Equal(0f, again.Age);
			Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, again.transform.rotation), 3);
			Assert.Equal(new[] { SimulationEvent.EventType.EntitySpawned, SimulationEvent.EventType.EntityDestroyed, SimulationEvent.EventType.EntitySpawned }, events);
		}

		[Fact]
		public void EntitiesSortIntoTheirTeamsWhileActiveAndTheTeamTableSaysHowTheyRelate()
		{
			Game game = Scenes.Boot();
			Entity hero = game.Simulation.SpawnEntity(Prefabs.Entity("Hero", AllianceManager.Team.Team1), Vector3.zero, Quaternion.identity);
			Entity goblin = game.Simulation.SpawnEntity(Prefabs.Entity("Goblin", AllianceManager.Team.Team2), Vector3.zero, Quaternion.identity);
			Entity bat = game.Simulation.SpawnEntity(Prefabs.Entity("Bat", AllianceManager.Team.Team2), Vector3.zero, Quaternion.identity);
			Entity sheep = game.Simulation.SpawnEntity(Prefabs.Entity("Sheep", AllianceManager.Team.Team3), Vector3.zero, Quaternion.identity);
			// A false Active modifier keeps the bat out of Team2's list after the frame, but the
			// alliance checks below still find it Friendly with the goblin.
			bat.AddModifier(Modifier.Create<Entity>("Active", Modifier.And, false));
			TestGame.Frames(1);

			// Team1 is only checked with Contains, while Team2 and Team3 must match exactly.
			Assert.Contains(hero, game.Simulation.Team1);
			Assert.Equal(new[] { goblin }, game.Simulation.Team2);
			Assert.Equal(new[] { sheep }, game.Simulation.Team3);
			AllianceManager alliances = game.AllianceManager;
			Assert.Equal(AllianceManager.Alliance.Hostile, alliances.GetAlliance(goblin, hero));
			Assert.Equal(AllianceManager.Alliance.Friendly, alliances.GetAlliance(goblin, bat));
			Assert.Equal(AllianceManager.Alliance.Neutral, alliances.GetAlliance(hero, sheep));
			Assert.Equal(AllianceManager.Alliance.Self, alliances.GetAlliance(hero, hero));
		}

		[Fact]
		public void AnNpcsTalkShowsItsPopupAndGoesOnOnceThePlayerConfirmsThroughIt()
		{
			Game game = Scenes.Boot();
			// SpawnAvatars gives player 0 an avatar, which the tree receives as its target.
			game.Simulation.SpawnAvatars();
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			Entity prefab = Prefabs.Entity("Priest", AllianceManager.Team.Team3);
			EntityData data = ScriptableObject.CreateInstance<EntityData>();
			Startup.Set(data, "m_displayName", (LocID)"PRIEST");
			Startup.Set(prefab, "m_data", data);
			Entity priest = game.Simulation.SpawnEntity(prefab, new Vector3(3, 0, 0), Quaternion.identity);
			// Ref binds a task field to a tree variable (Target is the avatar, Self is the priest)
			// and With sets a plain field. The Sequence only reaches IncrementUpgrade after Talk
			// succeeds.
			Talk talk = new Talk().Ref("m_avatar", "Target").Ref("m_target", "Self").With("m_locID", (LocID)"PRIEST_HELLO");
			game.BehaviorTreeRunner.Run(Prefabs.Tree(new Sequence { talk, new IncrementUpgrade().With("m_upgrade", "priest_talked").With("m_amount", 1) }), priest, avatar);
			TestGame.Frames(1);
			TalkPopup popup = game.PopupManager.GetComponentInChildren<TalkPopup>();
			Assert.NotNull(popup);

			// Two confirms are needed. The upgrade is still 0 before each press, so the first
			// press alone does not finish the talk.
			for (int i = 0; i < 2; i++)
			{
				Assert.Equal(0, GameData.Instance.GetUpgradeValue("priest_talked"));
				TestGame.Press(RewiredConsts.Action.menu_confirm);
			}
			Assert.True(popup.IsDone);
			Assert.Equal(1, GameData.Instance.GetUpgradeValue("priest_talked"));
		}

		[Fact]
		public void ANoteStyleTalkShowsTheNoteAndATalkQuestionAnsweredYesGoesOn()
		{
			Game game = Scenes.Boot();
			game.Simulation.SpawnAvatars();
			Entity prefab = Prefabs.Entity("Priest", AllianceManager.Team.Team3);
			Startup.Set(prefab, "m_data", ScriptableObject.CreateInstance<EntityData>());
			Entity priest = game.Simulation.SpawnEntity(prefab, new Vector3(3, 0, 0), Quaternion.identity);
			// The question's text ends in [?], which makes that Talk wait for an answer, as the
			// IsWaitingForAnswer check shows.
			LocID question = "PRIEST_ASK";
			question.Text = "Pray with me?[?]";
			game.BehaviorTreeRunner.Run(Prefabs.Tree(new Sequence
			{
				new Talk().Ref("m_avatar", "Target").Ref("m_target", "Self").With("m_locID", (LocID)"PRIEST_NOTE").With("m_style", Talk.TalkStyle.Note),
				new Talk().Ref("m_avatar", "Target").Ref("m_target", "Self").With("m_locID", question),
				new IncrementUpgrade().With("m_upgrade", "priest_answered").With("m_amount", 1),
			}), priest, game.Simulation.GetPlayerByIndex(0).Avatar);
			TestGame.Frames(1);
			Assert.NotNull(game.PopupManager.GetComponentInChildren<NotePopup>());

			// Two confirms move past the note. The question's TalkPopup may take several frames to
			// appear, so RunUntil waits for it with a limit of 10.
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			TestGame.RunUntil(() => game.PopupManager.GetComponentInChildren<TalkPopup>() != null, 10);
			TestGame.Frames(1);
			Assert.True(game.PopupManager.GetComponentInChildren<TalkPopup>().IsWaitingForAnswer);
			// Confirming answers yes, so the sequence goes on to the upgrade.
			TestGame.Press(RewiredConsts.Action.menu_confirm);
			TestGame.Frames(1);
			Assert.Equal(1, GameData.Instance.GetUpgradeValue("priest_answered"));
		}

		[Fact]
		public void AnEntitysSayShowsASpeechBubbleThatClosesAfterItsDuration()
		{
			Game game = Scenes.Boot();
			Entity goblin = game.Simulation.SpawnEntity(Prefabs.Entity("Goblin", AllianceManager.Team.Team2), Vector3.zero, Quaternion.identity);
			// The speech lasts 0.5 seconds; bubbles are counted per entity and per popup type.
			Say say = new Say().Ref("m_target", "Self").With("m_locID", (LocID)"GOBLIN_TAUNT").With("m_duration", 0.5f).With("m_justify", Say.SayJustify.Left);
			game.BehaviorTreeRunner.Run(Prefabs.Tree(say), goblin, null);
			TestGame.Frames(1);
			Assert.Equal(1, game.PopupManager.PopupCount(goblin, typeof(SpeechPopup)));

			// After 45 more frames the bubble is gone, so those frames must cover the 0.5 second
			// duration.
			TestGame.Frames(45);
			Assert.Equal(0, game.PopupManager.PopupCount(goblin, typeof(SpeechPopup)));
		}
	}
}
