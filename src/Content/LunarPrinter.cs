/*
 * Builds the Lunar Printer by cloning the game's large duplicator prefab and changing its
 * material, inspect text, drop table and purchase settings, then makes a spawn card for it. Init
 * must run before Register: Register adds the spawn card to the director, removes it from the
 * blacklisted stages, and registers the lunar item cost type that reads the PurchaseInteraction
 * stored during Init.
 */
using LunarPrinter.Compatibility;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;
using DirectorAPI = R2API.DirectorAPI;

namespace LunarPrinter.Content
{
	public static class LunarPrinter
	{
		public static GameObject prefab;
		public static InteractableSpawnCard spawnCard;
		public static readonly string name = nameof(LunarPrinter);

		/// <summary>
		/// Prefix for language tokens, for example "LUNARPRINTER_NAME".
		/// </summary>
		internal static readonly string _nameToken = name.ToUpper();

		/// <summary>
		/// Stages from which the card is removed after being added everywhere in Register.
		/// </summary>
		private static readonly DirectorAPI.Stage[] _blacklistedStages =
		{
			DirectorAPI.Stage.BeforeStage1,
			DirectorAPI.Stage.SkyMeadow,
			DirectorAPI.Stage.TitanicPlains,
			DirectorAPI.Stage.TitanicPlains2,
			DirectorAPI.Stage.Mysteryspace
		};

		public static void Init()
		{
			// Create prefab
			prefab = PrefabAPI.InstantiateClone(
				Addressables.LoadAssetAsync<GameObject>("RoR2/Base/DuplicatorLarge/DuplicatorLarge.prefab")
					.WaitForCompletion(),
				name,
				true);
			// Without a prefab nothing else is set up, and spawnCard stays unset.
			if (prefab == null)
			{
				return;
			}

			ApplyVisuals();
			ApplyInspectInfo();
			ApplyBehavior();
			ApplyPurchaseInteraction();

			// Language
			LanguageAPI.Add($"{_nameToken}_NAME", "Lunar Printer");
			const string inspectDescription = "Allows survivors to print a lunar item if they sacrifice a random lunar item.";
			LanguageAPI.Add($"{_nameToken}_INSPECT_DESCRIPTION",
				LunarScrapCompatibility.Enabled ? LunarScrapCompatibility.InspectDescription : inspectDescription);

			// Register prefab as networked
			PrefabAPI.RegisterNetworkPrefab(prefab);

			CreateSpawnCard();
		}

		private static void ApplyVisuals()
		{
			var renderer = prefab.GetComponentInChildren<SkinnedMeshRenderer>(true);
			// Works on a copy so the original duplicator material, which other prefabs share,
			// stays unchanged.
			var material = new Material(renderer.sharedMaterials[0]);
			var moonBridgeMaterial = Addressables
				.LoadAssetAsync<Material>("RoR2/Base/moon/matMoonBridge.mat").WaitForCompletion();
			var blueDuplicatorMaterial = Addressables
				.LoadAssetAsync<Material>("RoR2/Base/Duplicator/matDuplicator.mat").WaitForCompletion();
			material.SetTexture("_MainTex",
				moonBridgeMaterial.GetTexture("_BlueChannelTex"));
			material.SetTexture("_GreenChannelTex",
				blueDuplicatorMaterial.GetTexture("_MainTex"));
			// Replaces the whole material array with the single edited copy.
			renderer.sharedMaterials = new[]
			{
				material
			};
		}

		private static void ApplyInspectInfo()
		{
			if (prefab.TryGetComponent<GenericInspectInfoProvider>(out var provider))
			{
				// Instantiated so the large duplicator's own inspect asset keeps its title and
				// description tokens.
				var inspectDef = Object.Instantiate(
					Addressables.LoadAssetAsync<InspectDef>("RoR2/Base/DuplicatorLarge/LargeDuplicatorInspectDef.asset")
						.WaitForCompletion());
				inspectDef.Info.TitleToken = $"{_nameToken}_NAME";
				inspectDef.Info.DescriptionToken = $"{_nameToken}_INSPECT_DESCRIPTION";
				provider.InspectInfo = inspectDef;
			}
		}

		private static void ApplyBehavior()
		{
			if (prefab.TryGetComponent<ShopTerminalBehavior>(out var behavior))
			{
				// The printer then offers random lunar items through LunarDropTable, and
				// ItemTier.Lunar marks it as a lunar-tier printer.
				behavior.dropTable = ScriptableObject.CreateInstance<LunarDropTable>();
				behavior.itemTier = ItemTier.Lunar;
			}
		}

		private static void ApplyPurchaseInteraction()
		{
			if (prefab.TryGetComponent<PurchaseInteraction>(out var interaction))
			{
				interaction.displayNameToken = $"{_nameToken}_NAME";
				// BossItem is used until ApplyCostTypeIndex replaces it with the catalog index of
				// the custom lunar item cost type.
				interaction.costType = CostTypeIndex.BossItem;
				interaction.cost = 1;
				// Stored so the catalog init hook can set the real cost type index once it is
				// known.
				LunarItemCostType.PurchaseInteraction = interaction;
			}
		}

		private static void CreateSpawnCard()
		{
			// Cloned so the base spawn card's prefab and cost stay unchanged; the new name is what
			// Register uses to remove it from stages.
			spawnCard = Object.Instantiate(
				Addressables.LoadAssetAsync<InteractableSpawnCard>(
					"RoR2/Base/DuplicatorLarge/iscDuplicatorLarge.asset").WaitForCompletion());
			spawnCard.name = "iscDuplicatorBlue";
			spawnCard.prefab = prefab;
			spawnCard.directorCreditCost = LunarPrinterPlugin.CreditCost.Value;
		}

		public static void Register()
		{
			// Uses the void interactable category; minimumStageCompletions of 0 lets it appear
			// from the first stage on, except on the blacklisted stages.
			DirectorAPI.Helpers.AddNewInteractable(new DirectorAPI.DirectorCardHolder
			{
				Card = new DirectorCard
				{
					spawnCard = spawnCard,
					selectionWeight = LunarPrinterPlugin.SelectionWeight.Value,
					minimumStageCompletions = 0,
				},
				InteractableCategory = DirectorAPI.InteractableCategory.VoidStuff,
			});
			foreach (var stage in _blacklistedStages)
			{
				DirectorAPI.Helpers.RemoveExistingInteractableFromStage(spawnCard.name, stage);
			}

			// Registered last, after the printer's PurchaseInteraction has been stored by Init.
			LunarItemCostType.Register();
		}
	}
}
