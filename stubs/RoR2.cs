// Stand-in for the game (RoR2, RoR2.Items and the hook events of On.RoR2):
// plain types with the members that the plug-in and its host call, and the base-game assets that the
// plug-in loads, as blank placeholders under their keys.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RoR2
{
	internal static class BaseGameAssets
	{
		internal static readonly Dictionary<string, UnityEngine.Object> All = Create();

		private static Dictionary<string, UnityEngine.Object> Create()
		{
			var printer = new GameObject("DuplicatorLarge");
			printer.AddComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { new Material() };
			printer.AddComponent<GenericInspectInfoProvider>();
			printer.AddComponent<ShopTerminalBehavior>();
			printer.AddComponent<PurchaseInteraction>();
			var moonBridge = new Material();
			moonBridge.SetTexture("_BlueChannelTex", new Texture());
			var duplicator = new Material();
			duplicator.SetTexture("_MainTex", new Texture());
			return new Dictionary<string, UnityEngine.Object>
			{
				["RoR2/Base/DuplicatorLarge/DuplicatorLarge.prefab"] = printer,
				["RoR2/Base/moon/matMoonBridge.mat"] = moonBridge,
				["RoR2/Base/Duplicator/matDuplicator.mat"] = duplicator,
				["RoR2/Base/DuplicatorLarge/LargeDuplicatorInspectDef.asset"] = ScriptableObject.CreateInstance<InspectDef>(),
				["RoR2/Base/DuplicatorLarge/iscDuplicatorLarge.asset"] = ScriptableObject.CreateInstance<InteractableSpawnCard>(),
			};
		}
	}

	public enum ItemIndex
	{
		None = -1
	}

	/// <summary>
	/// Values start at zero here, so Tier3, Lunar and Boss are 0, 1 and 2, unlike the game, where
	/// Tier1 and Tier2 come first and these are 2, 3 and 4.
	/// </summary>
	public enum ItemTier
	{
		Tier3,
		Lunar,
		Boss
	}

	public class ItemDef : ScriptableObject
	{
		public ItemIndex itemIndex = ItemIndex.None;
	}

	public static class ItemCatalog
	{
		public static readonly List<ItemIndex> lunarItemList = new List<ItemIndex>();
	}

	public class Inventory
	{
		public bool inventoryDisabled;
		private readonly Dictionary<ItemIndex, int> _permanentItems = new Dictionary<ItemIndex, int>();

		public int GetItemCountPermanent(ItemIndex itemIndex) => _permanentItems.GetValueOrDefault(itemIndex);

		public void GiveItemPermanent(ItemIndex itemIndex, int count) =>
			_permanentItems[itemIndex] = GetItemCountPermanent(itemIndex) + count;

		public struct ItemTransformation
		{
			public bool allowWhenDisabled;
			public bool forbidTempItems;
			public int minToTransform;
			public int maxToTransform;
			public ItemIndex originalItemIndex;
			public ItemIndex newItemIndex;

			public bool TryTransform(Inventory inventory, out TryTransformResult result)
			{
				result = default;
				var count = Math.Min(inventory.GetItemCountPermanent(originalItemIndex), maxToTransform);
				if (count < minToTransform || inventory.inventoryDisabled && !allowWhenDisabled)
				{
					return false;
				}

				inventory.GiveItemPermanent(originalItemIndex, -count);
				if (newItemIndex != ItemIndex.None)
				{
					inventory.GiveItemPermanent(newItemIndex, count);
				}
				result = new TryTransformResult { takenItem = originalItemIndex, totalTransformed = count };
				return true;
			}

			public struct TryTransformResult
			{
				public ItemIndex takenItem;
				public int totalTransformed;
			}
		}
	}

	public class CharacterBody : MonoBehaviour
	{
		public Inventory inventory;
	}

	public class Interactor : MonoBehaviour
	{
	}

	/// <summary>
	/// Holds the ItemIndex directly in this stub, whereas the game's PickupIndex wraps a pickup
	/// catalog value and looks the item up through PickupCatalog.
	/// </summary>
	public readonly struct PickupIndex
	{
		public readonly ItemIndex itemIndex;

		public PickupIndex(ItemIndex itemIndex) => this.itemIndex = itemIndex;
	}

	public readonly struct UniquePickup
	{
		public static readonly UniquePickup none = new UniquePickup(new PickupIndex(ItemIndex.None));
		public readonly PickupIndex pickupIndex;

		public UniquePickup(PickupIndex pickupIndex) => this.pickupIndex = pickupIndex;
	}

	public class Run
	{
		public readonly List<PickupIndex> availableLunarItemDropList = new List<PickupIndex>();
	}

	// Draws from the framework's generator: the game's own sequence is not needed here.
	public class Xoroshiro128Plus
	{
		private readonly System.Random _random;

		public Xoroshiro128Plus(ulong seed) => _random = new System.Random((int)seed);

		public int RangeInt(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
	}

	public abstract class PickupDropTable : ScriptableObject
	{
		public abstract void Regenerate(Run run);

		public abstract int GetPickupCount();

		public abstract UniquePickup GeneratePickupPreReplacement(Xoroshiro128Plus rng);
	}

	/// <summary>
	/// Only two base types here, at 0 and 1, so the first added cost type gets index 2; in the game
	/// BossItem follows many other base types and added ones come after all of them.
	/// </summary>
	public enum CostTypeIndex
	{
		None = -1,
		Money,
		BossItem
	}

	public class CostTypeDef
	{
		public string name;
		public ItemTier itemTier;
		public int colorIndex;
		public string costStringFormatToken;
		public string costStringStyle;
		public bool saturateWorldStyledCostString;
		public bool darkenWorldStyledCostString;
		public Action<CostTypeDef, CostStringContext> buildCostString;
		public Func<CostTypeDef, CostStringContext, Color32> getCostColor;
		public Action<CostTypeDef, CostStringContext> buildCostStringStyled;
		public Func<CostTypeDef, IsAffordableContext, bool> isAffordable;
		public Action<PayCostContext, PayCostResults> payCost;

		public void BuildCostString(int cost, StringBuilder stringBuilder) =>
			buildCostString(this, new CostStringContext { cost = cost, stringBuilder = stringBuilder });

		public Color32 GetCostColor(bool forWorldDisplay) =>
			getCostColor(this, new CostStringContext { forWorldDisplay = forWorldDisplay });

		public void BuildCostStringStyled(int cost, StringBuilder stringBuilder, bool forWorldDisplay, bool includeColor) =>
			buildCostStringStyled(this, new CostStringContext
			{
				cost = cost, stringBuilder = stringBuilder, forWorldDisplay = forWorldDisplay, includeColor = includeColor
			});

		public class CostStringContext
		{
			public int cost;
			public StringBuilder stringBuilder;
			public bool forWorldDisplay;
			public bool includeColor;
		}

		public class IsAffordableContext
		{
			public Interactor activator;
			public int cost;
		}

		public class PayCostContext
		{
			public Inventory activatorInventory;
			public ItemIndex avoidedItemIndex;
			public int cost;
			public Xoroshiro128Plus rng;
		}

		public class PayCostResults
		{
			public readonly List<ItemIndex> itemsTaken = new List<ItemIndex>();

			public void AddTakenItemsFromTransformation(ref Inventory.ItemTransformation.TryTransformResult result)
			{
				for (var i = 0; i < result.totalTransformed; i++)
				{
					itemsTaken.Add(result.takenItem);
				}
			}
		}
	}

	public static class CostTypeCatalog
	{
		public static readonly ModHelper modHelper = new ModHelper();
		private static CostTypeDef[] _costTypeDefs = Array.Empty<CostTypeDef>();

		public static int costTypeCount => _costTypeDefs.Length;

		public static CostTypeDef GetCostTypeDef(CostTypeIndex index) =>
			index >= 0 && (int)index < _costTypeDefs.Length ? _costTypeDefs[(int)index] : null;

		// Runs through the hooks, the latest added outermost. The base cost types are entered first,
		// then the additional entries, each at the next index.
		public static void Init()
		{
			Action init = () =>
			{
				var defs = new List<CostTypeDef> { new CostTypeDef { name = "Money" }, BossItem() };
				// Entered before the additional entries too, since those read BossItem's definition.
				_costTypeDefs = defs.ToArray();
				modHelper.getAdditionalEntries?.Invoke(defs);
				_costTypeDefs = defs.ToArray();
			};
			foreach (Action<Action> hook in On.RoR2.CostTypeCatalog.Init?.GetInvocationList() ?? Array.Empty<Delegate>())
			{
				var orig = init;
				init = () => hook(orig);
			}
			init();
		}

		private static CostTypeDef BossItem() => new CostTypeDef
		{
			name = "BossItem",
			itemTier = ItemTier.Boss,
			costStringFormatToken = "COST_ITEM_FORMAT",
			buildCostString = (_, context) => context.stringBuilder.Append(context.cost).Append(" Item(s)"),
		};

		public class ModHelper
		{
			public Action<List<CostTypeDef>> getAdditionalEntries;
		}
	}

	public class PurchaseInteraction : MonoBehaviour
	{
		public string displayNameToken;
		public CostTypeIndex costType;
		public int cost;

		// The game's purchase by an activator: the results of what was taken, or null where the
		// activator cannot afford it. The item the printer offers is passed as the one to avoid.
		public CostTypeDef.PayCostResults Purchase(Interactor activator, Xoroshiro128Plus rng)
		{
			var costTypeDef = CostTypeCatalog.GetCostTypeDef(costType);
			if (!costTypeDef.isAffordable(costTypeDef, new CostTypeDef.IsAffordableContext { activator = activator, cost = cost }))
			{
				return null;
			}

			activator.TryGetComponent(out CharacterBody body);
			TryGetComponent(out ShopTerminalBehavior shop);
			var results = new CostTypeDef.PayCostResults();
			costTypeDef.payCost(new CostTypeDef.PayCostContext
			{
				activatorInventory = body?.inventory,
				avoidedItemIndex = shop?.pickup.pickupIndex.itemIndex ?? ItemIndex.None,
				cost = cost,
				rng = rng
			}, results);
			return results;
		}
	}

	public class ShopTerminalBehavior : MonoBehaviour
	{
		public PickupDropTable dropTable;
		public ItemTier itemTier;
		public UniquePickup pickup = UniquePickup.none;
	}

	public class GenericInspectInfoProvider : MonoBehaviour
	{
		public InspectDef InspectInfo;
	}

	public class InspectDef : ScriptableObject
	{
		public InspectInfo Info;

		public struct InspectInfo
		{
			public string TitleToken;
			public string DescriptionToken;
		}
	}

	public class InteractableSpawnCard : ScriptableObject
	{
		public GameObject prefab;
		public int directorCreditCost;
	}

	public class DirectorCard
	{
		public InteractableSpawnCard spawnCard;
		public int selectionWeight;
		public int minimumStageCompletions;
	}

	public static class Language
	{
		// Runs through the hooks, the latest added outermost; with none, the token itself.
		public static string GetString(string token)
		{
			Func<string, string> getString = t => t;
			foreach (Func<Func<string, string>, string, string> hook in
				On.RoR2.Language.GetString_string?.GetInvocationList() ?? Array.Empty<Delegate>())
			{
				var orig = getString;
				getString = t => hook(orig, t);
			}
			return getString(token);
		}
	}
}

namespace RoR2.Items
{
	public static class MultiShopCardUtils
	{
		// Only a multishop terminal's card has anything to do here, never a printer.
		public static void OnNonMoneyPurchase(CostTypeDef.PayCostContext context)
		{
		}
	}
}

namespace On.RoR2
{
	public static class Language
	{
		/// <summary>
		/// A plain delegate field in this stub, where the game's hook classes declare events, so
		/// here any code can also assign or invoke it directly.
		/// </summary>
		public static Func<Func<string, string>, string, string> GetString_string;
	}

	public static class CostTypeCatalog
	{
		public static Action<Action> Init;
	}
}
