/*
 * BepInEx entry point that loads config, builds and registers the Lunar Printer, then turns on
 * integrations with two optional plugins. The R2API prefab, director and language modules must be
 * loaded; the lunar scrap and chest plugins are soft dependencies, checked through their
 * compatibility classes.
 */
using BepInEx;
using BepInEx.Configuration;
using LunarPrinter.Compatibility;
using R2API.Utils;

namespace LunarPrinter
{
	[BepInDependency(R2API.PrefabAPI.PluginGUID)]
	[BepInDependency(R2API.DirectorAPI.PluginGUID)]
	[BepInDependency(R2API.LanguageAPI.PluginGUID)]
	[BepInDependency("Zalrodex.Lunar_Scrap", BepInDependency.DependencyFlags.SoftDependency)]
	[BepInDependency("Faust.QoLChests", BepInDependency.DependencyFlags.SoftDependency)]
	[NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.DifferentModVersionsAreOk)]
	[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
	public class LunarPrinterPlugin : BaseUnityPlugin
	{
		// Meta
		public const string PluginGUID = "Zalrodex.Lunar_Printer";
		public const string PluginAuthor = "Zalrodex";
		public const string PluginName = "Lunar_Printer";
		public const string PluginVersion = "1.0.3";

		// Config
		internal static ConfigEntry<int> CreditCost;
		/// <summary>
		/// Read by LunarPrinter when building the spawn card and director card, so BindConfig must
		/// run before Init and Register.
		/// </summary>
		internal static ConfigEntry<int> SelectionWeight;

		// Init logic

		public void Awake()
		{
			// Runs first so Log is usable during the later steps.
			Log.Init(Logger);
			BindConfig();
			// Init builds the prefab and spawn card that Register then adds to the director and
			// stage lists.
			Content.LunarPrinter.Init();
			Content.LunarPrinter.Register();
			ApplyExtensions();
		}

		private void ApplyExtensions()
		{
			// Each integration runs only when its plugin is present, so its types are not touched
			// otherwise.
			if (LunarScrapCompatibility.Enabled)
			{
				LunarScrapCompatibility.ChangeLunarScrapDescription();
			}
			if (QoLChestsCompatibility.Enabled)
			{
				QoLChestsCompatibility.RegisterLunarPrinterHighlighting();
			}
		}

		private void BindConfig()
		{
			// Defaults to 15 credits, read once when the spawn card is created.
			CreditCost = Config.Bind("Lunar Printer", "Credit Cost", 15,
				"Credit cost for the director, change this to adjust spawn cost (higher ≈ more rare). " +
				"The default value is the same as Mili-Tech (Red) Printer on Sky Meadow.");

			// Defaults to weight 1, read once when the director card is added.
			SelectionWeight = Config.Bind("Lunar Printer", "Selection Weight", 1,
				"Selection weight for the director, change this to adjust spawn frequency (lower = more rare). " +
				"The default value is the same as Mili-Tech (Red) Printer on Sky Meadow.");
		}
	}
}
