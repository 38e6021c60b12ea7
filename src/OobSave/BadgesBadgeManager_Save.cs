/*
 * Mirrors a BadgeManager into serializable fields and back. Save copies the plain values, turns
 * the badgeStates array into ints with SM().GetSavedObjects_FromArray, and registers the record
 * through SaveThis. Load rebuilds the states from those ints against SD().listOfBadgesBadgeState,
 * so the badge state records must be in that list when Load runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Badges;

namespace OobSave
{
	[System.Serializable]
	public class BadgesBadgeManager_Save  : SaveyDavey 
	{
		public int[] badgeStates;
		public int badgeGreetingsUsed;
		public string[] recievedSparkleRewards;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			BadgeManager src = source as BadgeManager;
			badgeStates = SM().GetSavedObjects_FromArray(src.badgeStates);
			badgeGreetingsUsed = src.badgeGreetingsUsed;
			// A null reward list stays null, and Load then skips the assignment, so the target
			// keeps whatever list it already had.
			recievedSparkleRewards = src.recievedSparkleRewards == null ? null : src.recievedSparkleRewards.ToArray();
			src.savedIndex = SM().SaveThis(SD().listOfBadgesBadgeManager, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			BadgeManager bd = d as BadgeManager;
			if(bd == null)
				bd = new GameObject().AddComponent<BadgeManager>();
			bd.badgeStates = SM().GetLoadedObjects_ToArray<BadgeState, BadgesBadgeState_Save>(badgeStates, SD().listOfBadgesBadgeState);
			bd.badgeGreetingsUsed = badgeGreetingsUsed;
				if(recievedSparkleRewards != null)
				{
					bd.recievedSparkleRewards = new List<string>();
					for(int i = 0; i < recievedSparkleRewards.Length; i ++)
						bd.recievedSparkleRewards.Add(recievedSparkleRewards[i]);
				}
			loaded = bd;
			isLoaded = true;
		} 
	}
}
