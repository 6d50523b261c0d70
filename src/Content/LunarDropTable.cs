/*
 * Drop table for the printer that offers any lunar item available in the current run, chosen
 * uniformly at random. Regenerate must run before picks, or the list stays empty and picks return
 * none.
 */
using System.Collections.Generic;
using RoR2;

namespace LunarPrinter.Content
{
	public class LunarDropTable : PickupDropTable
	{
		public override void Regenerate(Run run)
		{
			// Clearing first stops items from an earlier run from carrying over into this one.
			_lunarItemPickups.Clear();
			foreach (var pickupIndex in run.availableLunarItemDropList)
				_lunarItemPickups.Add(pickupIndex);
		}

		public override int GetPickupCount()
		{
			return _lunarItemPickups.Count;
		}

		public override UniquePickup GeneratePickupPreReplacement(Xoroshiro128Plus rng)
		{
			if (_lunarItemPickups.Count == 0)
			{
				return UniquePickup.none;
			}

			// Each entry is equally likely, since the list holds one copy of each available
			// pickup.
			var pickupIndex = _lunarItemPickups[rng.RangeInt(0, _lunarItemPickups.Count)];
			return new UniquePickup(pickupIndex);
		}

		private readonly List<PickupIndex> _lunarItemPickups = new List<PickupIndex>();
	}
}
