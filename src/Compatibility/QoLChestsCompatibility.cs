/*
 * When the optional chest plugin is loaded, registers the printer's object name with it under the
 * lunar category, so it is highlighted like other lunar interactables.
 */
using System.Runtime.CompilerServices;
using Faust.QoLChests.Api;
using Faust.QoLChests.Handlers;

namespace LunarPrinter.Compatibility
{
	internal static class QoLChestsCompatibility
	{
		private static bool? _enabled;
		internal static bool Enabled =>
			_enabled ??= BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("Faust.QoLChests");

		// Loading Addressables asset pre-emptively causes errors e.g. Mini Marauder
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RegisterLunarPrinterHighlighting()
		{
			InteractableRegistry.Register(Content.LunarPrinter.name, InteractableCategory.Lunar);
		}
	}
}
