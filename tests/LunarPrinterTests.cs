/*
 * Checks what the Lunar Printer plug-in builds and how its printer behaves, all after a single
 * start shared by every test: director registration, prefab and texts, cost type, payment, drop
 * table, Lunar Scrap handling and the QoLChests category. PluginFixture writes the config file,
 * enters both add-ons in the loader's list and fills the lunar item list before calling Awake,
 * then runs CostTypeCatalog.Init afterwards, so that what the plug-in attached to the catalog
 * takes part. Purchase tests each take a fresh copy of the printer prefab from PrinterCopy and a
 * fresh player from Player, so a cost or offered item set in one test never reaches the prefab
 * that others read.
 */
using System.IO;
using System.Linq;
using System.Text;
using BepInEx;
using BepInEx.Bootstrap;
using Faust.QoLChests.Api;
using Faust.QoLChests.Handlers;
using LunarPrinter;
using LunarPrinter.Content;
using LunarScrap.Content;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;
using Printer = LunarPrinter.Content.LunarPrinter;

namespace LunarPrinterTests
{
	/// <summary>
	/// The plug-in started once as the loader starts it, with both add-ons loaded and its settings in the
	/// config file, then the cost type catalog initialised. The plug-in keeps static state, so the tests
	/// share it and run one at a time.
	/// </summary>
	public class PluginFixture
	{
		/// <summary>
		/// Scrap is index 0 because that is the index given to LunarScrapItemDef below; First and
		/// Second are ordinary lunar items.
		/// </summary>
		public const ItemIndex Scrap = 0, First = (ItemIndex)1, Second = (ItemIndex)2;

		public PluginFixture()
		{
			Directory.CreateDirectory("BepInEx/config");
			// Written before Awake so the plug-in reads these values; the first test expects
			// exactly 42 as credit cost and 3 as selection weight.
			File.WriteAllText("BepInEx/config/Zalrodex.Lunar_Printer.cfg",
				"[Lunar Printer]\nCredit Cost = 42\nSelection Weight = 3\n");
			// Both add-ons must be in PluginInfos before Awake, as the scrap and QoLChests tests
			// rely on the plug-in starting with them present.
			Chainloader.PluginInfos["Zalrodex.Lunar_Scrap"] = new PluginInfo();
			Chainloader.PluginInfos["Faust.QoLChests"] = new PluginInfo();
			LunarScrapItem.LunarScrapItemDef.itemIndex = Scrap;
			ItemCatalog.lunarItemList.AddRange(new[] { Scrap, First, Second });
			new GameObject("BepInEx_Manager").AddComponent<LunarPrinterPlugin>().Awake();
			// Must follow Awake: the catalog reads its hooks and additional entries only inside
			// Init, so without this the printer's costType would resolve to null.
			CostTypeCatalog.Init();
		}
	}

	public class LunarPrinterTests : IClassFixture<PluginFixture>
	{
		private const ItemIndex Scrap = PluginFixture.Scrap, First = PluginFixture.First, Second = PluginFixture.Second;
		/// <summary>
		/// One generator with a fixed seed is shared by all tests, so draws depend on test order;
		/// each assertion is picked to hold for any draw.
		/// </summary>
		private static readonly Xoroshiro128Plus Rng = new Xoroshiro128Plus(1);

		/// <summary>
		/// Gives null where the object has no such component, since the out value is then the
		/// default.
		/// </summary>
		private static T Get<T>(GameObject gameObject)
		{
			gameObject.TryGetComponent<T>(out var component);
			return component;
		}

		// A copy of the printer at this cost, offering this item.
		private static PurchaseInteraction PrinterCopy(int cost, ItemIndex offered = ItemIndex.None)
		{
			// Instantiate copies the components, so the pickup and cost set below change only this
			// copy; the default offered item None leaves no item to avoid.
			var printer = Object.Instantiate(Printer.prefab);
			Get<ShopTerminalBehavior>(printer).pickup = new UniquePickup(new PickupIndex(offered));
			var purchase = Get<PurchaseInteraction>(printer);
			purchase.cost = cost;
			return purchase;
		}

		/// <summary>
		/// Returns the Interactor, whose gameObject leads back to the CharacterBody holding this
		/// inventory.
		/// </summary>
		private static Interactor Player(params (ItemIndex item, int count)[] items)
		{
			var player = new GameObject("Player");
			var inventory = player.AddComponent<CharacterBody>().inventory = new Inventory();
			foreach (var (item, count) in items)
			{
				inventory.GiveItemPermanent(item, count);
			}
			return player.AddComponent<Interactor>();
		}

		private static int Count(Interactor player, ItemIndex item) =>
			Get<CharacterBody>(player.gameObject).inventory.GetItemCountPermanent(item);

		[Fact]
		public void StartBuildsThePrinterFromTheConfigAndRegistersItOutsideTheBlacklist()
		{
			Assert.Equal(42, Printer.spawnCard.directorCreditCost);
			var holder = Assert.Single(DirectorAPI.GetStageInteractables(DirectorAPI.Stage.AbandonedAqueduct));
			Assert.Same(Printer.spawnCard, holder.Card.spawnCard);
			Assert.Equal(3, holder.Card.selectionWeight);
			Assert.Equal(DirectorAPI.InteractableCategory.VoidStuff, holder.InteractableCategory);
			// The printer's card is removed by name from each of these stages, so none of them
			// yields a card, while AbandonedAqueduct keeps the single one.
			foreach (var stage in new[]
			{
				DirectorAPI.Stage.BeforeStage1, DirectorAPI.Stage.SkyMeadow, DirectorAPI.Stage.TitanicPlains,
				DirectorAPI.Stage.TitanicPlains2, DirectorAPI.Stage.Mysteryspace
			})
			{
				Assert.Empty(DirectorAPI.GetStageInteractables(stage));
			}

			Assert.Equal("LunarPrinter", Printer.prefab.name);
			Assert.Contains(Printer.prefab, PrefabAPI.networkPrefabs);
			var moonBridge = Addressables.LoadAssetAsync<Material>("RoR2/Base/moon/matMoonBridge.mat").WaitForCompletion();
			// The printer's first material must carry the very texture object that the moon bridge
			// material has in its blue channel, not a copy.
			Assert.Same(moonBridge.GetTexture("_BlueChannelTex"),
				Printer.prefab.GetComponentInChildren<SkinnedMeshRenderer>(true).sharedMaterials[0].GetTexture("_MainTex"));
			var original = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/DuplicatorLarge/DuplicatorLarge.prefab")
				.WaitForCompletion();
			// The base-game printer keeps no drop table and no name token, showing the plug-in
			// altered a clone rather than the loaded asset.
			Assert.Null(Get<ShopTerminalBehavior>(original).dropTable);
			Assert.Null(Get<PurchaseInteraction>(original).displayNameToken);
			Assert.Equal("Lunar Printer", Language.GetString("LUNARPRINTER_NAME"));
		}

		[Fact]
		public void CostTypeIsTheLunarItemTypeWithTheBossItemDisplay()
		{
			var costType = CostTypeCatalog.GetCostTypeDef(Get<PurchaseInteraction>(Printer.prefab).costType);
			var bossItem = CostTypeCatalog.GetCostTypeDef(CostTypeIndex.BossItem);
			Assert.Equal(LunarItemCostType.CostTypeName, costType.name);
			Assert.Equal(bossItem.itemTier, costType.itemTier);
			Assert.Equal(bossItem.costStringFormatToken, costType.costStringFormatToken);
			var costString = new StringBuilder();
			var bossCostString = new StringBuilder();
			// With the stub's BossItem both strings come out as "2 Item(s)".
			costType.BuildCostString(2, costString);
			bossItem.BuildCostString(2, bossCostString);
			Assert.Equal(bossCostString.ToString(), costString.ToString());
		}

		[Fact]
		public void AffordableWithLunarItemsOfSeveralKindsOnlyFromAnEnabledInventory()
		{
			// Cost 3 is met by adding kinds together: 1 First plus 2 Second is affordable, 1 plus
			// 1 is not; a disabled inventory, or an interactor with no CharacterBody, cannot buy
			// at all.
			Assert.NotNull(PrinterCopy(3).Purchase(Player((First, 1), (Second, 2)), Rng));
			Assert.Null(PrinterCopy(3).Purchase(Player((First, 1), (Second, 1)), Rng));
			var disabled = Player((First, 1));
			Get<CharacterBody>(disabled.gameObject).inventory.inventoryDisabled = true;
			Assert.Null(PrinterCopy(1).Purchase(disabled, Rng));
			Assert.Null(PrinterCopy(1).Purchase(new GameObject("Drone").AddComponent<Interactor>(), Rng));
		}

		[Fact]
		public void PayingTakesTheCostAndTheOfferedItemOnlyForAShortfall()
		{
			var player = Player((First, 1), (Second, 1));
			// Cost 2 from one First and one Second takes both; the order is sorted because which
			// is drawn first may vary.
			Assert.Equal(new[] { First, Second }, PrinterCopy(2).Purchase(player, Rng).itemsTaken.OrderBy(item => item));
			Assert.Equal(0, Count(player, First) + Count(player, Second));

			// With First offered, cost 1 is paid with the lone Second although First is more
			// plentiful.
			Assert.Equal(new[] { Second }, PrinterCopy(1, First).Purchase(Player((First, 5), (Second, 1)), Rng).itemsTaken);
			var shortfall = Player((First, 2), (Second, 1));
			// Only one non-offered item exists for a cost of 2, so the shortfall is made up with
			// one First, leaving 2 − 1 = 1.
			Assert.Equal(new[] { First, Second },
				PrinterCopy(2, First).Purchase(shortfall, Rng).itemsTaken.OrderBy(item => item));
			Assert.Equal(1, Count(shortfall, First));

			var costType = CostTypeCatalog.GetCostTypeDef(Get<PurchaseInteraction>(Printer.prefab).costType);
			var results = new CostTypeDef.PayCostResults();
			// A context with no inventory takes nothing rather than failing.
			costType.payCost(new CostTypeDef.PayCostContext { cost = 1, rng = Rng }, results);
			Assert.Empty(results.itemsTaken);
		}

		[Fact]
		public void DropTableRegeneratesFromTheRunAndYieldsNoneWithoutLunarItems()
		{
			var dropTable = Get<ShopTerminalBehavior>(Printer.prefab).dropTable;
			var earlier = new Run();
			earlier.availableLunarItemDropList.AddRange(new[] { new PickupIndex(First), new PickupIndex(Second) });
			dropTable.Regenerate(earlier);
			var later = new Run();
			later.availableLunarItemDropList.Add(new PickupIndex(Second));
			dropTable.Regenerate(later);
			// Only the latest Regenerate counts: the earlier run's two items are gone, leaving
			// just Second.
			Assert.Equal(1, dropTable.GetPickupCount());
			Assert.Equal(Second, dropTable.GeneratePickupPreReplacement(Rng).pickupIndex.itemIndex);
			dropTable.Regenerate(new Run());
			Assert.Equal(ItemIndex.None, dropTable.GeneratePickupPreReplacement(Rng).pickupIndex.itemIndex);
		}

		[Fact]
		public void LunarScrapIsTakenFirstAndDescribedAsSuch()
		{
			var player = Player((First, 3), (Scrap, 1));
			// The scrap is taken ahead of First even with three First in hand.
			Assert.Equal(new[] { Scrap }, PrinterCopy(1).Purchase(player, Rng).itemsTaken);
			const string scrapText = "Does nothing. Prioritized when used with 3D Printers and Cleansing Pools.";
			Assert.Equal(scrapText, Language.GetString("ITEM_SCRAPBLUE_PICKUP"));
			Assert.Equal(scrapText, Language.GetString("ITEM_SCRAPBLUE_DESC"));
			Assert.Contains("lunar scrap", Language.GetString(
				Get<GenericInspectInfoProvider>(Printer.prefab).InspectInfo.Info.DescriptionToken));
		}

		[Fact]
		public void QoLChestsHighlightsThePrinterAsLunar()
		{
			// Keyed by the printer's name, the same key the plug-in registered.
			Assert.Equal(InteractableCategory.Lunar, InteractableRegistry.categories[Printer.name]);
		}
	}
}
