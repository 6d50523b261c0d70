using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using LunarPrinter;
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
		public const ItemIndex Scrap = 0, First = (ItemIndex)1, Second = (ItemIndex)2;

		public PluginFixture()
		{
			Directory.CreateDirectory("BepInEx/config");
			File.WriteAllText("BepInEx/config/Zalrodex.Lunar_Printer.cfg",
				"[Lunar Printer]\nCredit Cost = 42\nSelection Weight = 3\n");
			Chainloader.PluginInfos["Zalrodex.Lunar_Scrap"] = new PluginInfo();
			Chainloader.PluginInfos["Faust.QoLChests"] = new PluginInfo();
			LunarScrapItem.LunarScrapItemDef.itemIndex = Scrap;
			ItemCatalog.lunarItemList.AddRange(new[] { Scrap, First, Second });
			new GameObject("BepInEx_Manager").AddComponent<LunarPrinterPlugin>().Awake();
			CostTypeCatalog.Init();
		}
	}

	public class LunarPrinterTests : IClassFixture<PluginFixture>
	{
		private static T Get<T>(GameObject gameObject)
		{
			gameObject.TryGetComponent<T>(out var component);
			return component;
		}

		[Fact]
		public void StartBuildsThePrinterFromTheConfigAndRegistersItOutsideTheBlacklist()
		{
			Assert.Equal(42, Printer.spawnCard.directorCreditCost);
			var holder = Assert.Single(DirectorAPI.GetStageInteractables(DirectorAPI.Stage.AbandonedAqueduct));
			Assert.Same(Printer.spawnCard, holder.Card.spawnCard);
			Assert.Equal(3, holder.Card.selectionWeight);
			Assert.Equal(DirectorAPI.InteractableCategory.VoidStuff, holder.InteractableCategory);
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
			Assert.Same(moonBridge.GetTexture("_BlueChannelTex"),
				Printer.prefab.GetComponentInChildren<SkinnedMeshRenderer>(true).sharedMaterials[0].GetTexture("_MainTex"));
			var original = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/DuplicatorLarge/DuplicatorLarge.prefab")
				.WaitForCompletion();
			Assert.Null(Get<ShopTerminalBehavior>(original).dropTable);
			Assert.Null(Get<PurchaseInteraction>(original).displayNameToken);
			Assert.Equal("Lunar Printer", Language.GetString("LUNARPRINTER_NAME"));
		}
	}
}
