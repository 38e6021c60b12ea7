/*
 * Saves a TileStuff.TileObject_Farm. Its tile becomes the int from GetSaved and is resolved on
 * Load through SD().listOfTileStuffTileData. The crop becomes a GetRef string that is cast back to
 * CropData, and rarity is stored as an int. The remaining flags, counters and timers copy
 * directly.
 */
using System;

namespace OobSave
{
	[Serializable]
	public class TileStuffTileObject_Farm_Save : SaveyDavey
	{
		public int tile;

		public bool tilled;

		public int wetness;

		public bool cropPlanted;

		public bool cropWilted;

		public bool cropFrozen;

		public int beingWarmed;

		public int cropGrowthProgress;

		public int numberOfHarvests;

		public string crop;

		public int rarityIfOoblet;

		public int cropRecoveryTimer;

		public int bonus;

		public bool antiFreeze;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				TileStuff.TileObject_Farm tileObject_Farm = source as TileStuff.TileObject_Farm;
				// The tile is stored as a GetSaved int rather than by copying its fields, so Load
				// rebuilds it from the TileData records in SD().listOfTileStuffTileData.
				tile = SM().GetSaved(tileObject_Farm.tile);
				tilled = tileObject_Farm.tilled;
				wetness = tileObject_Farm.wetness;
				cropPlanted = tileObject_Farm.cropPlanted;
				cropWilted = tileObject_Farm.cropWilted;
				cropFrozen = tileObject_Farm.cropFrozen;
				beingWarmed = tileObject_Farm.beingWarmed;
				cropGrowthProgress = tileObject_Farm.cropGrowthProgress;
				numberOfHarvests = tileObject_Farm.numberOfHarvests;
				crop = GetRef(tileObject_Farm.crop);
				// rarityIfOoblet is stored as its enum number and read back with the same cast
				// used in StatsLoggedOoblet_Save.
				rarityIfOoblet = (int)tileObject_Farm.rarityIfOoblet;
				cropRecoveryTimer = tileObject_Farm.cropRecoveryTimer;
				bonus = tileObject_Farm.bonus;
				antiFreeze = tileObject_Farm.antiFreeze;
				tileObject_Farm.savedIndex = SM().SaveThis(SD().listOfTileStuffTileObject_Farm, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				TileStuff.TileObject_Farm tileObject_Farm = d as TileStuff.TileObject_Farm;
				// A null or wrong-type target is replaced by a new TileObject_Farm before any
				// field is written.
				if (tileObject_Farm == null)
				{
					tileObject_Farm = new TileStuff.TileObject_Farm();
				}
				tileObject_Farm.tile = SM().GetLoadedObject<TileStuff.TileData, TileStuffTileData_Save>(tile, SD().listOfTileStuffTileData);
				tileObject_Farm.tilled = tilled;
				tileObject_Farm.wetness = wetness;
				tileObject_Farm.cropPlanted = cropPlanted;
				tileObject_Farm.cropWilted = cropWilted;
				tileObject_Farm.cropFrozen = cropFrozen;
				tileObject_Farm.beingWarmed = beingWarmed;
				tileObject_Farm.cropGrowthProgress = cropGrowthProgress;
				tileObject_Farm.numberOfHarvests = numberOfHarvests;
				tileObject_Farm.crop = (CropData)(object)LoadRef(crop);
				tileObject_Farm.rarityIfOoblet = (OobletSpeciesData.SpeciesVariation.Rarity)rarityIfOoblet;
				tileObject_Farm.cropRecoveryTimer = cropRecoveryTimer;
				tileObject_Farm.bonus = bonus;
				tileObject_Farm.antiFreeze = antiFreeze;
				loaded = tileObject_Farm;
				isLoaded = true;
			}
		}
	}
}
