// Small working replacement for R2API (PrefabAPI, LanguageAPI, DirectorAPI, Utils): the parts that the
// plug-in calls, doing their work on the game's stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2;
using UnityEngine;

namespace R2API
{
	public static class PrefabAPI
	{
		public const string PluginGUID = "com.bepis.r2api.prefab";
		public static readonly List<GameObject> networkPrefabs = new List<GameObject>();

		public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork)
		{
			var clone = UnityEngine.Object.Instantiate(g);
			clone.name = nameToSet;
			if (registerNetwork)
			{
				RegisterNetworkPrefab(clone);
			}
			return clone;
		}

		public static void RegisterNetworkPrefab(GameObject prefab)
		{
			if (!networkPrefabs.Contains(prefab))
			{
				networkPrefabs.Add(prefab);
			}
		}
	}

	public static class LanguageAPI
	{
		public const string PluginGUID = "com.bepis.r2api.language";
		private static readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

		static LanguageAPI()
		{
			On.RoR2.Language.GetString_string += (orig, token) => _texts.TryGetValue(token, out var text) ? text : orig(token);
		}

		public static void Add(string key, string value) => _texts[key] = value;
	}

	public static class DirectorAPI
	{
		public const string PluginGUID = "com.bepis.r2api.director";
		private static readonly List<DirectorCardHolder> _interactables = new List<DirectorCardHolder>();
		private static readonly List<(string, Stage)> _removedInteractables = new List<(string, Stage)>();

		// The cards that a stage's director gets: every added card, less those removed from that stage
		// by spawn card name.
		public static IEnumerable<DirectorCardHolder> GetStageInteractables(Stage stage) =>
			_interactables.Where(holder => !_removedInteractables.Contains((holder.Card.spawnCard.name, stage)));

		public enum Stage
		{
			BeforeStage1,
			TitanicPlains,
			TitanicPlains2,
			SkyMeadow,
			Mysteryspace,
			AbandonedAqueduct
		}

		public enum InteractableCategory
		{
			VoidStuff
		}

		public class DirectorCardHolder
		{
			public DirectorCard Card;
			public InteractableCategory InteractableCategory;
		}

		public static class Helpers
		{
			public static void AddNewInteractable(DirectorCardHolder directorCardHolder) =>
				_interactables.Add(directorCardHolder);

			public static void RemoveExistingInteractableFromStage(string interactableName, Stage stage) =>
				_removedInteractables.Add((interactableName, stage));
		}
	}
}

namespace R2API.Utils
{
	public enum CompatibilityLevel
	{
		EveryoneMustHaveMod
	}

	public enum VersionStrictness
	{
		DifferentModVersionsAreOk
	}

	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
	public class NetworkCompatibility : Attribute
	{
		/// <summary>
		/// Both arguments are ignored here; R2API's attribute keeps them for its network
		/// compatibility check between clients.
		/// </summary>
		public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
		{
		}
	}
}
