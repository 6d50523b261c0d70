/*
 * Defines a custom cost type named "LunarItem" that takes lunar items instead of money.
 * RegisterCostType adds the definition to the catalog, and a hook on catalog init then finds its
 * assigned index and writes it onto the printer's PurchaseInteraction. IsAffordable checks the
 * activator has enough permanent lunar items; PayCost spends lunar scrap when available, otherwise
 * random lunar items. PurchaseInteraction must be set by LunarPrinter before the catalog
 * initialises, or the index is never applied.
 */
using System.Collections.Generic;
using LunarPrinter.Compatibility;
using RoR2;
using RoR2.Items;
using Inventory = RoR2.Inventory;

namespace LunarPrinter.Content
{
	public static class LunarItemCostType
	{
		public const string CostTypeName = "LunarItem";

		/// <summary>
		/// Set from the printer prefab in ApplyPurchaseInteraction; read once when the catalog has
		/// finished loading.
		/// </summary>
		internal static PurchaseInteraction PurchaseInteraction { get; set; }

		public static void Register()
		{
			RegisterCostType();
			On.RoR2.CostTypeCatalog.Init += orig =>
			{
				// The index is only known after the original init has built the catalog, including
				// the entry added in RegisterCostType.
				orig();
				ApplyCostTypeIndex();
			};
		}

		private static void ApplyCostTypeIndex()
		{
			// Matches by name because the catalog assigns indexes at runtime. If no entry matches,
			// the printer keeps the BossItem cost type set on the prefab.
			for (var i = 0; i < CostTypeCatalog.costTypeCount; i++)
			{
				if (CostTypeCatalog.GetCostTypeDef((CostTypeIndex)i)?.name == CostTypeName)
				{
					if (PurchaseInteraction is not { } interaction)
					{
						return;
					}

					interaction.costType = (CostTypeIndex)i;
					break;
				}
			}
		}

		internal static void RegisterCostType()
		{
			CostTypeCatalog.modHelper.getAdditionalEntries += list =>
			{
				// Text, colour and cost string styling are copied from the boss item cost type, so
				// the printer's price shows like that type's; only affordability and payment are
				// custom.
				var baseCostType = CostTypeCatalog.GetCostTypeDef(CostTypeIndex.BossItem);

				var def = new CostTypeDef
				{
					name = CostTypeName,
					itemTier = baseCostType.itemTier,
					colorIndex = baseCostType.colorIndex,
					costStringFormatToken = baseCostType.costStringFormatToken,
					costStringStyle = baseCostType.costStringStyle,
					saturateWorldStyledCostString = baseCostType.saturateWorldStyledCostString,
					darkenWorldStyledCostString = baseCostType.darkenWorldStyledCostString,
					buildCostString = (_, ctx) => baseCostType.BuildCostString(ctx.cost, ctx.stringBuilder),
					getCostColor = (_, ctx) => baseCostType.GetCostColor(ctx.forWorldDisplay),
					buildCostStringStyled = (_, ctx) => baseCostType.BuildCostStringStyled(ctx.cost, ctx.stringBuilder,
						ctx.forWorldDisplay, ctx.includeColor),
					isAffordable = IsAffordable,
					payCost = PayCost,
				};
				list.Add(def);
			};
		}

		internal static bool IsAffordable(CostTypeDef costTypeDef, CostTypeDef.IsAffordableContext context)
		{
			// Activators without a CharacterBody can never afford it.
			if (context.activator.TryGetComponent(out CharacterBody characterBody))
			{
				var inventory = characterBody.inventory;
				if (inventory == null || inventory.inventoryDisabled)
				{
					return false;
				}

				var totalLunarItemCount = 0;
				// Counts permanent copies across all lunar items, stopping early once the cost is
				// met. With cost 1, the first lunar item held returns true.
				for (var i = 0; i < ItemCatalog.lunarItemList.Count; i++)
				{
					totalLunarItemCount += inventory.GetItemCountPermanent(ItemCatalog.lunarItemList[i]);
					if (totalLunarItemCount >= context.cost)
					{
						return true;
					}
				}
			}

			return false;
		}

		internal static void PayCost(CostTypeDef.PayCostContext context, CostTypeDef.PayCostResults result)
		{
			var inventory = context.activatorInventory;
			if (inventory == null)
			{
				return;
			}

			// Try to pay with LunarScrap else pay with a random lunar item.
			if (!(LunarScrapCompatibility.Enabled &&
				  LunarScrapCompatibility.TryPayWithLunarScrap(inventory, result)))
			{
				// Runs when the scrap plugin is absent or the activator has no permanent lunar
				// scrap.
				PayWithRandomLunarItems(inventory, context, result);
			}

			MultiShopCardUtils.OnNonMoneyPurchase(context);
		}

		internal static void PayWithRandomLunarItems(Inventory inventory, CostTypeDef.PayCostContext context,
			CostTypeDef.PayCostResults result)
		{
			// The avoided item is left out of the first pool and only used to cover a shortfall.
			var avoidedItemIndex = context.avoidedItemIndex;

			// Holds one entry per permanent copy, so items held in larger stacks are more likely
			// to be taken.
			var potentialTransformations = new List<ItemIndex>();
			foreach (var itemIndex in ItemCatalog.lunarItemList)
			{
				if (itemIndex == avoidedItemIndex)
				{
					continue;
				}

				var itemCount = inventory.GetItemCountPermanent(itemIndex);

				for (var i = 0; i < itemCount; i++)
				{
					potentialTransformations.Add(itemIndex);
				}
			}

			// Example: cost 2, holding one other lunar item and three of the avoided item; the
			// pool starts with 1 entry, missing is 1, so one avoided copy is added, giving 2
			// entries.
			if (potentialTransformations.Count < context.cost)
			{
				var missingCount = context.cost - potentialTransformations.Count;
				var avoidedItemCount = avoidedItemIndex != ItemIndex.None
					? inventory.GetItemCountPermanent(avoidedItemIndex)
					: 0;

				for (var i = 0; i < System.Math.Min(missingCount, avoidedItemCount); i++)
				{
					potentialTransformations.Add(avoidedItemIndex);
				}
			}

			// Draws without replacement, removing one copy per draw; if the pool runs out first,
			// fewer than cost items are taken.
			for (var i = 0; i < context.cost && potentialTransformations.Count > 0; i++)
			{
				var index = context.rng.RangeInt(0, potentialTransformations.Count);
				var transform = new Inventory.ItemTransformation
				{
					allowWhenDisabled = true,
					forbidTempItems = true,
					minToTransform = 1,
					maxToTransform = 1,
					originalItemIndex = potentialTransformations[index],
					newItemIndex = ItemIndex.None
				};

				if (transform.TryTransform(inventory, out var transformResult))
				{
					result.AddTakenItemsFromTransformation(ref transformResult);
				}

				potentialTransformations.RemoveAt(index);
			}
		}
	}
}
