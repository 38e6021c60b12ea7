/*
 * Saves a TileStuff.TileManager's three lists of tiles, furniture and farm objects as int arrays
 * from GetSavedObjects_FromList. On Load, each list is rebuilt from the matching SD() list, filled
 * by TileStuffTileData_Save, TileStuffTileObject_Furniture_Save and TileStuffTileObject_Farm_Save.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[Serializable]
	public class TileStuffTileManager_Save : SaveyDavey
	{
		public int[] tiles;

		public int[] furniture;

		public int[] farm;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				TileStuff.TileManager tileManager = source as TileStuff.TileManager;
				tiles = SM().GetSavedObjects_FromList(tileManager.tiles);
				furniture = SM().GetSavedObjects_FromList(tileManager.furniture);
				farm = SM().GetSavedObjects_FromList(tileManager.farm);
				tileManager.savedIndex = SM().SaveThis(SD().listOfTileStuffTileManager, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				TileStuff.TileManager tileManager = d as TileStuff.TileManager;
				// A destroyed or missing manager counts as null under the UnityEngine.Object
				// comparison. A new GameObject is then created to hold a fresh TileManager
				// component.
				if ((UnityEngine.Object)tileManager == (UnityEngine.Object)null)
				{
					tileManager = new GameObject().AddComponent<TileStuff.TileManager>();
				}
				// All three lists are replaced outright, not merged with any lists already on the
				// target.
				tileManager.tiles = SM().GetLoadedObjects_ToList<TileStuff.TileData, TileStuffTileData_Save>(tiles, SD().listOfTileStuffTileData);
				tileManager.furniture = SM().GetLoadedObjects_ToList<TileStuff.TileObject_Furniture, TileStuffTileObject_Furniture_Save>(furniture, SD().listOfTileStuffTileObject_Furniture);
				tileManager.farm = SM().GetLoadedObjects_ToList<TileStuff.TileObject_Farm, TileStuffTileObject_Farm_Save>(farm, SD().listOfTileStuffTileObject_Farm);
				loaded = tileManager;
				isLoaded = true;
			}
		}
	}
}
