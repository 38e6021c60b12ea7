/*
 * Tests crafting recipes, processing machines, item prices, a merchant's sell price and shop
 * restocking. Every recipe, item, pack and shop is a ScriptableObject made in place rather than a
 * loaded asset. Item, Box and Cell come from InventoryRulesTests through the static using. The
 * shop tests write to shared singletons before calling Replenish, because the results depend on
 * them: the hook tables in ShopLibrary, the player's collected items in Statistics, the seed
 * shop's tier in ShopManager, and today's tag in GameManager.
 */
using System.Collections.Generic;
using System.Linq;
using TileStuff;
using UnityEngine;
using Xunit;
using static InventoryRulesTests;

// Rules of crafting, processing machines and shops, as the code's own comments state them.
public class CraftingShopRulesTests : GameTest
{
	/// <summary>
	/// The output amount is always 1. The ingredients keep their order, and passing none gives a
	/// recipe with an empty inItems array.
	/// </summary>
	static CraftingRecipe Recipe(CollectableItem output, params (CollectableItem itm, int amt)[] ins)
	{
		var r = ScriptableObject.CreateInstance<CraftingRecipe>();
		r.outItem = new CraftingRecipe.ProcessorRecipeItem { itm = output, amt = 1 };
		r.inItems = ins.Select(x => new CraftingRecipe.ProcessorRecipeItem { itm = x.itm, amt = x.amt }).ToArray();
		return r;
	}

	[Fact]
	public void RecipeIsMetOnlyWithEachIngredientWholeInOneCell()
	{
		CollectableItem flour = Item("flour"), egg = Item("egg");
		var cake = Recipe(Item("cake"), (flour, 3), (egg, 1));
		// A null container fails, while a recipe with no ingredients is met even by an empty
		// container. The last case holds 2 + 2 flour, which is enough in total, but it fails
		// because no single cell holds 3.
		Assert.False(cake.IsMet(null));
		Assert.True(Recipe(Item("air")).IsMet(new InventoryContainer()));
		Assert.True(cake.IsMet(Box(Cell(egg, 1), Cell(flour, 3))));
		Assert.False(cake.IsMet(Box(Cell(flour, 3))));
		Assert.False(cake.IsMet(Box(Cell(flour, 2), Cell(flour, 2), Cell(egg, 5))));
	}

	[Fact]
	public void HowManyCanIMakeIsTheSmallestQuotientOfTheFirstStacks()
	{
		CollectableItem flour = Item("flour"), egg = Item("egg");
		var cake = Recipe(Item("cake"), (flour, 3), (egg, 1));
		// Flour 7 / 3 = 2 and egg 4 / 1 = 4, and the smaller quotient, 2, is the answer. In the
		// case below, only the first flour stack counts, giving 5 / 3 = 1, and the second stack is
		// ignored.
		Assert.Equal(2, cake.HowManyCanIMake(Box(Cell(flour, 7), Cell(egg, 4))));
		Assert.Equal(1, cake.HowManyCanIMake(Box(Cell(flour, 7), Cell(egg, 1))));
		Assert.Equal(0, cake.HowManyCanIMake(Box(Cell(flour, 7))));
		// Only the first stack counts, as in HowManyOfThis.
		Assert.Equal(1, cake.HowManyCanIMake(Box(Cell(flour, 5), Cell(flour, 5), Cell(egg, 9))));
		// A recipe with no ingredients reports 999999, even against an empty box.
		Assert.Equal(999999, Recipe(Item("air")).HowManyCanIMake(Box()));
	}

	[Fact]
	public void ConsumeFromContainersDrawsEachUnitFromTheFirstContainerHoldingIt()
	{
		CollectableItem flour = Item("flour"), egg = Item("egg");
		var cake = Recipe(Item("cake"), (flour, 3), (egg, 2));
		InventoryContainer bag = Box(Cell(flour, 2), Cell(egg, 1)), chest = Box(Cell(egg, 4), Cell(flour, 5));
		// The list order decides where each unit comes from. For 3 flour, the bag gives its 2 and
		// the chest gives 1, leaving 5 → 4. For 2 eggs, the bag gives 1 and the chest gives 1,
		// leaving 4 → 3.
		cake.ConsumeFromContainers(new List<InventoryContainer> { bag, chest });
		Assert.Equal((0, 0), (bag.NumberOfThisItem(flour), bag.NumberOfThisItem(egg)));
		Assert.Equal((4, 3), (chest.NumberOfThisItem(flour), chest.NumberOfThisItem(egg)));

		// What no container holds is skipped quietly.
		Recipe(Item("x"), (Item("salt"), 2), (flour, 9)).ConsumeFromContainers(new List<InventoryContainer> { bag, chest });
		// Of the 9 flour asked for, only the chest's 4 remain, and they are all taken without any
		// error. The eggs are not part of this recipe and stay at 3.
		Assert.Equal(0, chest.NumberOfThisItem(flour));
		Assert.Equal(3, chest.NumberOfThisItem(egg));
	}

	[Fact]
	public void ProcessorConvertsOneInputOncePastFullProgress()
	{
		CollectableItem berry = Item("berry"), jam = Item("jam");
		var rec = Recipe(jam, (berry, 1));
		rec.craftDuration = 4;
		berry.cachedProcessorRecipe = rec;
		// The recipe is attached to the input item through cachedProcessorRecipe, not set on the
		// machine. The machine starts with 3 berries and an empty output.
		var machine = new TileObject_Furniture { processor_inputItems = new ItemLibrary.ItemAndAmount(berry, 3) };

		// With duration 4 progress reaches exactly 1.0 on the fourth tick, which is not past it.
		for (int i = 0; i < 4; i++) machine.ProcessorTick(1f);
		Assert.True(machine.OutputEmpty());
		Assert.Equal(1f, machine.processor_progress);
		// Progress goes 0.25, 0.5, 0.75, 1.0 over the first four ticks. The fifth tick reaches
		// 1.25, converts one berry into one jam, and resets progress to 0.
		machine.ProcessorTick(1f);
		Assert.Equal((3 - 1, jam, 1, 0f), (machine.processor_inputItems.amount, machine.processor_outputItems.itm, machine.processor_outputItems.amount, machine.processor_progress));

		// The overshoot is discarded: a double-speed tick from 0.75 converts and restarts at 0.
		machine.ProcessorTick(3f);
		// 3f adds 0.75, and 2f then adds 0.5 for 1.25. The machine converts and resets to 0 rather
		// than keeping 0.25, leaving 1 berry and 2 jam.
		machine.ProcessorTick(2f);
		Assert.Equal((1, 2, 0f), (machine.processor_inputItems.amount, machine.processor_outputItems.amount, machine.processor_progress));

		// Another item in the output blocks conversion; the input stays but the progress is lost.
		machine.processor_outputItems = new ItemLibrary.ItemAndAmount(Item("pickle"), 1);
		// 5f pushes progress past 1, but jam cannot join the pickle in the output. Progress is
		// reset to 0, and both the berry and the pickle stay.
		machine.ProcessorTick(5f);
		Assert.Equal((1, 1, 0f), (machine.processor_inputItems.amount, machine.processor_outputItems.amount, machine.processor_progress));

		// An empty input does nothing.
		machine.processor_inputItems.amount = 0;
		// With an empty input, a tick of 5 leaves the 0.5 progress untouched.
		machine.processor_progress = 0.5f;
		machine.ProcessorTick(5f);
		Assert.Equal(0.5f, machine.processor_progress);
	}

	/// <summary>
	/// The tuple assignment sets the base price and the tags together on a fresh instance of the
	/// requested item subclass.
	/// </summary>
	static T Priced<T>(float basePrice, params ItemTag[] tags) where T : CollectableItem
	{
		var itm = ScriptableObject.CreateInstance<T>();
		(itm.basePrice, itm.tags) = (basePrice, tags);
		return itm;
	}

	[Fact]
	public void PricesScaleTheBasePriceByItemKind()
	{
		var plain = Priced<CollectableItem>(7);
		// 7 × 150% = 10.5, which is expected as 10. A plain item's buy price is twice its base
		// (14), while the true flag and the merchant price both give the base (7).
		Assert.Equal(10, plain.Price(150));
		Assert.Equal((14, 7, 7), (plain.BuyPrice(), plain.BuyPrice(true), plain.MerchantPrice()));
		var round = Priced<CollectableItem>(10);
		Assert.Equal((20, 10, 10), (round.BuyPrice(), round.BuyPrice(true), round.MerchantPrice()));

		var seed = Priced<SeedItem>(25);
		// A seed's buy price is not doubled. Half of 25 is 12.5, which is expected as 12 for both
		// the flag and the merchant price.
		Assert.Equal((25, 12, 12), (seed.BuyPrice(), seed.BuyPrice(true), seed.MerchantPrice()));
		var sofa = Priced<PlaceableItem>(40, ItemTag.furniture);
		// A furniture-tagged placeable buys at its base and sells to merchants at its base.
		// Without the tag it is doubled like a plain item. An OtugItem buys at its base either
		// way.
		Assert.Equal((40, 20, 40), (sofa.BuyPrice(), sofa.BuyPrice(true), sofa.MerchantPrice()));
		var lamp = Priced<PlaceableItem>(40);
		Assert.Equal((80, 40), (lamp.BuyPrice(), lamp.BuyPrice(true)));
		var move = Priced<OtugItem>(30);
		Assert.Equal((30, 30), (move.BuyPrice(), move.BuyPrice(true)));
	}

	[Fact]
	public void DubblePaysHalfAgainForSpringbeanOnly()
	{
		var md = ScriptableObject.CreateInstance<MerchantData>();
		var bean = Priced<CollectableItem>(25);
		bean.name = "springbean";
		var beanSeed = Priced<SeedItem>(25);
		beanSeed.name = "springbean";
		var corn = Priced<CollectableItem>(25);
		corn.name = "corn";

		// Dubble pays 1.5 times the item's merchant price for anything named springbean: 25 → 37.5
		// → 38, and the seed's 12 → 18. Corn, and the same bean sold to meed, stay at 25.
		Assert.Equal(38, md.GetSellPrice(bean, NPCName.dubble));
		Assert.Equal(18, md.GetSellPrice(beanSeed, NPCName.dubble));
		Assert.Equal(25, md.GetSellPrice(corn, NPCName.dubble));
		Assert.Equal(25, md.GetSellPrice(bean, NPCName.meed));
	}

	[Fact]
	public void ShopSlotsDepleteToZeroAndBackupToolsAreNeverOnSale()
	{
		var slot = new ShopInventory.ShopItem { item = Item("hat"), quantity = 3 };
		slot.DepleteBy(2);
		Assert.Equal((1, false), (slot.quantity, slot.IsEmpty()));
		// Depleting by more than is left clamps the quantity at 0. A slot with no item counts as
		// empty whatever its quantity.
		slot.DepleteBy(5);
		Assert.Equal((0, true), (slot.quantity, slot.IsEmpty()));
		Assert.True(new ShopInventory.ShopItem { quantity = 4 }.IsEmpty());

		Assert.True(new ShopInventory.ShopItem { item = Item("Hoe") }.CanBeDiscounted());
		// Both Backup-named tools refuse a discount, and so does a slot with no item, while Hoe
		// accepts one.
		Assert.False(new ShopInventory.ShopItem { item = Item("HoeBackup") }.CanBeDiscounted());
		Assert.False(new ShopInventory.ShopItem { item = Item("WateringCanBackup") }.CanBeDiscounted());
		Assert.False(new ShopInventory.ShopItem().CanBeDiscounted());
	}

	/// <summary>
	/// Setting min and max to the same value fixes the quantity per day.
	/// </summary>
	static ShopPack.ShopPackItem Stock(CollectableItem itm, int qty, bool oneTime = false, bool dePrioritize = false) =>
		new ShopPack.ShopPackItem { item = itm, quantityPerDay = new NumberLibrary.MinMaxInt(qty, qty), oneTime = oneTime, oneTimeDePrioritize = dePrioritize };

	static ShopPack Pack(params ShopPack.ShopPackItem[] items) { var p = ScriptableObject.CreateInstance<ShopPack>(); p.items = items; return p; }

	static CollectableItem Shown(string name, PurchaseDisplayType type) { var itm = Item(name); itm.displayType = type; return itm; }

	static void Hooks(ShopPack.ShopTag tag, params ShopInventory.PurchaseHookDat[] hks)
	{
		// The table is sized to reach every tag up to halloweenEventShop, and each call replaces
		// it. This leaves only one shop's hooks in place at a time.
		ShopLibrary.Get().hks_perShop = new ShopLibrary.PurchaseHookHolder[(int)ShopPack.ShopTag.halloweenEventShop + 1];
		ShopLibrary.Get().hks_perShop[(int)tag] = new ShopLibrary.PurchaseHookHolder { hks = hks };
	}

	static ShopInventory.PurchaseHookDat Hook(PurchaseDisplayType type, CollectableItem forced = null, string manual = null) =>
		new ShopInventory.PurchaseHookDat { displayType = type, itmIfForced = forced, manual = manual };

	/// <summary>
	/// Replaces the player's whole collected list.
	/// </summary>
	static void Own(params CollectableItem[] items) => Stats.Statistics.I().itemsPlayerHasCollected = items.ToList();

	static (string, int, bool)[] Stocked(ShopInventory shop) =>
		shop.availableItems.Select(s => s == null ? ("-", 0, false) : (s.item == null ? null : s.item.name, s.quantity, s.multiBuy)).ToArray();

	[Fact]
	public void PoltStocksEveryCandidateOnceAtThirty()
	{
		CollectableItem a = Item("a"), b = Item("b"), owned = Item("owned"), fallback = Item("fallback"), rare = Item("rare");
		Own(owned, fallback);
		var shop = ScriptableObject.CreateInstance<ShopInventory>();
		shop.storeType = ShopInventory.StoreType.Polt;
		shop.packs = new[] { Pack(Stock(a, 2), Stock(owned, 1, oneTime: true), Stock(rare, 1, oneTime: true)), Pack(Stock(fallback, 1, dePrioritize: true), Stock(a, 9), Stock(b, 4)) };
		// "a" appears once at 30, although both packs stock it. "owned" is one-time and already
		// collected, so it is left out. "fallback" is de-prioritized and owned, so it is skipped.
		// "rare" is stocked without multiBuy. The slots follow pack order.
		shop.Replenish();
		Assert.Equal(new[] { ("a", 30, true), ("rare", 30, false), ("b", 30, true) }, Stocked(shop));
	}

	[Fact]
	public void HookedSlotsTakeForcedThenManualThenAMatchingItemOrAnOwnedFallback()
	{
		CollectableItem forced = Shown("forced", PurchaseDisplayType.seeds), bean = Shown("bean", PurchaseDisplayType.seeds),
			ownedSeed = Shown("ownedSeed", PurchaseDisplayType.seeds), cap = Shown("cap", PurchaseDisplayType.hat), gone = Shown("gone", PurchaseDisplayType.cake);
		Own(ownedSeed, cap);
		// The hooks are applied to the shop's slots in order. The expected row below is read slot
		// by slot against them.
		Hooks(ShopPack.ShopTag.wilbasShop, Hook(PurchaseDisplayType.seeds, forced), Hook(PurchaseDisplayType.seeds), Hook(PurchaseDisplayType.seeds),
			Hook(PurchaseDisplayType.hat), Hook(PurchaseDisplayType.cake, gone, "none"), Hook(PurchaseDisplayType.cake));
		var shop = ScriptableObject.CreateInstance<ShopInventory>();
		shop.storeType = ShopInventory.StoreType.misc;
		shop.shopTag = ShopPack.ShopTag.wilbasShop;
		shop.packs = new[] { Pack(Stock(forced, 5), Stock(bean, 2), Stock(ownedSeed, 1, oneTime: true), Stock(cap, 3, dePrioritize: true)), Pack(Stock(bean, 7), Stock(gone, 4)) };
		// The forced slot sells 1 instead of 5. The second seeds hook takes bean at the first
		// pack's 2, not 7. The third finds nothing left, because ownedSeed is one-time and owned.
		// The hat slot falls back to the owned, de-prioritized cap.
		shop.Replenish();

		// A manual entry wins over a forced one; an unknown command sells nothing, and the forced item still leaves the pool.
		Assert.Equal(new[] { ("forced", 1, false), ("bean", 2, true), ("-", 0, false), ("cap", 3, false), (null, 1, false), ("-", 0, false) }, Stocked(shop));
	}

	[Fact]
	public void MeedsSeedsAddPacksByTierAndWeatherRestockAndPutOneItemOnSale()
	{
		CollectableItem hoe = Shown("HoeBackup", PurchaseDisplayType.simple), seedA = Shown("seedA", PurchaseDisplayType.seeds),
			seedB = Shown("seedB", PurchaseDisplayType.seeds), snowSeed = Shown("snowSeed", PurchaseDisplayType.seeds);
		ShopLibrary.Get().meedsSeedsPacks = new[] { Pack(Stock(hoe, 1, oneTime: true), Stock(seedA, 3)), Pack(Stock(seedB, 3)), Pack(Stock(snowSeed, 3)) };
		Hooks(ShopPack.ShopTag.meedsSeeds, Hook(PurchaseDisplayType.simple), Hook(PurchaseDisplayType.seeds), Hook(PurchaseDisplayType.seeds), Hook(PurchaseDisplayType.seeds));
		var shop = ScriptableObject.CreateInstance<ShopInventory>();
		shop.storeType = ShopInventory.StoreType.Seeds;
		shop.shopTag = ShopPack.ShopTag.meedsSeeds;
		// Names are sorted so the checks do not depend on slot order. Index 0 is still read below
		// as the hoe's slot, because the simple hook comes first.
		string[] Names() => shop.availableItems.Where(s => s != null).Select(s => s.item.name).OrderBy(n => n).ToArray();

		ShopManager.I().meedsSeedsTier = 0;
		GameManager.I().todayTag = GameManager.DayTag.sunny;
		// On tier 0 and a sunny day only the first pack is stocked. SeedA gets 10 even though its
		// pack says 3, and it is the item put on sale. The hoe keeps its quantity of 1 and is
		// never on sale.
		shop.Replenish();
		Assert.Equal(new[] { "HoeBackup", "seedA" }, Names());
		Assert.Equal((1, 10), (shop.availableItems[0].quantity, shop.availableItems[1].quantity));
		Assert.True(shop.availableItems[1].onSale);
		Assert.False(shop.availableItems[0].onSale);

		ShopManager.I().meedsSeedsTier = 1;
		GameManager.I().todayTag = GameManager.DayTag.snowy;
		// With tier 1 and a snowy day all three packs are stocked. Every seed gets 20, and exactly
		// one item is on sale, which again is not the hoe.
		shop.Replenish();
		Assert.Equal(new[] { "HoeBackup", "seedA", "seedB", "snowSeed" }, Names());
		Assert.All(shop.availableItems.Skip(1), s => Assert.Equal(20, s.quantity));
		Assert.Equal(1, shop.availableItems.Count(s => s.onSale));
		Assert.False(shop.availableItems[0].onSale);
	}
}
