// The host's part, in place of the game and its loader: loads the plug-in as the loader would, then
// plays the Lunar Printer as the game would, on the stand-ins of stubs/.
// Usage: [--lunar-scrap] [--qol-chests] COUNT... (the player's count of each lunar item)
using System;
using System.Linq;
using System.Text;
using BepInEx;
using BepInEx.Bootstrap;
using Faust.QoLChests.Api;
using LunarPrinter;
using LunarScrap.Content;
using R2API;
using RoR2;
using UnityEngine;
using Printer = LunarPrinter.Content.LunarPrinter;

var lunarScrap = args.Contains("--lunar-scrap");
var qolChests = args.Contains("--qol-chests");
var counts = args.Where(arg => !arg.StartsWith("--")).Select(int.Parse).ToArray();
string ItemName(ItemIndex item) => item == ItemIndex.None ? "none"
	: lunarScrap && item == 0 ? "Lunar Scrap" : $"lunar item {(int)item}";

// Loader: the add-ons named, then the plug-in.
if (lunarScrap)
{
	Chainloader.PluginInfos["Zalrodex.Lunar_Scrap"] = new PluginInfo();
}
if (qolChests)
{
	Chainloader.PluginInfos["Faust.QoLChests"] = new PluginInfo();
}
new GameObject("BepInEx_Manager").AddComponent<LunarPrinterPlugin>().Awake();
Console.WriteLine($"Loaded {LunarPrinterPlugin.PluginGUID} {LunarPrinterPlugin.PluginVersion}, add-ons: {string.Join(", ", Chainloader.PluginInfos.Keys.DefaultIfEmpty("none"))}");

// Game start: one lunar item a count, the first of them the scrap where that add-on is loaded.
for (var i = 0; i < counts.Length; i++)
{
	ItemCatalog.lunarItemList.Add((ItemIndex)i);
}
if (lunarScrap)
{
	LunarScrapItem.LunarScrapItemDef.itemIndex = 0;
}
CostTypeCatalog.Init();

// Director
foreach (var stage in new[] { DirectorAPI.Stage.SkyMeadow, DirectorAPI.Stage.AbandonedAqueduct })
{
	var cards = DirectorAPI.GetStageInteractables(stage).Select(holder =>
		$"{holder.Card.spawnCard.name} (credit cost {holder.Card.spawnCard.directorCreditCost}, selection weight {holder.Card.selectionWeight}, {holder.InteractableCategory})");
	Console.WriteLine($"Cards on {stage}: {string.Join(", ", cards.DefaultIfEmpty("none"))}");
}
if (qolChests)
{
	Console.WriteLine($"QoLChests highlights {Printer.name} as {InteractableRegistry.categories[Printer.name]}");
}

// The printer
var printer = UnityEngine.Object.Instantiate(Printer.spawnCard.prefab);
printer.TryGetComponent<GenericInspectInfoProvider>(out var inspect);
printer.TryGetComponent<ShopTerminalBehavior>(out var shop);
printer.TryGetComponent<PurchaseInteraction>(out var purchase);
var costType = CostTypeCatalog.GetCostTypeDef(purchase.costType);
var costString = new StringBuilder();
costType.BuildCostString(purchase.cost, costString);
Console.WriteLine($"{printer.name}: {Language.GetString(inspect.InspectInfo.Info.TitleToken)}, \"{Language.GetString(inspect.InspectInfo.Info.DescriptionToken)}\"");
Console.WriteLine($"Cost: {costString} ({costType.name})");
if (lunarScrap)
{
	Console.WriteLine($"ITEM_SCRAPBLUE_DESC: {Language.GetString("ITEM_SCRAPBLUE_DESC")}");
}

// A run: every lunar item but the scrap can drop.
var rng = new Xoroshiro128Plus((ulong)Environment.TickCount);
var run = new Run();
run.availableLunarItemDropList.AddRange(ItemCatalog.lunarItemList
	.Where(item => item != LunarScrapItem.LunarScrapItemDef.itemIndex).Select(item => new PickupIndex(item)));
shop.dropTable.Regenerate(run);
shop.pickup = shop.dropTable.GeneratePickupPreReplacement(rng);
Console.WriteLine($"Offered: {ItemName(shop.pickup.pickupIndex.itemIndex)}");

// A player uses the printer.
var player = new GameObject("Player");
var inventory = player.AddComponent<CharacterBody>().inventory = new Inventory();
for (var i = 0; i < counts.Length; i++)
{
	inventory.GiveItemPermanent((ItemIndex)i, counts[i]);
}
var results = purchase.Purchase(player.AddComponent<Interactor>(), rng);
Console.WriteLine(results == null ? "The player cannot afford it; nothing taken"
	: $"Bought; taken: {string.Join(", ", results.itemsTaken.Select(ItemName).DefaultIfEmpty("nothing"))}");
Console.WriteLine($"Player's items: {string.Join(", ", ItemCatalog.lunarItemList.Select(item => $"{ItemName(item)} x{inventory.GetItemCountPermanent(item)}").DefaultIfEmpty("none"))}");
