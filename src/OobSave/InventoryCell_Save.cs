/*
 * Saves an InventoryCell as a reference string for its CollectableItem template plus its amount.
 * Load restores the template through LoadRef with a cast to CollectableItem.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class InventoryCell_Save  : SaveyDavey 
	{
		public string template;
		public int amt;
		
		public override void Save(SaveableClass source)
		{
			// A cell already marked isSaved returns at once and keeps its existing savedIndex.
			if(source.isSaved)
				return; 
			InventoryCell src = source as InventoryCell;
			template = GetRef(src.template);
			amt = src.amt;
			src.savedIndex = SM().SaveThis(SD().listOfInventoryCell, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			InventoryCell ic = d as InventoryCell;
			if(ic == null)
				ic = new InventoryCell();
			ic.template = (CollectableItem)LoadRef(template);
			ic.amt = amt;
			loaded = ic;
			isLoaded = true;
		} 
	}
}
