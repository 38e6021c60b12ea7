/*
 * Saves a Stats.LoggedOoblet's species, total count, seen flag and list of rarity enums. The
 * rarity list is flattened into an int array for saving and rebuilt as a new list on Load.
 */
using System;
using System.Collections.Generic;

namespace OobSave
{
	[Serializable]
	public class StatsLoggedOoblet_Save : SaveyDavey
	{
		public int species;

		public int[] rarities;

		public int totalCount;

		public bool everSeenInWorld;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				Stats.LoggedOoblet loggedOoblet = source as Stats.LoggedOoblet;
				species = (int)loggedOoblet.species;
				// A null rarities list is saved as an empty array, so this field is never null
				// after Save. For example, a list of two rarities gives an array of length 2, with
				// each enum value cast to int in order.
				rarities = ((loggedOoblet.rarities != null) ? new int[loggedOoblet.rarities.Count] : new int[0]);
				for (int i = 0; i < rarities.Length; i++)
				{
					rarities[i] = (int)loggedOoblet.rarities[i];
				}
				totalCount = loggedOoblet.totalCount;
				everSeenInWorld = loggedOoblet.everSeenInWorld;
				loggedOoblet.savedIndex = SM().SaveThis(SD().listOfStatsLoggedOoblet, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				Stats.LoggedOoblet loggedOoblet = d as Stats.LoggedOoblet;
				if (loggedOoblet == null)
				{
					loggedOoblet = new Stats.LoggedOoblet();
				}
				loggedOoblet.species = (OobletSpecies)species;
				loggedOoblet.rarities = new List<OobletSpeciesData.SpeciesVariation.Rarity>();
				// A null array loops zero times and leaves an empty list. Load always assigns a
				// fresh list rather than appending to the target's existing one.
				for (int i = 0; i < ((rarities == null) ? 0 : rarities.Length); i++)
				{
					loggedOoblet.rarities.Add((OobletSpeciesData.SpeciesVariation.Rarity)rarities[i]);
				}
				loggedOoblet.totalCount = totalCount;
				loggedOoblet.everSeenInWorld = everSeenInWorld;
				loaded = loggedOoblet;
				isLoaded = true;
			}
		}
	}
}
