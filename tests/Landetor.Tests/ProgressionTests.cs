/*
 * Drives progression rules through GameData and ItemData: discovery and drop checks gated by
 * requirements, left-to-right requirement lists, familiar levelling from XP held in the familiar's
 * own inventory, respawning a saved familiar, pet following, and the remaining-blueprint count.
 * Most tests start from Kit.Boot and set asset fields through Startup.Set before acting, so their
 * checks depend on those values and not on shipped data. The save and follow tests instead boot
 * scenes and load shipped assets from Resources.
 */
using System.Collections.Generic;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class ProgressionTests
	{
		[Fact]
		public void AnItemIsDiscoveredOnceItsRequirementsAreMetAndAutoUnlocksThenDrops()
		{
			Kit.Boot();
			GameData data = GameData.Instance;
			ItemData lantern = Kit.Data<ItemData>("lantern-test");
			// With auto-unlock on, Discover also unlocks the item. The empty drop list leaves the
			// lock as the only thing that can block a drop.
			Startup.Set(lantern, "m_autoUnlock", true);
			Startup.Set(lantern, "m_dropRequirements", new List<Requirement>());
			Startup.Set(lantern, "m_discoverRequirements", new List<Requirement>
			{
				new Requirement { type = Requirement.RequirementType.Upgrade, key = "test_lantern_forge", comparison = ">=", value = 1 }
			});

			// The forge upgrade is still unset, so the single >= 1 requirement fails and the
			// result says so.
			Assert.False(lantern.CanDiscover(out ItemData.DiscoverResult discover));
			Assert.Equal(ItemData.DiscoverResult.RequirementsNotMet, discover);
			data.SetUpgradeValue("test_lantern_forge", 1);
			Assert.True(lantern.CanDiscover(out discover));
			// Being discoverable is not being droppable: until the item is unlocked, the drop
			// check reports Locked.
			Assert.False(lantern.CanDrop(out ItemData.DropResult drop));
			Assert.Equal(ItemData.DropResult.Locked, drop);

			Assert.True(data.Discover(lantern));
			Assert.True(lantern.IsUnlocked);
			// Discovery happens once; a second check reports AlreadyDiscovered.
			Assert.False(lantern.CanDiscover(out discover));
			Assert.Equal(ItemData.DiscoverResult.AlreadyDiscovered, discover);
			Assert.True(lantern.CanDrop(out drop));
		}

		[Fact]
		public void RequirementsCombineStrictlyLeftToRight()
		{
			Kit.Boot();
			ItemData candle = Kit.Item("candle-test", ItemData.ItemHint.Misc);
			var unlocked = new Requirement { type = Requirement.RequirementType.Unlocked, entityData = candle, operation = Requirement.OperationType.Or };
			var discovered = new Requirement { type = Requirement.RequirementType.Discovered, entityData = candle, operation = Requirement.OperationType.And };
			var forge = new Requirement { type = Requirement.RequirementType.Upgrade, key = "test_forge", comparison = "==", value = 2 };

			// Between this call and the next, only test_forge changes, to the 2 the == check
			// wants, so the flip from false to true comes from the last requirement in the list.
			Assert.False(Requirement.CheckAll(new List<Requirement> { unlocked, discovered, forge }));
			GameData.Instance.SetUpgradeValue("test_forge", 2);
			Assert.True(Requirement.CheckAll(new List<Requirement> { unlocked, discovered, forge }));
			// An empty list passes.
			Assert.True(Requirement.CheckAll(new List<Requirement>()));
		}

		[Fact]
		public void AnEquippedFamiliarLevelsUpFromTheXPInItsInventory()
		{
			Kit.Boot();
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			ResourceData xp = GameData.Instance.XPResource;
			FamiliarData bat = Kit.Item<FamiliarData>("bat-test", ItemData.ItemHint.Familiar);
			// The thresholds are 0, 10 and 30. With 15 XP the bat is past the second threshold, so
			// it is at level 2, and 0.25 matches (15 - 10) / (30 - 10).
			Startup.Set(bat, "m_levels", new List<int> { 0, 10, 30 });
			GameObject go = Kit.Prefab("Bat");
			Kit.Entity(go, "familiar-bat-test", bat);
			Kit.Inventory(go, new ResourceManager.Resource(xp, 0));
			go.AddComponent<MoverExt>();
			Startup.Set(go.AddComponent<PetExt>(), "m_autoAdjustVisualLayer", false);
			int levelUps = 0;

			Entity familiar = Kit.Spawn(go.GetComponent<Entity>(), avatar);
			avatar.GetExtension<PetOwnerExt>().EquipPet(familiar, PetOwnerExt.PetSlotType.Primary);
			familiar.RegisterEvent(EntityEvent.EventType.LevelUp, (target, e) => levelUps++);
			PetExt pet = familiar.GetExtension<PetExt>();
			// Equipping records the bat's guid as GameData's current familiar.
			Assert.Equal(bat.guid, GameData.Instance.Familiar);

			familiar.GetExtension<InventoryExt>().ChangeResource(xp, 15);
			// Two frames after the XP change, exactly one LevelUp event must have fired.
			TestGame.Frames(2);
			Assert.Equal(2, pet.CurrentLevel);
			Assert.Equal(1, levelUps);
			Assert.Equal(0.25f, pet.XPRatio);

			// Adding 40 brings the total to 55, past the last threshold of 30.
			familiar.GetExtension<InventoryExt>().ChangeResource(xp, 40);
			Assert.True(pet.IsMaxLevel);
			Assert.Same(familiar, avatar.GetExtension<PetOwnerExt>().GetPet(bat));
		}

		[Fact]
		public void TheSavedFamiliarIsRespawnedWithItsXPWhenARunContinues()
		{
			// A save whose auto-save sits in the lobby and lists 15 XP for the saved familiar id,
			// which the test expects back at level 2.
			string data = TestGame.NewDataPath("Save0.json", "{ \"peonID\": \"pc-peon\", \"familiar\": \"4f2ebf67c2ab4103bba07ae33f8fce10\", "
				+ "\"autoSaveData\": { \"seed\": 77, \"zone\": \"zone-lobby\", \"timer\": 12, \"hp\": 6, \"familiarXP\": [{ \"id\": \"4f2ebf67c2ab4103bba07ae33f8fce10\", \"xp\": 15 }] } }");
			// The title room scene is registered before boot so the title zone has a room to lay
			// out.
			Scenes.Room("TitleRoom");
			Game game = TestGame.Boot(data);
			TestGame.RunUntil(() => game.Simulation.Zone.CurrentRoom != null && !game.Simulation.IsPaused);
			Assert.True(GameData.Instance.Load(0));

			game.Simulation.SpawnAvatars();
			Entity familiar = game.Simulation.GetPlayerByIndex(0).Avatar.GetExtension<PetOwnerExt>().GetPet(PetOwnerExt.PetSlotType.Primary);
			Assert.Same(Resources.Load<FamiliarData>("Data/Items/Familiars/Canary"), familiar.Data);
			Assert.Equal(2, familiar.GetExtension<PetExt>().CurrentLevel);
		}

		[Fact]
		public void TheEquippedCanaryFollowsItsOwnerWhenTheOwnerWalksAway()
		{
			Game game = Scenes.Boot();
			GameData.Instance.SetFamiliar(Resources.Load<FamiliarData>("Data/Items/Familiars/Canary"));
			game.Simulation.SpawnAvatars();
			Entity avatar = game.Simulation.GetPlayerByIndex(0).Avatar;
			Entity canary = avatar.GetExtension<PetOwnerExt>().GetPet(PetOwnerExt.PetSlotType.Primary);
			TestGame.Frames(1);

			// The avatar moves 6 units on x. After 60 frames the canary must have closed more than
			// half of that gap.
			avatar.transform.position += new Vector3(6f, 0f, 0f);
			float away = Vector3.Distance(canary.Position, avatar.Position);
			TestGame.Frames(60);
			Assert.True(Vector3.Distance(canary.Position, avatar.Position) < away / 2f);
		}

		[Fact]
		public void TheRemainingBlueprintsRequirementCountsTheShippedBlueprintUntilItsPickupDiscoversTheRelic()
		{
			Kit.Boot();
			var oneLeft = new List<Requirement> { new Requirement { type = Requirement.RequirementType.RemainingBlueprints, comparison = "==", value = 1 } };
			ItemData masamune = Resources.Load<ItemData>("Data/Items/Relics/Masamune");
			// Before any pickup exactly one blueprint remains, so == 1 holds.
			Assert.True(Requirement.CheckAll(oneLeft));

			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			Entity blueprint = Kit.Spawn(GameData.Instance.BlueprintTemplate);
			Assert.Same(masamune, blueprint.GetExtension<ItemExt>().Data);
			// Picking up the blueprint discovers its relic. Two frames later the remaining count
			// has gone from 1 to 0 and the relic is unlocked.
			Assert.True(blueprint.GetExtension<ItemExt>().Pickup(avatar, false, null));
			TestGame.Frames(2);

			Assert.False(Requirement.CheckAll(oneLeft));
			Assert.Equal(0, GameData.Instance.GetRemainingBlueprintCount());
			Assert.True(masamune.IsUnlocked);
		}
	}
}
