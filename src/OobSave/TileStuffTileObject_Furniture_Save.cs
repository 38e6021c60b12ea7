/*
 * Saves a placed TileStuff.TileObject_Furniture along with the data for each of its roles. The
 * item is saved as a GetRef string and cast back to PlaceableItem. The contents are an
 * InventoryContainer, the assigned ooblets are OobletStats, and the assigned seeds and the
 * processor's input and output are ItemLibrary.ItemAndAmount records. Each of these is stored as
 * ints and resolved on Load from the matching SD() list. Scene, position, rotation, price
 * multiplier and progress copy directly.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[Serializable]
	public class TileStuffTileObject_Furniture_Save : SaveyDavey
	{
		public bool isAssignedTo;

		public int[] surfaceItemRotations;

		public string item;

		public int scene;

		public Vector3 position;

		public int rot;

		public int contents;

		public int[] oobcoop_assignedOoblets;

		public int[] oobcoop_assignedSeeds;

		public int shoppingStand_priceMultiplier;

		public int processor_inputItems;

		public int processor_outputItems;

		public float processor_progress;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				TileStuff.TileObject_Furniture tileObject_Furniture = source as TileStuff.TileObject_Furniture;
				isAssignedTo = tileObject_Furniture.isAssignedTo;
				// The rotations array is assigned, not copied, so this record and the furniture
				// hold the same array. A change made through either one is seen by the other.
				surfaceItemRotations = tileObject_Furniture.surfaceItemRotations;
				item = GetRef(tileObject_Furniture.item);
				scene = (int)tileObject_Furniture.scene;
				position = tileObject_Furniture.position;
				rot = tileObject_Furniture.rot;
				contents = SM().GetSaved(tileObject_Furniture.contents);
				oobcoop_assignedOoblets = SM().GetSavedObjects_FromArray(tileObject_Furniture.oobcoop_assignedOoblets);
				// Assigned seeds share SD().listOfItemLibraryItemAndAmount with the two processor
				// slots, so Load resolves all three through that one list.
				oobcoop_assignedSeeds = SM().GetSavedObjects_FromArray(tileObject_Furniture.oobcoop_assignedSeeds);
				shoppingStand_priceMultiplier = tileObject_Furniture.shoppingStand_priceMultiplier;
				processor_inputItems = SM().GetSaved(tileObject_Furniture.processor_inputItems);
				processor_outputItems = SM().GetSaved(tileObject_Furniture.processor_outputItems);
				processor_progress = tileObject_Furniture.processor_progress;
				tileObject_Furniture.savedIndex = SM().SaveThis(SD().listOfTileStuffTileObject_Furniture, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				TileStuff.TileObject_Furniture tileObject_Furniture = d as TileStuff.TileObject_Furniture;
				// A null or wrong-type target is replaced by a new TileObject_Furniture.
				if (tileObject_Furniture == null)
				{
					tileObject_Furniture = new TileStuff.TileObject_Furniture();
				}
				tileObject_Furniture.isAssignedTo = isAssignedTo;
				// On load, the array object held by this record is handed to the furniture itself,
				// so the two share it.
				tileObject_Furniture.surfaceItemRotations = surfaceItemRotations;
				tileObject_Furniture.item = (PlaceableItem)(object)LoadRef(item);
				tileObject_Furniture.scene = (SceneTag)scene;
				tileObject_Furniture.position = position;
				tileObject_Furniture.rot = rot;
				tileObject_Furniture.contents = SM().GetLoadedObject<InventoryContainer, InventoryContainer_Save>(contents, SD().listOfInventoryContainer);
				tileObject_Furniture.oobcoop_assignedOoblets = SM().GetLoadedObjects_ToArray<OobletStats, OobletStats_Save>(oobcoop_assignedOoblets, SD().listOfOobletStats);
				tileObject_Furniture.oobcoop_assignedSeeds = SM().GetLoadedObjects_ToArray<ItemLibrary.ItemAndAmount, ItemLibraryItemAndAmount_Save>(oobcoop_assignedSeeds, SD().listOfItemLibraryItemAndAmount);
				tileObject_Furniture.shoppingStand_priceMultiplier = shoppingStand_priceMultiplier;
				// The processor input and output are single records loaded with GetLoadedObject,
				// while the seed slots use the array form.
				tileObject_Furniture.processor_inputItems = SM().GetLoadedObject<ItemLibrary.ItemAndAmount, ItemLibraryItemAndAmount_Save>(processor_inputItems, SD().listOfItemLibraryItemAndAmount);
				tileObject_Furniture.processor_outputItems = SM().GetLoadedObject<ItemLibrary.ItemAndAmount, ItemLibraryItemAndAmount_Save>(processor_outputItems, SD().listOfItemLibraryItemAndAmount);
				tileObject_Furniture.processor_progress = processor_progress;
				loaded = tileObject_Furniture;
				isLoaded = true;
			}
		}
	}
}
