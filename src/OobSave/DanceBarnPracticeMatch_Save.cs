/*
 * Stores a DanceBarnPracticeMatch as plain ints. Save casts the npc enum to int and Load casts it
 * back to NPCName, so the saved number follows NPCName's underlying values. The day, time and barn
 * index are copied unchanged.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class DanceBarnPracticeMatch_Save  : SaveyDavey 
	{
		public int npc;
		public int untilDay;
		public int untilTime;
		public int barnIndex;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			DanceBarnPracticeMatch src = source as DanceBarnPracticeMatch;
			npc = (int)src.npc;
			untilDay = src.untilDay;
			untilTime = src.untilTime;
			barnIndex = src.barnIndex;
			src.savedIndex = SM().SaveThis(SD().listOfDanceBarnPracticeMatch, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			DanceBarnPracticeMatch dbpm = d as DanceBarnPracticeMatch;
			// If d is null or not a DanceBarnPracticeMatch, a new one is filled in the same way.
			if(dbpm == null)
				dbpm = new DanceBarnPracticeMatch();
			dbpm.npc = (NPCName)npc;
			dbpm.untilDay = untilDay;
			dbpm.untilTime = untilTime;
			dbpm.barnIndex = barnIndex;
			loaded = dbpm;
			isLoaded = true;
		} 
	}
}
