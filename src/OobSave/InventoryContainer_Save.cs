/*
 * Saves an InventoryContainer by turning its itms list into an int array with
 * GetSavedObjects_FromList. Load rebuilds it as a List of InventoryCell from
 * SD().listOfInventoryCell, so each cell is handled by InventoryCell_Save.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class InventoryContainer_Save  : SaveyDavey 
	{
		public int[] itms;
		public bool isPlayerInventory;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			InventoryContainer src = source as InventoryContainer;
			itms = SM().GetSavedObjects_FromList(src.itms);
			isPlayerInventory = src.isPlayerInventory;
			src.savedIndex = SM().SaveThis(SD().listOfInventoryContainer, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			InventoryContainer ic = d as InventoryContainer;
			if(ic == null)
				ic = new InventoryContainer();
			// Unlike the array-based records, this uses the List variants, because itms is a List
			// on InventoryContainer.
			ic.itms = SM().GetLoadedObjects_ToList<InventoryCell, InventoryCell_Save>(itms, SD().listOfInventoryCell);
			ic.isPlayerInventory = isPlayerInventory;
			loaded = ic;
			isLoaded = true;
		} 
	}
}
