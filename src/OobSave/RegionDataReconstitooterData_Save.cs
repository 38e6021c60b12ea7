/*
 * Converts a RegionData.ReconstitooterData to a serializable record and back. The queued items
 * become reference strings, and the identifier, progress, slurry buffer and slurry count are
 * copied as they are.
 */
using System;
namespace OobSave
{
	[Serializable]
	public class RegionDataReconstitooterData_Save : SaveyDavey
	{
		public string identifier;
		public string[] processingItems;
		public float currentItem_progress;
		public float slurryBuffer;
		public int slurry;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			RegionData.ReconstitooterData reconstitooterData = source as RegionData.ReconstitooterData;
			identifier = reconstitooterData.identifier;
			// Items are stored as reference strings via GetRefs_FromList. Load turns them back
			// into a CollectableItem list with LoadRefs_ToList.
			processingItems = this.GetRefs_FromList(reconstitooterData.processingItems);
			// Both float values are copied unchanged, so partial progress survives a save and
			// reload.
			currentItem_progress = reconstitooterData.currentItem_progress;
			slurryBuffer = reconstitooterData.slurryBuffer;
			slurry = reconstitooterData.slurry;
			reconstitooterData.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfRegionDataReconstitooterData, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			RegionData.ReconstitooterData reconstitooterData = d as RegionData.ReconstitooterData;
			if (reconstitooterData == null)
			{
				reconstitooterData = new RegionData.ReconstitooterData();
			}
			reconstitooterData.identifier = identifier;
			reconstitooterData.processingItems = this.LoadRefs_ToList<CollectableItem>(processingItems);
			reconstitooterData.currentItem_progress = currentItem_progress;
			reconstitooterData.slurryBuffer = slurryBuffer;
			reconstitooterData.slurry = slurry;
			loaded = reconstitooterData;
			isLoaded = true;
		}
	}
}
