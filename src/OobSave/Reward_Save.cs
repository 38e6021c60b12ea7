/*
 * Converts a Reward to a serializable record and back. The reward type is stored as an int, the
 * quantity is copied, and the item becomes a reference string.
 */
using System;
namespace OobSave
{
	[Serializable]
	public class Reward_Save : SaveyDavey
	{
		public int rewardType;
		public int quantity;
		public string item;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			Reward reward = source as Reward;
			rewardType = (int)reward.rewardType;
			quantity = reward.quantity;
			// The item is stored via GetRef. Load resolves it with LoadRef.
			item = GetRef(reward.item);
			reward.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfReward, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			Reward reward = d as Reward;
			if (reward == null)
			{
				reward = new Reward();
			}
			reward.rewardType = (Reward.RewardType)rewardType;
			reward.quantity = quantity;
			// The direct cast throws if the resolved object is not an OobletsItem.
			reward.item = (OobletsItem)LoadRef(item);
			loaded = reward;
			isLoaded = true;
		}
	}
}
