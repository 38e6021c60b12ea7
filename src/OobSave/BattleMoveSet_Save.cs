/*
 * Round-trips a BattleMoveSet by storing its SetMove entries as an int array and rebuilding them
 * from SD().listOfBattleMoveSetSetMove. Each entry is therefore handled by
 * BattleMoveSetSetMove_Save.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class BattleMoveSet_Save  : SaveyDavey 
	{
		public int[] moves;
		public string notes;
		public int numberOfUpgradesDone;
		public string name;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			BattleMoveSet src = source as BattleMoveSet;
			moves = SM().GetSavedObjects_FromArray(src.moves);
			notes = src.notes;
			numberOfUpgradesDone = src.numberOfUpgradesDone;
			name = src.name;
			src.savedIndex = SM().SaveThis(SD().listOfBattleMoveSet, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			BattleMoveSet bms = d as BattleMoveSet;
			if(bms == null)
			{
				// A ScriptableObject has to come from CreateInstance rather than new. The name is
				// set here and again below.
				bms = ScriptableObject.CreateInstance<BattleMoveSet>();
				bms.name = name;
			}
			bms.moves = SM().GetLoadedObjects_ToArray<BattleMoveSet.SetMove, BattleMoveSetSetMove_Save>(moves, SD().listOfBattleMoveSetSetMove);
			bms.notes = notes;
			bms.numberOfUpgradesDone = numberOfUpgradesDone;
			bms.name = name;
			loaded = bms;
			isLoaded = true;
		} 
	}
}
