// Small working replacements for the two optional add-ons: QoLChests (Faust.QoLChests.Api, .Handlers),
// whose registry keeps the category to highlight each interactable under, and Lunar Scrap
// (LunarScrap.Content), whose item's index the host sets.
using System.Collections.Generic;
using Faust.QoLChests.Handlers;
using RoR2;
using UnityEngine;

namespace Faust.QoLChests.Handlers
{
	public enum InteractableCategory
	{
		Lunar
	}
}

namespace Faust.QoLChests.Api
{
	public static class InteractableRegistry
	{
		public static readonly Dictionary<string, InteractableCategory> categories = new Dictionary<string, InteractableCategory>();

		public static void Register(string name, InteractableCategory category) => categories[name] = category;
	}
}

namespace LunarScrap.Content
{
	public static class LunarScrapItem
	{
		public static readonly ItemDef LunarScrapItemDef = ScriptableObject.CreateInstance<ItemDef>();
	}
}
