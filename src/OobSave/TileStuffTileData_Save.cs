/*
 * Saves a TileStuff.TileData's status, scene and weediness as ints, and its world position as a
 * Vector3. The furniture on the tile is saved as ints from GetSavedObjects_FromArray, which Load
 * resolves against SD().listOfTileStuffTileObject_Furniture.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[Serializable]
	public class TileStuffTileData_Save : SaveyDavey
	{
		public int status;

		public Vector3 position;

		public int[] furnitureOnMe;

		public int scene;

		public int weediness;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				TileStuff.TileData tileData = source as TileStuff.TileData;
				status = (int)tileData.status;
				position = tileData.position;
				furnitureOnMe = SM().GetSavedObjects_FromArray(tileData.furnitureOnMe);
				scene = (int)tileData.scene;
				weediness = tileData.weediness;
				tileData.savedIndex = SM().SaveThis(SD().listOfTileStuffTileData, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				TileStuff.TileData tileData = d as TileStuff.TileData;
				// A null or wrong-type target is replaced by a new TileData.
				if (tileData == null)
				{
					tileData = new TileStuff.TileData();
				}
				tileData.status = (TileStuff.TileStatus)status;
				tileData.position = position;
				// Furniture is drawn from the same list that TileStuffTileManager_Save uses for
				// its furniture.
				tileData.furnitureOnMe = SM().GetLoadedObjects_ToArray<TileStuff.TileObject_Furniture, TileStuffTileObject_Furniture_Save>(furnitureOnMe, SD().listOfTileStuffTileObject_Furniture);
				tileData.scene = (SceneTag)scene;
				tileData.weediness = weediness;
				loaded = tileData;
				isLoaded = true;
			}
		}
	}
}
