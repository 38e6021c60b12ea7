/*
 * Converts a RegionData.BackgroundPickupGroup to a serializable record and back. It stores the
 * item as a reference string, and the position and quantity as they are.
 */
using System;
using UnityEngine;
namespace OobSave
{
	[Serializable]
	public class RegionDataBackgroundPickupGroup_Save : SaveyDavey
	{
		public string itm;
		public Vector3 position;
		public int quantity;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			RegionData.BackgroundPickupGroup backgroundPickupGroup = source as RegionData.BackgroundPickupGroup;
			// The item is kept as a reference string from GetRef. Load resolves it with LoadRef.
			itm = GetRef(backgroundPickupGroup.itm);
			position = backgroundPickupGroup.position;
			quantity = backgroundPickupGroup.quantity;
			backgroundPickupGroup.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfRegionDataBackgroundPickupGroup, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			RegionData.BackgroundPickupGroup backgroundPickupGroup = d as RegionData.BackgroundPickupGroup;
			if (backgroundPickupGroup == null)
			{
				backgroundPickupGroup = new RegionData.BackgroundPickupGroup();
			}
			// The cast is direct, so it throws if the resolved object is not a CollectableItem.
			backgroundPickupGroup.itm = (CollectableItem)LoadRef(itm);
			backgroundPickupGroup.position = position;
			backgroundPickupGroup.quantity = quantity;
			loaded = backgroundPickupGroup;
			isLoaded = true;
		}
	}
}
