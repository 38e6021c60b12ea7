/*
 * Copies the sixteen boolean switches of a SystemToggle into this record and back, with no
 * conversion. Save registers the record in SD().listOfSystemToggle and stores the returned int in
 * savedIndex.
 */
using System;

namespace OobSave
{
	[Serializable]
	public class SystemToggle_Save : SaveyDavey
	{
		public bool energyDeplete;

		public bool staminaDeplete;

		public bool weedsRocksAndJunk;

		public bool wildGrowth;

		public bool sleep;

		public bool sleepForDuration;

		public bool energyHUD;

		public bool pickupStuff;

		public bool grumboire;

		public bool deleteItems;

		public bool wildOobletsChallenge;

		public bool danceBarn;

		public bool collectGarbage;

		public bool till;

		public bool removeWeeds;

		public bool dubblesSign;

		public override void Save(SaveableClass source)
		{
			// Nothing is written when the source is already marked saved. Once that flag is set, a
			// repeated call adds no second record.
			if (!source.isSaved)
			{
				SystemToggle systemToggle = source as SystemToggle;
				// Each toggle is copied one to one. Adding a toggle to SystemToggle needs a field
				// here plus a line in both Save and Load, or its value is not restored on load.
				energyDeplete = systemToggle.energyDeplete;
				staminaDeplete = systemToggle.staminaDeplete;
				weedsRocksAndJunk = systemToggle.weedsRocksAndJunk;
				wildGrowth = systemToggle.wildGrowth;
				sleep = systemToggle.sleep;
				sleepForDuration = systemToggle.sleepForDuration;
				energyHUD = systemToggle.energyHUD;
				pickupStuff = systemToggle.pickupStuff;
				grumboire = systemToggle.grumboire;
				deleteItems = systemToggle.deleteItems;
				wildOobletsChallenge = systemToggle.wildOobletsChallenge;
				danceBarn = systemToggle.danceBarn;
				collectGarbage = systemToggle.collectGarbage;
				till = systemToggle.till;
				removeWeeds = systemToggle.removeWeeds;
				dubblesSign = systemToggle.dubblesSign;
				systemToggle.savedIndex = SM().SaveThis(SD().listOfSystemToggle, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				SystemToggle systemToggle = d as SystemToggle;
				// With no target, a new SystemToggle is constructed, and every switch on it is
				// then overwritten from the saved values.
				if (systemToggle == null)
				{
					systemToggle = new SystemToggle();
				}
				systemToggle.energyDeplete = energyDeplete;
				systemToggle.staminaDeplete = staminaDeplete;
				systemToggle.weedsRocksAndJunk = weedsRocksAndJunk;
				systemToggle.wildGrowth = wildGrowth;
				systemToggle.sleep = sleep;
				systemToggle.sleepForDuration = sleepForDuration;
				systemToggle.energyHUD = energyHUD;
				systemToggle.pickupStuff = pickupStuff;
				systemToggle.grumboire = grumboire;
				systemToggle.deleteItems = deleteItems;
				systemToggle.wildOobletsChallenge = wildOobletsChallenge;
				systemToggle.danceBarn = danceBarn;
				systemToggle.collectGarbage = collectGarbage;
				systemToggle.till = till;
				systemToggle.removeWeeds = removeWeeds;
				systemToggle.dubblesSign = dubblesSign;
				// Setting isLoaded makes later Load calls return without touching loaded, even if
				// a different target is passed.
				loaded = systemToggle;
				isLoaded = true;
			}
		}
	}
}
