/*
 * Adds optional support for a separate lunar scrap plugin: when that plugin is loaded, lunar scrap
 * is spent on the Lunar Printer before any other lunar item. Enabled is checked before the other
 * members here are used, so scrap types are only touched when the plugin is present. The
 * description hook rewrites the scrap item's text, and InspectDescription supplies the printer's
 * inspect text for that case.
 */
using System.Runtime.CompilerServices;
using LunarScrap.Content;
using RoR2;
using Inventory = RoR2.Inventory;

namespace LunarPrinter.Compatibility
{
    internal static class LunarScrapCompatibility
    {
        /// <summary>
        /// Null until Enabled is first read; it then caches whether the chainloader lists the
        /// plugin, so later reads skip the lookup.
        /// </summary>
        private static bool? _enabled;
        internal static bool Enabled =>
            _enabled ??= BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("Zalrodex.Lunar_Scrap");

        internal static void ChangeLunarScrapDescription()
        {
            // Every lookup of the two scrap tokens returns this fixed English text, whatever the
            // language. Other tokens go to the original method. Each call adds another hook, so it
            // is called once, from ApplyExtensions.
            On.RoR2.Language.GetString_string += (orig, token) =>
                token is "ITEM_SCRAPBLUE_PICKUP" or "ITEM_SCRAPBLUE_DESC"
                    ? "Does nothing. Prioritized when used with 3D Printers and Cleansing Pools."
                    : orig(token);
        }

        internal static string InspectDescription =>
            "Allows survivors to print a lunar item if they sacrifice a lunar scrap or a random lunar item. " +
            "The Lunar Printer will always take scrap before a random item.";

        // Loading Addressables asset pre-emptively causes errors e.g. Mini Marauder
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryPayWithLunarScrap(Inventory inventory, CostTypeDef.PayCostResults result)
        {
            // Only permanent copies count, matching forbidTempItems below; with none, PayCost
            // falls back to random lunar items.
            if (inventory.GetItemCountPermanent(LunarScrapItem.LunarScrapItemDef.itemIndex) <= 0)
            {
                return false;
            }

            var transform = new Inventory.ItemTransformation
            {
                allowWhenDisabled = true,
                forbidTempItems = true,
                minToTransform = 1,
                maxToTransform = 1,
                originalItemIndex = LunarScrapItem.LunarScrapItemDef.itemIndex,
                newItemIndex = ItemIndex.None
            };
            // Once a permanent scrap is found this returns true, so the random payment is skipped;
            // taken items are recorded into result for the caller.
            if (transform.TryTransform(inventory, out var transformResult))
            {
                result.AddTakenItemsFromTransformation(ref transformResult);
            }

            return true;
        }
    }
}
