/*
 * Converts a RegionData.DiscoveryItem_Data to a serializable record and back. The state enum is
 * stored as an int, activeTime as a key into listOfOobletsTime, and the resource as a reference
 * string.
 */
using System;
namespace OobSave
{
	[Serializable]
	public class RegionDataDiscoveryItem_Data_Save : SaveyDavey
	{
		public string id;
		public bool seen;
		public int state;
		public int activeTime;
		public string resourceIfApplicable;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			RegionData.DiscoveryItem_Data dataclass = source as RegionData.DiscoveryItem_Data;
			id = dataclass.id;
			seen = dataclass.seen;
			// The ActiveState enum is stored as its int. Load casts it back to
			// RegionData.DiscoveryItem_Data.ActiveState.
			state = (int)dataclass.state;
			// The time is saved as its own record. This int is the key Load passes to
			// GetLoadedObject with listOfOobletsTime.
			activeTime = SaveyDavey.SM().GetSaved(dataclass.activeTime);
			resourceIfApplicable = GetRef(dataclass.resourceIfApplicable);
			dataclass.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfRegionDataDiscoveryItem_Data, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			RegionData.DiscoveryItem_Data dataclass = d as RegionData.DiscoveryItem_Data;
			if (dataclass == null)
			{
				dataclass = new RegionData.DiscoveryItem_Data();
			}
			dataclass.id = id;
			dataclass.seen = seen;
			dataclass.state = (RegionData.DiscoveryItem_Data.ActiveState)state;
			dataclass.activeTime = SaveyDavey.SM().GetLoadedObject<OobletsTime, OobletsTime_Save>(activeTime, SaveyDavey.SD().listOfOobletsTime);
			dataclass.resourceIfApplicable = (CollectableItem)LoadRef(resourceIfApplicable);
			loaded = dataclass;
			isLoaded = true;
		}
	}
}
