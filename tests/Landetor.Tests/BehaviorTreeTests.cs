/*
 * Drives behaviour trees end to end. Each test boots the game, builds a tree asset in code with
 * Tree, and either spawns an entity that carries the tree or hands it to the game's
 * BehaviorTreeRunner. It then reads the result back as an upgrade value in GameData.Instance. Each
 * test takes a fresh key from NewKey, so its counts start at 0. Running trees only advance as
 * TestGame passes frames, so the order of Run, Frames and the assertions matters.
 */
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Landetor.Example;
using UnityEngine;
using Xunit;
using Operation = BehaviorDesigner.Runtime.Tasks.Unity.Math.IntComparison.Operation;

namespace Landetor.Tests
{
	public class BehaviorTreeTests
	{
		[Fact]
		public void RunnerRunsAOneShotTreeWhoseUpgradeALaterTreeReads()
		{
			Game game = Boot();
			string key = NewKey();
			Entity self = Spawn();

			// A tree that ends on its first tick has already finished inside Run, so the 2 is
			// stored before the Compare trees read it back.
			Assert.Equal(TaskStatus.Success, game.BehaviorTreeRunner.Run(Tree(Increment(key, 2)), self, self));
			Assert.Equal(2, GameData.Instance.GetUpgradeValue(key));
			Assert.Equal(TaskStatus.Success, game.BehaviorTreeRunner.Run(Tree(Compare(key, Operation.EqualTo, 2)), self, self));
			Assert.Equal(TaskStatus.Failure, game.BehaviorTreeRunner.Run(Tree(Compare(key, Operation.GreaterThan, 2)), self, self));
		}

		[Fact]
		public void RunnerTicksARunningTreeEachFrameAndDestroysItWhenItEnds()
		{
			Game game = Boot();
			string key = NewKey();

			Entity self = Spawn();

			// Run still returns Success while the Wait keeps this tree going. The increment has
			// not happened yet, and the runner holds the live tree as its one child object.
			Assert.Equal(TaskStatus.Success, game.BehaviorTreeRunner.Run(Tree(new Sequence { new Wait(0.1f, 0.1f, false), Increment(key, 1) }), self, null));
			Assert.Equal(0, GameData.Instance.GetUpgradeValue(key));
			Assert.Equal(1, game.BehaviorTreeRunner.transform.childCount);
			ExtendedBehaviorTree tree = game.BehaviorTreeRunner.GetComponentInChildren<ExtendedBehaviorTree>();

			// 0.1 s is about 6 frames at 1/60 s, well inside the 30-frame limit. One more frame is
			// needed before the finished tree's object is gone.
			TestGame.RunUntil(() => GameData.Instance.GetUpgradeValue(key) == 1, 30);
			TestGame.Frames(1);
			Assert.Equal(0, game.BehaviorTreeRunner.transform.childCount);
			// The destroyed tree no longer hears its entity's events.
			self.Owner = Spawn();
			Assert.Null(tree.GetVariable("Owner").GetValue());
		}

		[Fact]
		public void RunnerInitializeRunsItsConfiguredTreesWithNoSelf()
		{
			Game game = Boot();
			string key = NewKey();

			// The runner's tree list is set through its field name, so the string must match that
			// field.
			Startup.Set(game.BehaviorTreeRunner, "m_trees", new List<ExtendedExternalBehaviorTree> { Tree(Increment(key, 1)) });
			game.BehaviorTreeRunner.Initialize();
			Assert.Equal(1, GameData.Instance.GetUpgradeValue(key));
		}

		[Fact]
		public void EntityTreeTicksFromGameUpdateAndRunsItsChildForEachToggleOnEvent()
		{
			Game game = Boot();
			string key = NewKey();
			Entity entity = Spawn(Tree(new WaitForToggleOnEvent { Increment(key, 1) }.Ref("m_target", "Self")));
			BehaviorExt behaviorExt = entity.GetExtension<BehaviorExt>();

			// One frame lets the tree start. The three toggles then switch to on twice, and the
			// child runs only on the next frame, once per switch, making 2.
			TestGame.Frames(1);
			behaviorExt.Toggle = true;
			behaviorExt.Toggle = false;
			behaviorExt.Toggle = true;
			Assert.Equal(0, GameData.Instance.GetUpgradeValue(key));
			TestGame.Frames(1);
			Assert.Equal(2, GameData.Instance.GetUpgradeValue(key));
		}

		[Fact]
		public void ChanceRunsItsChildOnlyWhenTheRollPasses()
		{
			Game game = Boot();
			string key = NewKey();

			// The total of 10 shows that the second Chance ran, so the roll that failed at chance
			// 0 did not end the Sequence.
			game.BehaviorTreeRunner.Run(Tree(new Sequence { new Chance { Increment(key, 1) }.With("m_chance", 0f), new Chance { Increment(key, 10) }.With("m_chance", 1f) }), Spawn(), null);
			Assert.Equal(10, GameData.Instance.GetUpgradeValue(key));
		}

		[Fact]
		public void RepeatForRunsItsChildOncePerFrameUntilTheDurationHasPassed()
		{
			Game game = Boot();
			string key = NewKey();

			game.BehaviorTreeRunner.Run(Tree(new RepeatFor { Increment(key, 1) }.With("m_duration", 0.11f)), Spawn(), null);
			TestGame.Frames(20);
			// At Run, then on each of the next 7 frames (1/60 s each) until 0.11 s has summed.
			Assert.Equal(8, GameData.Instance.GetUpgradeValue(key));
			Assert.Equal(0, game.BehaviorTreeRunner.transform.childCount);
		}

		[Fact]
		public void ForEachEntityWalksTheGlobalEntitiesAndStopsAtAFailureWhenAskedTo()
		{
			Game game = Boot();
			string key = NewKey();
			Entity self = Spawn();
			Entity other = Spawn();
			TestGame.Frames(1);

			game.BehaviorTreeRunner.Run(Tree(ForEach(false, Increment(key, 1))), self, null);
			Assert.Equal(game.Simulation.Entities.Count, GameData.Instance.GetUpgradeValue(key));
			Assert.Contains(self, game.Simulation.Entities);
			Assert.Contains(other, game.Simulation.Entities);

			string failures = NewKey();
			// With endOnFailure set, the first entity raises the count to 1. Compare then checks 1
			// > 1 and fails, the walk stops there, and the count stays 1 however many entities
			// exist.
			game.BehaviorTreeRunner.Run(Tree(ForEach(true, new Sequence { Increment(failures, 1), Compare(failures, Operation.GreaterThan, 1) })), self, null);
			Assert.Equal(1, GameData.Instance.GetUpgradeValue(failures));
		}

		[Fact]
		public void InvokeCallsAPublicMethodOfTheInvokerByNameAndFailsForAnUnknownName()
		{
			Game game = Boot();
			// The CustomExt's invoker is the entity itself, so Invoke looks the name up on the
			// Entity.
			Entity self = Spawn(prefab => Startup.Set(prefab.AddComponent<CustomExt>(), "m_invoker", prefab.GetComponent<Entity>()));

			Assert.Equal(TaskStatus.Failure, game.BehaviorTreeRunner.Run(Tree(new Invoke().Ref("m_target", "Self").With("m_name", "NoSuchMethod")), self, null));
			Assert.False(self.IsDisabled);
			Assert.Equal(TaskStatus.Success, game.BehaviorTreeRunner.Run(Tree(new Invoke().Ref("m_target", "Self").With("m_name", "Disable")), self, null));
			Assert.True(self.IsDisabled);
		}

		static Game Boot()
		{
			return Scenes.Boot();
		}

		static string NewKey()
		{
			// The key ends in a new GUID as 32 hex digits, so no earlier write has touched it and
			// it reads as 0 at first.
			return "bt_" + Guid.NewGuid().ToString("N");
		}

		static IncrementUpgrade Increment(string key, int amount)
		{
			return new IncrementUpgrade().With("m_upgrade", key).With("m_amount", amount);
		}

		static CompareUpgradeValue Compare(string key, Operation operation, int value)
		{
			return new CompareUpgradeValue().With("m_upgrade", key).With("m_operation", operation).With("m_value", value);
		}

		static ForEachEntity ForEach(bool endOnFailure, Task child)
		{
			return new ForEachEntity { child }.Ref("m_input", "Entities", true).Ref("m_output", "Target").With("m_endOnFailure", endOnFailure);
		}

		/// <summary>A tree asset declaring the variables the game's trees declare.</summary>
		static ExtendedExternalBehaviorTree Tree(Task root)
		{
			var tree = ScriptableObject.CreateInstance<ExtendedExternalBehaviorTree>();
			foreach (string name in new[] { "Self", "Owner", "Root", "Target" })
			{
				tree.BehaviorSource.SetVariable(name, new SharedEntity());
			}
			tree.BehaviorSource.RootTask = root;
			return tree;
		}

		/// <summary>Spawns an entity from a prefab kept outside the scene, with a BehaviorExt running the trees.</summary>
		static Entity Spawn(params ExtendedExternalBehaviorTree[] trees)
		{
			return Spawn(prefab => { }, trees);
		}

		static Entity Spawn(Action<GameObject> build, params ExtendedExternalBehaviorTree[] trees)
		{
			// The inactive holder keeps the prefab inactive, so in Unity the components added to
			// it get no Awake while it is being set up.
			var holder = new GameObject("Prefabs");
			holder.SetActive(false);
			var prefab = new GameObject("Dummy");
			prefab.transform.SetParent(holder.transform);
			prefab.AddComponent<BehaviorExt>().Behaviors.AddRange(trees);
			// build runs after BehaviorExt is added and before the spawn, so whatever it adds is
			// on the prefab when SpawnEntity reads it.
			build(prefab);
			return Game.Instance.Simulation.SpawnEntity(prefab.GetComponent<Entity>(), Vector3.zero, Quaternion.identity);
		}
	}
}
