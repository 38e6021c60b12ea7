/*
 * Stores a Stats.LoggedAction as an action-type int, two plain ints and an item string from
 * GetRef. Load rebuilds it by casting the int back to Stats.ActionType and resolving the string
 * with LoadRef.
 */
using System;

namespace OobSave
{
	[Serializable]
	public class StatsLoggedAction_Save : SaveyDavey
	{
		public int actionType;

		public int details;

		public string item;

		public int number;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				Stats.LoggedAction loggedAction = source as Stats.LoggedAction;
				actionType = (int)loggedAction.actionType;
				details = loggedAction.details;
				item = GetRef(loggedAction.item);
				number = loggedAction.number;
				loggedAction.savedIndex = SM().SaveThis(SD().listOfStatsLoggedAction, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				Stats.LoggedAction loggedAction = d as Stats.LoggedAction;
				// Without a usable target a new LoggedAction is built, so loaded is not null after
				// the first Load.
				if (loggedAction == null)
				{
					loggedAction = new Stats.LoggedAction();
				}
				loggedAction.actionType = (Stats.ActionType)actionType;
				loggedAction.details = details;
				loggedAction.item = (CollectableItem)(object)LoadRef(item);
				loggedAction.number = number;
				loaded = loggedAction;
				isLoaded = true;
			}
		}
	}
}
