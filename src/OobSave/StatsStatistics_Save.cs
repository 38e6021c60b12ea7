/*
 * Saves a Stats.Statistics component's logged actions, actions since sleep, logged ooblets,
 * collected items and string actions. The three object lists become int arrays through
 * GetSavedObjects_FromList. On Load they are resolved from the lists that StatsLoggedAction_Save
 * and StatsLoggedOoblet_Save register into, and both action lists draw on the same
 * SD().listOfStatsLoggedAction. Collected items are saved as GetRef strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OobSave
{
	[Serializable]
	public class StatsStatistics_Save : SaveyDavey
	{
		public int[] loggedActions;

		public int[] loggedActionsSinceSleep;

		public int[] loggedOoblets;

		public string[] itemsPlayerHasCollected;

		public string[] loggedStringActions;

		public override void Save(SaveableClass source)
		{
			if (!source.isSaved)
			{
				Stats.Statistics statistics = source as Stats.Statistics;
				loggedActions = SM().GetSavedObjects_FromList(statistics.loggedActions);
				loggedActionsSinceSleep = SM().GetSavedObjects_FromList(statistics.loggedActionsSinceSleep);
				loggedOoblets = SM().GetSavedObjects_FromList(statistics.loggedOoblets);
				itemsPlayerHasCollected = this.GetRefs_FromList(statistics.itemsPlayerHasCollected);
				// Unlike the other lists, a null string list is saved as null rather than
				// converted.
				loggedStringActions = ((statistics.loggedStringActions != null) ? statistics.loggedStringActions.ToArray() : null);
				statistics.savedIndex = SM().SaveThis(SD().listOfStatsStatistics, this);
				SM().LogSavedFile(source);
			}
		}

		public override void Load(SaveableClass d = null)
		{
			if (!isLoaded)
			{
				Stats.Statistics statistics = d as Stats.Statistics;
				// A destroyed or absent component counts as null under the UnityEngine.Object
				// comparison, and a new GameObject with a Statistics component is created.
				if ((UnityEngine.Object)statistics == (UnityEngine.Object)null)
				{
					statistics = new GameObject().AddComponent<Stats.Statistics>();
				}
				statistics.loggedActions = SM().GetLoadedObjects_ToList<Stats.LoggedAction, StatsLoggedAction_Save>(loggedActions, SD().listOfStatsLoggedAction);
				statistics.loggedActionsSinceSleep = SM().GetLoadedObjects_ToList<Stats.LoggedAction, StatsLoggedAction_Save>(loggedActionsSinceSleep, SD().listOfStatsLoggedAction);
				statistics.loggedOoblets = SM().GetLoadedObjects_ToList<Stats.LoggedOoblet, StatsLoggedOoblet_Save>(loggedOoblets, SD().listOfStatsLoggedOoblet);
				statistics.itemsPlayerHasCollected = this.LoadRefs_ToList<CollectableItem>(itemsPlayerHasCollected);
				// When the saved string array is null, the target's loggedStringActions is left as
				// it was rather than cleared.
				if (loggedStringActions != null)
				{
					statistics.loggedStringActions = new List<string>();
					for (int i = 0; i < loggedStringActions.Length; i++)
					{
						statistics.loggedStringActions.Add(loggedStringActions[i]);
					}
				}
				loaded = statistics;
				isLoaded = true;
			}
		}
	}
}
