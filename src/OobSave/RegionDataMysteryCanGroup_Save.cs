/*
 * Converts a RegionData.MysteryCanGroup to a serializable record and back. Only prefabIndex and
 * the present flags are copied.
 */
using System;
using UnityEngine;
namespace OobSave
{
	[Serializable]
	public class RegionDataMysteryCanGroup_Save : SaveyDavey
	{
		public int nextRespawn;
		public int prefabIndex;
		public bool[] present;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			RegionData.MysteryCanGroup mysteryCanGroup = source as RegionData.MysteryCanGroup;
			prefabIndex = mysteryCanGroup.prefabIndex;
			// The bool array is assigned by reference in both directions. The record and the group
			// therefore share one array until it is serialized.
			present = mysteryCanGroup.present;
			mysteryCanGroup.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfRegionDataMysteryCanGroup, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			RegionData.MysteryCanGroup mysteryCanGroup = d as RegionData.MysteryCanGroup;
			if (mysteryCanGroup == null)
			{
				mysteryCanGroup = new RegionData.MysteryCanGroup();
			}
			mysteryCanGroup.prefabIndex = prefabIndex;
			mysteryCanGroup.present = present;
			loaded = mysteryCanGroup;
			isLoaded = true;
		}
	}
}
