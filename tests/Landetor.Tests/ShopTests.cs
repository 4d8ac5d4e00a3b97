/*
 * Checks buying through ItemExt.Pickup and CostExt: gold is debited only when every cost can be
 * met, a shipped relic charges its price, global cost modifiers respect their floor with a
 * matching credit, and a priced item shows its price popup. Costs are built with Kit and charged
 * against an avatar spawned with a set amount of gold.
 */
using System.Collections.Generic;
using Landetor.Example;
using UnityEngine;
using Xunit;

namespace Landetor.Tests
{
	public class ShopTests
	{
		[Fact]
		public void APurchaseDebitsTheGoldAndOneWithTooLittleGoldIsRefused()
		{
			Kit.Boot();
			ResourceData gold = GameData.Instance.GoldResource;
			ItemData food = Kit.Item("food-test", ItemData.ItemHint.Health, Kit.Cost(gold, 10));
			Entity avatar = Kit.SpawnAvatar(gold, 12);
			InventoryExt inventory = avatar.GetExtension<InventoryExt>();
			Entity template = Kit.ItemTemplate(food, CostExt.CostType.Purchase);
			ItemExt first = Kit.Spawn(template).GetExtension<ItemExt>();
			ItemExt second = Kit.Spawn(template).GetExtension<ItemExt>();

			// Pickup with false is refused for this purchase item. With true it charges 10 of the
			// 12 gold, leaving 2.
			Assert.False(first.Pickup(avatar, false, InventoryExt.slot_food));
			Assert.True(first.Pickup(avatar, true, InventoryExt.slot_food));
			Assert.Equal(2, inventory.GetResource(gold));

			// Two gold cannot cover 10, so the second pickup fails and nothing is taken.
			Assert.False(second.Pickup(avatar, true, InventoryExt.slot_food));
			Assert.Equal(2, inventory.GetResource(gold));
			TestGame.Frames(2);
			// After two frames the bought item is gone and the refused one remains.
			Assert.False(first.Entity.IsValid);
			Assert.True(second.Entity.IsValid);

			ResourceData blood = Kit.Data<ResourceData>("resource-health-test");
			Startup.Set(blood, "m_type", ResourceData.ResourceType.Health);
			var bloodThenGold = new List<ResourceManager.Resource> { new ResourceManager.Resource(blood, 1), new ResourceManager.Resource(gold, 10) };
			ItemData stew = Kit.Item("stew-test", ItemData.ItemHint.Health, new ItemData.CostGroup { type = CostExt.CostType.Purchase, costs = bloodThenGold });
			ItemExt third = Kit.Spawn(Kit.ItemTemplate(stew, CostExt.CostType.Purchase)).GetExtension<ItemExt>();
			int hp = avatar.GetExtension<HealthExt>().CurrentHP;
			// Stew costs 1 health, then 10 gold. The gold check fails, and neither gold nor HP is
			// taken, so the health cost is not charged on its own.
			Assert.False(third.Pickup(avatar, true, InventoryExt.slot_food));
			Assert.Equal(2, inventory.GetResource(gold));
			Assert.Equal(hp, avatar.GetExtension<HealthExt>().CurrentHP);
		}

		[Fact]
		public void AShippedRelicOnAShopShelfChargesItsPurchasePrice()
		{
			Kit.Boot();
			ResourceData gold = GameData.Instance.GoldResource;
			ItemData gift = Resources.Load<ItemData>("Data/Items/Relics/PilfersGift");
			int price = gift.GetCosts(CostExt.CostType.Purchase)[0].Amount;
			Entity avatar = Kit.SpawnAvatar(gold, price + 5);
			Entity relic = Kit.Spawn(Kit.ItemTemplate(gift, CostExt.CostType.Purchase));

			Assert.False(relic.GetExtension<CostExt>().IsFree);
			Assert.True(relic.GetExtension<ItemExt>().Pickup(avatar, true, InventoryExt.slot_relic));
			TestGame.Frames(2);

			// The avatar started with price + 5 gold, so 5 remain.
			Assert.Equal(5, avatar.GetExtension<InventoryExt>().GetResource(gold));
			Assert.True(avatar.HasItem(gift));
		}

		[Fact]
		public void GlobalCostModifiersCutPricesNoLowerThanAFifthAndCreditRefundsTheModifiedPrice()
		{
			Game game = Kit.Boot();
			ResourceData gold = GameData.Instance.GoldResource;
			ItemData relic = Kit.Item("sale-test", ItemData.ItemHint.Relic, Kit.Cost(gold, 10));
			Entity avatar = Kit.SpawnAvatar(gold, 100);
			InventoryExt inventory = avatar.GetExtension<InventoryExt>();
			CostExt cost = Kit.Spawn(Kit.ItemTemplate(relic, CostExt.CostType.Purchase)).GetExtension<CostExt>();
			cost.AddCostModifierKey("shop");

			game.ResourceManager.AddGlobalCostModifier(Kit.CostModifier("shop", gold, "-=", 3));
			Assert.True(cost.Charge(avatar));
			// The shop modifier takes 3 off 10, so 7 is charged from 100.
			Assert.Equal(93, inventory.GetResource(gold));

			game.ResourceManager.AddGlobalCostModifier(Kit.CostModifier("*", gold, "*=", 0.1f));
			Assert.True(cost.Charge(avatar));
			// With both modifiers, the price falls below 2, a fifth of 10, so 2 is charged: 93 - 2
			// = 91. Credit returns those 2.
			Assert.Equal(91, inventory.GetResource(gold));
			CostExt.Credit(avatar, cost.Entity, cost.Costs, cost.CostModifierKeys);
			Assert.Equal(93, inventory.GetResource(gold));

			ResourceData data = gold;
			// With no modifier keys, the base 10 comes back unchanged despite the * modifier.
			Assert.Equal(10, game.ResourceManager.GetModifiedCost(ref data, 10, ResourceManager.kEmpty));
			game.ResourceManager.AddGlobalCostModifier(Kit.CostModifier("shop", gold, "=", 0));
			// An = 0 modifier on the shop key makes the cost free.
			Assert.True(cost.IsFree);
		}

		[Fact]
		public void APricedItemShowsItsPriceTagWithoutAnError()
		{
			Kit.Boot();
			List<string> errors = new List<string>();
			Application.LogCallback onLog = (condition, stackTrace, type) => { if (type == LogType.Error || type == LogType.Exception) errors.Add(condition); };
			Application.logMessageReceived += onLog;
			Entity template = Kit.ItemTemplate(Kit.Item("tagged-test", ItemData.ItemHint.Relic, Kit.Cost(GameData.Instance.GoldResource, 10)), CostExt.CostType.Purchase);
			template.GetComponent<CostExt>().DecoratorBehavior = CostExt.DecoratorBehaviorType.Show;
			Entity item = Kit.Spawn(template);
			TestGame.Frames(90);
			// The handler is removed before the asserts, so a failing assert leaves nothing
			// attached to the global log event.
			Application.logMessageReceived -= onLog;

			Assert.Equal(1, Game.Instance.PopupManager.PopupCount(item, typeof(PricePopup)));
			// Expects one price popup for the item, with Cost text containing the 10, and no error
			// or exception logged over the 90 frames.
			Assert.Contains("10", Game.Instance.PopupManager.GetComponentInChildren<PricePopup>().transform.Find("Cost").GetComponent<LocalizedText>().Text);
			Assert.Empty(errors);
		}
	}
}
