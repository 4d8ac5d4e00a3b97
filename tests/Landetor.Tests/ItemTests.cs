/*
 * Tests items end to end in a booted title room: buying and picking up relics, loot tables, the
 * potion belt, blessings, curses and prayer, altar choices, combos, floor drops and blueprints.
 * Kit builds item data, prefabs and one-shot behavior trees in code, and sets private fields
 * through Startup.Set. Its prefabs live under an inactive holder, so they stay dormant until
 * spawned. Drop runs a DropItem tree and finds what it placed, and Walk sends trigger messages by
 * reflection. Several tests load shipped assets from Resources, so they also pin the names, combos
 * and numbers in that data.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class ItemTests
	{
		[Fact]
		public void BuyingARelicChargesGoldAndItsPickupBehaviorPutsItInTheAvatarsInventory()
		{
			Kit.Boot();
			ResourceData gold = GameData.Instance.GoldResource;
			// A relic priced at 10 gold; Kit.Item also unlocks it.
			ItemData relicData = Kit.Item("relic-test", ItemData.ItemHint.Relic, Kit.Cost(gold, 10));
			Entity relicEffect = Kit.StatusEffect(relicData);
			// The relic's pickup tree adds relicEffect to the tree's Target, with Self as the
			// source.
			Startup.Set(relicData, "m_pickedUpBehavior", Kit.Tree("Relic", new AddStatusEffect()
				.Ref("m_target", "Target").With("m_statusEffect", relicEffect).Ref("m_source", "Self")));

			Entity avatar = Kit.SpawnAvatar(gold, 25);
			Entity relic = Kit.Spawn(Kit.ItemTemplate(relicData, CostExt.CostType.Purchase));

			Assert.True(relic.GetExtension<ItemExt>().Pickup(avatar, true, InventoryExt.slot_relic));
			TestGame.Frames(2);

			// Buying took the price: the avatar's 25 gold minus 10 leaves 15, once the two frames
			// for the pickup have passed.
			Assert.Equal(15, avatar.GetExtension<InventoryExt>().GetResource(gold));
			Assert.True(avatar.HasItem(relicData));
			Assert.Equal(1, avatar.GetItemCount(ItemData.ItemHint.Relic));
			// The floor entity that was picked up is no longer valid.
			Assert.False(relic.IsValid);
		}

		[Fact]
		public void ALootTablePicksByWeightSkipsBlacklistedItemsAndFallsBackWhenNothingCanDrop()
		{
			Kit.Boot();
			ItemData never = Kit.Item("never-test", ItemData.ItemHint.Relic);
			ItemData banned = Kit.Item("banned-test", ItemData.ItemHint.Relic);
			ItemData common = Kit.Item("common-test", ItemData.ItemHint.Relic);
			ItemData fallback = Kit.Item("fallback-test", ItemData.ItemHint.Relic);
			ItemData last = Kit.Item("default-test", ItemData.ItemHint.Relic);
			// banned is blacklisted by guid, so its weight of 50 never counts; never has weight 0.
			// That leaves common, weight 1, as the only pick, which ten spawns check.
			GameData.Instance.Blacklisted.Add(banned.guid);
			LootTableData fallbackTable = Kit.LootTable("Fallback", ItemData.ItemHint.None, (fallback, 1));
			LootTableData table = Kit.LootTable("Relics", ItemData.ItemHint.Relic, (never, 0), (banned, 50), (common, 1));
			Startup.Set(table, "m_fallbackTable", fallbackTable);
			Startup.Set(table, "m_defaultLoot", last);
			// A free template with no item data of its own takes its item from the weighted table
			// list when it spawns.
			Entity template = Kit.ItemTemplate(null, CostExt.CostType.Free);
			Startup.Set(template.GetComponent<ItemExt>(), "m_weightedLootTables", new List<WeightedLootTableData> { new WeightedLootTableData { weight = 1, data = table } });

			for (int i = 0; i < 10; i++)
			{
				Assert.Same(common, Kit.Spawn(template).GetExtension<ItemExt>().Data);
			}
			// CanDrop also gives the reason, here Blacklisted.
			Assert.False(banned.CanDrop(out ItemData.DropResult result));
			Assert.Equal(ItemData.DropResult.Blacklisted, result);
			// A filter that rejects everything in the table falls through to m_fallbackTable and
			// finds fallback. A filter that rejects everything at all falls through to
			// m_defaultLoot.
			Assert.Same(fallback, table.GetItem(item => item == fallback));
			Assert.Same(last, table.GetItem(item => false));
		}

		[Fact]
		public void APotionNeedsAPotionSlotAndAFullBeltSwapsOutTheActivePotion()
		{
			Game game = Kit.Boot();
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			InventoryExt inventory = avatar.GetExtension<InventoryExt>();
			ItemData red = Kit.Item("red-potion-test", ItemData.ItemHint.Potion);
			ItemData blue = Kit.Item("blue-potion-test", ItemData.ItemHint.Potion);
			Entity floor = Kit.ItemTemplate(red, CostExt.CostType.Free);
			// The floor template has 5 HP and replaces red's template, so a red potion dropped
			// later is built from it and carries health.
			Kit.Health(floor.gameObject, 5);
			Startup.Set(red, "m_templateOverride", floor);
			ItemExt floorPotion = Kit.Spawn(floor).GetExtension<ItemExt>();

			// Picking up fails without a potion slot; after adding one, plus an equipment slot for
			// potions, it succeeds.
			Assert.False(floorPotion.Pickup(avatar, false, InventoryExt.slot_potion));
			inventory.AddPotionSlot();
			inventory.AddEquipmentSlot(new InventoryExt.EquipmentSlot { slot = InventoryExt.slot_potion, groupIndex = 0 });
			Assert.True(floorPotion.Pickup(avatar, false, InventoryExt.slot_potion));

			// The second argument gives the equipped potion its HP: red gets 3, then blue gets 2.
			Assert.True(inventory.EquipPotion(Kit.Equipment(red), 3));
			Assert.Same(red, inventory.ActivePotion.Entity.Data);
			// With a single belt slot, equipping blue swaps red out: the count stays 1, blue is
			// active with 2 HP, and a frame later red lies on the floor with its 3 HP.
			Assert.True(inventory.EquipPotion(Kit.Equipment(blue), 2));
			Assert.Equal(1, inventory.PotionCount);
			Assert.Same(blue, inventory.ActivePotion.Entity.Data);
			Assert.Equal(2, inventory.GetEquipmentHP(InventoryExt.slot_potion));
			TestGame.Frames(1);
			// floorPotion is excluded because it also carries red's data.
			Entity dropped = game.Simulation.Items.Find(item => item != floorPotion.Entity && item.GetExtension<ItemExt>().Data == red);
			Assert.Equal(3, dropped.GetExtension<HealthExt>().CurrentHP);
		}

		[Fact]
		public void BlessAndCurseDrawFromTheShippedTablesAndTheirEffectsTakeHoldOnTheAvatar()
		{
			Game game = Kit.Boot();
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			HealthExt health = avatar.GetExtension<HealthExt>();
			ItemData frailty = Resources.Load<ItemData>("Data/Items/Curses/Frailty");
			ItemData weakness = Resources.Load<ItemData>("Data/Items/Curses/Weakness");

			// The tree runs with no self and the avatar as target, so each task binds both
			// m_target and m_source to Target.
			var shrine = Kit.Tree("Shrine", new Sequence
			{
				new Bless().Ref("m_target", "Target").Ref("m_source", "Target"),
				new Curse().Ref("m_target", "Target").Ref("m_source", "Target").With("m_type", HealthExt.CurseType.Minor),
				new Curse().Ref("m_target", "Target").Ref("m_source", "Target").With("m_type", HealthExt.CurseType.Major),
			});
			// Run returns the tree's status at once, so the effects are checked without stepping
			// frames.
			Assert.Equal(TaskStatus.Success, game.BehaviorTreeRunner.Run(shrine, null, avatar));

			// One blessing and two curses, minor then major. The shipped tables must give Frailty
			// and Weakness, Frailty becomes discovered, Weakness counts one drop, and DamageAmp
			// reads 1.5.
			Assert.Equal(1, health.BlessingCount);
			Assert.Equal(2, health.CurseCount);
			Assert.True(avatar.HasItem(frailty) && avatar.HasItem(weakness));
			Assert.True(GameData.Instance.IsDiscovered(frailty));
			Assert.Equal(1, weakness.DropCount);
			Assert.Equal(1.5f, health.DamageAmp);
		}

		[Fact]
		public void ThePrayerRingOffersTheShippedBlessingsBesidePenanceAndPenanceLiftsACurse()
		{
			Game game = Kit.Boot();
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 100);
			HealthExt health = avatar.GetExtension<HealthExt>();
			// The avatar starts with 100 gold and one random minor curse.
			Assert.True(health.AddRandomCurse(HealthExt.CurseType.Minor, avatar));
			// A bare Shrine entity with no extensions is enough for Pray to use as its target.
			Entity shrine = Kit.Spawn(Kit.Entity(Kit.Prefab("Shrine"), "shrine-test"));

			var prayer = Kit.Tree("Prayer", new Sequence
			{
				new Pray().Ref("m_avatar", "Target").Ref("m_target", "Self").Ref("m_blessingOutput", "Blessing"),
				new RunItemPickup().Ref("m_data", "Blessing").Ref("m_self", "Self").Ref("m_target", "Target"),
			});
			// Blessing is declared as a shared data variable, so that Pray can write the chosen
			// blessing and RunItemPickup can read it.
			prayer.BehaviorSource.SetVariable("Blessing", new SharedDataObject());
			game.BehaviorTreeRunner.Run(prayer, shrine, avatar);
			PrayPopup popup = Object.FindObjectOfType<PrayPopup>();
			// The popup may take up to 60 frames to become ready.
			TestGame.RunUntil(() => popup.Ready, 60);
			var offered = new List<string>();
			foreach (AltarListItem item in popup.GetComponentsInChildren<AltarListItem>())
			{
				offered.Add(item.Blessing.name);
			}
			// Sorted because the order of the list items is not what is checked; the shipped offer
			// is Haste and Vitality beside Penance.
			offered.Sort();
			Assert.Equal(new[] { "Haste", "Penance", "Vitality" }, offered);
			// The chosen blessing is Penance: it costs all 100 gold, lifts the curse, brings
			// DamageAmp back to 1, puts Frailty among the simulation's items and counts one
			// penance.
			popup.Pray();
			TestGame.Frames(2);

			Assert.Equal("Penance", popup.Blessing.name);
			Assert.Equal(0, avatar.GetExtension<InventoryExt>().GetResource(GameData.Instance.GoldResource));
			Assert.Equal(0, health.CurseCount);
			Assert.Equal(1f, health.DamageAmp);
			Assert.Contains(game.Simulation.Items, item => item.GetExtension<ItemExt>().Data.name == "Frailty");
			Assert.Equal(1, GameData.Instance.GetUpgradeValue(Upgrade.penance_count));
		}

		[Fact]
		public void TheAltarRelicAndTheShippedRelicsThatComboIntoItCountAsDroppedWhenTheAvatarSpawns()
		{
			Game game = Kit.Boot();
			GameData.Instance.Load(0);
			ItemData gift = Resources.Load<ItemData>("Data/Items/Relics/PilfersGift");
			ItemData masamune = Resources.Load<ItemData>("Data/Items/Relics/Masamune");
			ItemData blade = Resources.Load<ItemData>("Data/Items/Relics/PilfersBlade");
			// With the gift's combo result on the altar, spawning the avatar gives PilfersBlade
			// and Masamune one drop each, and the gift itself reports LimitReached.
			GameData.Instance.SetAltarItem(gift.ComboResult);

			game.Simulation.SpawnAvatars();

			Assert.NotNull(game.Simulation.GetPlayerByIndex(0).Avatar);
			Assert.Equal(1, blade.DropCount);
			Assert.Equal(1, masamune.DropCount);
			Assert.False(gift.CanDrop(out ItemData.DropResult result));
			Assert.Equal(ItemData.DropResult.LimitReached, result);
		}

		[Fact]
		public void AnAltarChoiceOpensItsPopupOnTheAvatarsRelicsNamesTheirSlotAndItsTargetChoosesTheRelicShown()
		{
			Game game = Kit.Boot();
			ItemData idol = Kit.Item("idol-test", ItemData.ItemHint.Relic);
			// The idol uses the relic slot, which the popup names Relic.
			Startup.Set(idol, "m_slot", InventoryExt.slot_relic);
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			// The avatar holds the idol through its status effect, not through a Pickup.
			avatar.GetExtension<HealthExt>().AddStatusEffect(Kit.StatusEffect(idol).GetComponent<StatusEffectExt>(), new StatusEffectExt.StatusEffectData(), avatar);
			// The cost modifier key is empty, and the choice lands in the Chosen variable through
			// m_itemOputput, spelled as in the task.
			var choice = Kit.Tree("Altar", new ChooseItem().Ref("m_avatar", "Target").With("m_forAltar", true).With("m_costModifierKey", "").Ref("m_itemOputput", "Chosen"));
			choice.BehaviorSource.SetVariable("Chosen", new SharedDataObject());
			game.BehaviorTreeRunner.Run(choice, avatar, avatar);

			ChooseItemPopup popup = Object.FindObjectOfType<ChooseItemPopup>();
			TestGame.RunUntil(() => popup.Ready, 60);
			Assert.Equal("Relic", popup.transform.Find("Content/Slot").GetComponent<LocalizedText>().Text);
			// Clicking Target selects the relic shown, the idol, and sets the popup's hint to the
			// confirm hint.
			popup.transform.Find("Target").GetComponent<UIButton>().DoClick();
			Assert.Same(idol, popup.Item);
			Assert.Equal(Popup.ConfirmHint, popup.Hint);
		}

		[Fact]
		public void APickedUpRelicRaisesTheGoldItsHolderKeepsAndTakingItsComboPieceTurnsBothIntoTheResult()
		{
			Kit.Boot();
			GameData.Instance.Load(0);
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			ItemData gift = Resources.Load<ItemData>("Data/Items/Relics/PilfersGift");
			// ScatterItem builds a floor item at the origin from the gift's shipped template.
			Entity relic = ItemExt.ScatterItem(GameData.Instance.GetItemTemplate(gift), gift, Vector3.zero);

			Assert.True(relic.GetExtension<ItemExt>().Pickup(avatar, false, InventoryExt.slot_relic));
			TestGame.Frames(2);

			Assert.True(avatar.HasItem(gift));
			Assert.Equal(1, avatar.GetItemCount(ItemData.ItemHint.Relic));
			// Holding the gift sets GoldKeepPercent to 25.
			Assert.Equal(25, avatar.GetExtension<InventoryExt>().GoldKeepPercent);
			Assert.False(relic.IsValid);

			ItemData masamune = Resources.Load<ItemData>("Data/Items/Relics/Masamune");
			Entity piece = ItemExt.ScatterItem(GameData.Instance.GetItemTemplate(masamune), masamune, Vector3.zero);
			// Taking Masamune while holding the gift replaces both with their combo result,
			// leaving one relic, and an ItemComboPopup appears.
			Assert.True(piece.GetExtension<ItemExt>().Pickup(avatar, false, InventoryExt.slot_relic));
			TestGame.Frames(2);

			Assert.True(avatar.HasItem(gift.ComboResult));
			Assert.False(avatar.HasItem(gift));
			Assert.False(avatar.HasItem(masamune));
			Assert.Equal(1, avatar.GetItemCount(ItemData.ItemHint.Relic));
			Assert.NotNull(Object.FindObjectOfType<ItemComboPopup>());
		}

		[Fact]
		public void ARelicThatADropPutsOnTheFloorPromptsWhileTheAvatarStandsAtItAndIsTakenWithTheInteractPress()
		{
			Kit.Boot();
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			ItemData gift = Resources.Load<ItemData>("Data/Items/Relics/PilfersGift");
			// The drop puts the shipped gift on the floor at the avatar.
			Entity relic = Drop(avatar, DropItem.DropItemData.DropType.Item, gift);

			// Standing at the relic shows a Prompt with the item's display name; leaving removes
			// the prompt within 60 frames.
			Walk(avatar, relic, "OnTriggerEnter");
			Prompt prompt = Object.FindObjectOfType<Prompt>();
			Assert.Equal(gift.DisplayName, prompt.GetComponentInChildren<LocalizedText>().LocID);
			Walk(avatar, relic, "OnTriggerExit");
			TestGame.RunUntil(() => prompt == null, 60);
			Walk(avatar, relic, "OnTriggerEnter");
			prompt = Object.FindObjectOfType<Prompt>();
			// An interact press while standing there takes the relic; the floor object goes
			// inactive and the prompt then goes away.
			TestGame.Press(RewiredConsts.Action.interact);
			TestGame.Frames(2);

			Assert.True(avatar.HasItem(gift));
			Assert.False(relic.gameObject.activeInHierarchy);
			TestGame.RunUntil(() => prompt == null, 60);
		}

		[Fact]
		public void ABlueprintThatADropPutsOnTheFloorIsStudiedDiscoversItsItemIsGoneAndLeavesTheRelicUnheld()
		{
			Kit.Boot();
			GameData.Instance.Load(0);
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			// Picks from the shipped blueprint table an item that can still be discovered, so
			// studying has something new to teach.
			ItemData planned = GameData.Instance.BlueprintTable.GetItem(item => item.CanDiscover(out ItemData.DiscoverResult _));
			Entity blueprint = Drop(avatar, DropItem.DropItemData.DropType.Blueprint, planned);
			Assert.False(planned.IsDiscovered);

			// Studying with interact discovers the item but puts nothing into the inventory, so no
			// relic is held.
			Walk(avatar, blueprint, "OnTriggerEnter");
			TestGame.Press(RewiredConsts.Action.interact);
			TestGame.Frames(1);

			Assert.True(planned.IsDiscovered);
			Assert.False(avatar.HasItem(planned));
			Assert.Equal(0, avatar.GetItemCount(ItemData.ItemHint.Relic));
			Assert.False(blueprint.gameObject.activeInHierarchy);
		}

		/// <summary>
		/// Runs a drop of the given data at the avatar, as a death or chest tree does, and gives back
		/// what it put down once its trees have started.
		/// </summary>
		static Entity Drop(Entity at, DropItem.DropItemData.DropType type, ItemData data)
		{
			// The Data source type makes the drop use itemData as given.
			var drop = new DropItem.DropItemData { dropType = type, sourceType = DropItem.DropItemData.DataSourceType.Data, itemData = new SharedDataObject { Value = data } };
			Game.Instance.BehaviorTreeRunner.Run(Kit.Tree("Drop", new DropItem().Ref("m_target", "Self").With("m_data", drop)), at, null);
			TestGame.Frames(1);
			// The first ItemExt carrying the data is taken as the drop, so no other item in the
			// scene may carry that data.
			return System.Array.Find(Object.FindObjectsOfType<ItemExt>(), item => item.Data == data).Entity;
		}

		/// <summary>
		/// The avatar enters or leaves the item's trigger: the physics stand-in sends no trigger
		/// messages, so the one the engine would send is sent here.
		/// </summary>
		static void Walk(Entity avatar, Entity item, string message)
		{
			// Enables the avatar player's input, so that an interact press made next by the caller
			// is read.
			avatar.Player.EnableInput();
			var listener = item.GetComponent<CollisionListenerSimple>();
			// Calls the non-public OnTriggerEnter or OnTriggerExit on the item's listener with the
			// avatar's collider, then steps one frame so the prompt can react.
			typeof(CollisionListenerSimple).GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(listener, new object[] { avatar.GetComponent<Collider>() });
			TestGame.Frames(1);
		}

		[Fact]
		public void APickedUpPotionGoesIntoTheBeltAndDrinkingItHealsAndUsesItUp()
		{
			Kit.Boot();
			Entity avatar = Kit.SpawnAvatar(GameData.Instance.GoldResource, 0);
			InventoryExt inventory = avatar.GetExtension<InventoryExt>();
			HealthExt health = avatar.GetExtension<HealthExt>();
			ItemData potion = Resources.Load<ItemData>("Data/Items/Potions/HealthPotion");
			// One potion slot lets the shipped HealthPotion go into the belt as the active potion.
			inventory.AddPotionSlot();
			Entity item = ItemExt.ScatterItem(GameData.Instance.GetItemTemplate(potion), potion, Vector3.zero);
			Assert.True(item.GetExtension<ItemExt>().Pickup(avatar, false, InventoryExt.slot_potion));
			TestGame.Frames(2);
			Assert.Same(potion, inventory.ActivePotion.Entity.Data);

			// Takes 3 HP directly first, so the heal has room to show.
			health.ChangeHP(null, null, HealthExt.DamageType.Direct, true, -3, out int hurt);
			int before = health.CurrentHP;
			// The active potion entity's drink ability is used. For example, after 3 damage it
			// reads before + 2 two frames later, and the belt is then empty.
			Assert.True(inventory.ActivePotion.Entity.GetExtension<CasterExt>().UseAbility("drink", ActivationStage.Stage1, TargetData.kEmptyTarget));
			TestGame.Frames(2);

			Assert.Equal(before + 2, health.CurrentHP);
			Assert.Equal(0, inventory.PotionCount);
		}
	}

	/// <summary>
	/// Prefabs and data built in code, as the editor would have made them.
	/// </summary>
	internal static class Kit
	{
		/// <summary>
		/// Holder of every prefab made by Prefab; it is inactive, so no component on a prefab runs.
		/// </summary>
		static GameObject sPrefabs;

		/// <summary>
		/// Boots and waits for the title zone, whose data prices are read against.
		/// </summary>
		public static Game Boot()
		{
			// Dropping the holder makes the next Prefab call create a fresh one for this game
			// instead of reusing one from an earlier boot.
			sPrefabs = null;
			// TitleRoom is only built when it is not already loadable, so repeated boots do not
			// build it twice.
			if (!Application.CanStreamedLevelBeLoaded("TitleRoom"))
			{
				Scenes.Room("TitleRoom");
			}
			Game game = TestGame.Boot();
			// Waits until a room is current and the simulation is unpaused, so each test starts in
			// play.
			TestGame.RunUntil(() => game.Simulation.Zone.CurrentRoom != null && !game.Simulation.IsPaused);
			return game;
		}

		public static Entity Spawn(Entity prefab, Entity owner = null)
		{
			return Game.Instance.Simulation.SpawnEntity(prefab, Vector3.zero, Quaternion.identity, -1, owner);
		}

		/// <summary>
		/// Spawns the game's avatar with the given gold and lets its trees start, so they hear what
		/// happens next.
		/// </summary>
		public static Entity SpawnAvatar(ResourceData gold, int goldAmount)
		{
			Game.Instance.Simulation.SpawnAvatars();
			Entity avatar = Game.Instance.Simulation.GetPlayerByIndex(0).Avatar;
			avatar.GetExtension<InventoryExt>().SetResource(gold, goldAmount);
			TestGame.Frames(1);
			return avatar;
		}

		/// <summary>
		/// A prefab: an active object under an inactive holder, so nothing runs until it is spawned.
		/// </summary>
		public static GameObject Prefab(string name)
		{
			if (sPrefabs == null)
			{
				sPrefabs = new GameObject("Prefabs");
				sPrefabs.SetActive(false);
			}
			GameObject go = new GameObject(name);
			// SetParent with false keeps the local transform, so the new object sits at the
			// holder's origin.
			go.transform.SetParent(sPrefabs.transform, false);
			return go;
		}

		public static Entity Entity(GameObject go, string guid, EntityData data = null)
		{
			Entity entity = go.AddComponent<Entity>();
			Startup.Set(entity, "m_guid", guid);
			// data may be null; ItemTemplate passes none.
			Startup.Set(entity, "m_data", data);
			return entity;
		}

		public static T Data<T>(string guid) where T : DataObject
		{
			T data = ScriptableObject.CreateInstance<T>();
			// The guid doubles as the object's name, which ItemTemplate, Equipment and
			// StatusEffect build their own names from.
			data.name = guid;
			Startup.Set(data, "m_guid", guid);
			return data;
		}

		public static ItemData.CostGroup Cost(ResourceData resource, int amount, CostExt.CostType type = CostExt.CostType.Purchase)
		{
			// A cost group holding a single resource amount, of type Purchase unless told
			// otherwise.
			return new ItemData.CostGroup { type = type, costs = new List<ResourceManager.Resource> { new ResourceManager.Resource(resource, amount) } };
		}

		public static ItemData Item(string guid, ItemData.ItemHint hint, params ItemData.CostGroup[] costs)
		{
			return Item<ItemData>(guid, hint, costs);
		}

		public static T Item<T>(string guid, ItemData.ItemHint hint, params ItemData.CostGroup[] costs) where T : ItemData
		{
			T item = Data<T>(guid);
			// Every list and LocID field gets a value here, and the default pickup tree runs
			// DoNothing, so a test only needs to set what it checks.
			Startup.Set(item, "m_hint", hint);
			Startup.Set(item, "m_costGroups", new List<ItemData.CostGroup>(costs));
			Startup.Set(item, "m_tags", new List<Tag> { Tag.item });
			Startup.Set(item, "m_displayName", new LocID());
			Startup.Set(item, "m_description", new LocID());
			Startup.Set(item, "m_flavor", new LocID());
			Startup.Set(item, "m_maxDropCount", -1);
			Startup.Set(item, "m_pickedUpBehavior", Tree(guid, new DoNothing()));
			// The item is unlocked in GameData as soon as it is made.
			GameData.Instance.Unlock(item);
			return item;
		}

		/// <summary>
		/// A one-shot tree that declares the variables ExternalBehaviorRunner binds.
		/// </summary>
		public static ExtendedExternalBehaviorTree Tree(string name, Task root)
		{
			var tree = ScriptableObject.CreateInstance<ExtendedExternalBehaviorTree>();
			tree.BehaviorSource.behaviorName = name;
			// Each of the five names gets an empty SharedEntity; trees that need more, such as
			// Blessing or Chosen, get them from the caller after Tree returns.
			foreach (string variable in new[] { "Self", "Owner", "Root", "Link", "Target" })
			{
				tree.BehaviorSource.SetVariable(variable, new SharedEntity());
			}
			tree.BehaviorSource.RootTask = root;
			return tree;
		}

		public static InventoryExt Inventory(GameObject go, params ResourceManager.Resource[] resources)
		{
			InventoryExt inventory = go.AddComponent<InventoryExt>();
			var max = new List<ResourceManager.Resource>();
			foreach (ResourceManager.Resource resource in resources)
			{
				// Each given resource gets a maximum of 9999; minimums are left empty.
				max.Add(new ResourceManager.Resource(resource.Data, 9999));
			}
			// Every list starts empty rather than null, and each given resource also starts at its
			// given amount.
			Startup.Set(inventory, "m_initialEquipmentSlots", new List<InventoryExt.EquipmentSlot>());
			Startup.Set(inventory, "m_minResources", new List<ResourceManager.Resource>());
			Startup.Set(inventory, "m_maxResources", max);
			Startup.Set(inventory, "m_resources", new List<ResourceManager.Resource>(resources));
			Startup.Set(inventory, "m_resourceModifiers", new List<ResourceManager.ResourceModifier>());
			Startup.Set(inventory, "m_potionSlotCount", new MinMaxInt(0, 0, 3));
			return inventory;
		}

		public static HealthExt Health(GameObject go, int maxHP)
		{
			HealthExt health = go.AddComponent<HealthExt>();
			// Armor starts empty; the floor potion template uses 5 max HP.
			Startup.Set(health, "m_armor", new List<HealthExt.Armor>());
			Startup.Set(health, "m_maxHP", maxHP);
			return health;
		}

		/// <summary>
		/// An item on the floor (or a shop shelf) carrying the given data and price type.
		/// </summary>
		public static Entity ItemTemplate(ItemData data, CostExt.CostType costType)
		{
			// With no data, the template is named Loot and its item comes from the loot tables set
			// on it later.
			string name = data != null ? data.name : "Loot";
			GameObject go = Prefab(name);
			Entity entity = Entity(go, "item-" + name);
			entity.SortingType = Landetor.Entity.SortType.Item;
			ItemExt item = go.AddComponent<ItemExt>();
			Startup.Set(item, "m_data", data);
			Startup.Set(item, "m_weightedLootTables", new List<WeightedLootTableData>());
			CostExt cost = go.AddComponent<CostExt>();
			// The cost type decides whether the item is free or bought; its decorator is hidden.
			cost.Type = costType;
			cost.DecoratorBehavior = CostExt.DecoratorBehaviorType.Hide;
			return entity;
		}

		public static ResourceManager.ResourceModifier CostModifier(string key, ResourceData resource, string op, float value)
		{
			// A cost modifier for one resource, of type Both, with the given operation and value.
			var modifier = new ResourceManager.ResourceModifier { key = key, resource = resource, type = ResourceManager.ResourceModifier.ModifierType.Both };
			modifier.operation.op = op;
			modifier.operation.value.Value = value;
			return modifier;
		}

		public static LootTableData LootTable(string name, ItemData.ItemHint rerollHint, params (ItemData item, int weight)[] loot)
		{
			// The table's guid is loot- followed by its name, and its entries keep the order
			// given.
			LootTableData table = Data<LootTableData>("loot-" + name);
			Startup.Set(table, "m_name", name);
			Startup.Set(table, "m_rerollHint", rerollHint);
			var entries = new List<LootTableData.LootData>();
			foreach (var (item, weight) in loot)
			{
				entries.Add(new LootTableData.LootData { item = item, weight = weight });
			}
			Startup.Set(table, "m_loot", entries);
			return table;
		}

		/// <summary>
		/// What an item becomes in an equipment slot.
		/// </summary>
		public static EquipmentExt Equipment(ItemData data)
		{
			GameObject go = Prefab(data.name + "Equipment");
			// Its guid is equipment- followed by the item's guid, and it carries the item's data,
			// as EquipPotion's Entity.Data checks read it.
			Entity(go, "equipment-" + data.guid, data);
			go.AddComponent<Animator>();
			return go.AddComponent<EquipmentExt>();
		}

		/// <summary>
		/// The status effect that a relic, blessing or curse becomes on its holder.
		/// </summary>
		public static Entity StatusEffect(ItemData data)
		{
			GameObject go = Prefab(data.name + "Effect");
			// Its guid is effect- followed by the item's guid, and it carries the item's data
			// beside a StatusEffectExt.
			Entity entity = Entity(go, "effect-" + data.guid, data);
			go.AddComponent<StatusEffectExt>();
			return entity;
		}
	}
}
