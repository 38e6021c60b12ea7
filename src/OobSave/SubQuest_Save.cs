/*
 * Round-trips a SubQuest. Five enum fields are stored as ints and cast back to
 * SubQuest.SubQuestType, Stats.ActionType, Stats.Statistics.StatValue, WorldItemManager.CropTag
 * and NPCName. The item goes through GetRef and LoadRef, and the item group through GetSaved and
 * SD().listOfItemLibraryItemAndAmountGroup. Strings, the count and the deposit fields copy
 * directly.
 */
using System;

namespace OobSave
{
	[Serializable]
	public class SubQuest_Save : SaveyDavey
	{
		public int type;

		public int statActionIfApplicable;

		public int statValueIfApplicable;

		public int cropTag;

		public int npcTag;

		public string item;

		public int desiredNumber;

		public string customRequirement;

		public string customDescription;

		public int itemGroup;

		public bool useDeposit;

		public string depositID;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				SubQuest subQuest = source as SubQuest;
				type = (int)subQuest.type;
				// Enum values are saved as their underlying numbers. Renumbering or reordering any
				// of these enums therefore changes what an existing save loads as.
				statActionIfApplicable = (int)subQuest.statActionIfApplicable;
				statValueIfApplicable = (int)subQuest.statValueIfApplicable;
				cropTag = (int)subQuest.cropTag;
				npcTag = (int)subQuest.npcTag;
				item = GetRef(subQuest.item);
				desiredNumber = subQuest.desiredNumber;
				customRequirement = subQuest.customRequirement;
				customDescription = subQuest.customDescription;
				itemGroup = SM().GetSaved(subQuest.itemGroup);
				useDeposit = subQuest.useDeposit;
				depositID = subQuest.depositID;
				subQuest.savedIndex = SM().SaveThis(SD().listOfSubQuest, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				SubQuest subQuest = d as SubQuest;
				// A null or wrong-type target is replaced by a new SubQuest before the fields are
				// written.
				if (subQuest == null)
				{
					subQuest = new SubQuest();
				}
				subQuest.type = (SubQuest.SubQuestType)type;
				subQuest.statActionIfApplicable = (Stats.ActionType)statActionIfApplicable;
				subQuest.statValueIfApplicable = (Stats.Statistics.StatValue)statValueIfApplicable;
				subQuest.cropTag = (WorldItemManager.CropTag)cropTag;
				subQuest.npcTag = (NPCName)npcTag;
				subQuest.item = (CollectableItem)(object)LoadRef(item);
				subQuest.desiredNumber = desiredNumber;
				subQuest.customRequirement = customRequirement;
				subQuest.customDescription = customDescription;
				subQuest.itemGroup = SM().GetLoadedObject<ItemLibrary.ItemAndAmountGroup, ItemLibraryItemAndAmountGroup_Save>(itemGroup, SD().listOfItemLibraryItemAndAmountGroup);
				subQuest.useDeposit = useDeposit;
				subQuest.depositID = depositID;
				loaded = subQuest;
				isLoaded = true;
			}
		}
	}
}
