/*
 * Copies a BadgeState's two flags into this record on Save and keeps the index SaveThis returns on
 * the source. Load writes them into the given state, or into a new one, and marks itself loaded so
 * that repeat calls do nothing.
 */
using System;
using UnityEngine;
using Badges;

namespace OobSave
{
	[System.Serializable]
	public class BadgesBadgeState_Save  : SaveyDavey 
	{
		public bool achieved;
		public bool badgeGotten;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			BadgeState src = source as BadgeState;
			achieved = src.achieved;
			badgeGotten = src.badgeGotten;
			src.savedIndex = SM().SaveThis(SD().listOfBadgesBadgeState, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			BadgeState bs = d as BadgeState;
			if(bs == null)
				bs = new BadgeState();
			bs.achieved = achieved;
			bs.badgeGotten = badgeGotten;
			loaded = bs;
			isLoaded = true;
		} 
	}
}
