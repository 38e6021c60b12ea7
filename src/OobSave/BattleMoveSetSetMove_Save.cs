/*
 * Saves and restores a BattleMoveSet.SetMove. The move asset is stored as a string from GetRef and
 * comes back through LoadRef, cast to BattleMove_New, while the unlock flag and level are copied
 * as they are.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class BattleMoveSetSetMove_Save  : SaveyDavey 
	{
		public string moveObj;
		public bool hasBeenUnlocked;
		public int currentLevel;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			BattleMoveSet.SetMove src = source as BattleMoveSet.SetMove;
			moveObj = GetRef(src.moveObj);
			hasBeenUnlocked = src.hasBeenUnlocked;
			currentLevel = src.currentLevel;
			// The int arrays in BattleMoveSet_Save are resolved against this same list on load, so
			// each move is found by its position here.
			src.savedIndex = SM().SaveThis(SD().listOfBattleMoveSetSetMove, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			BattleMoveSet.SetMove sm = d as BattleMoveSet.SetMove;
			if(sm == null)
				sm = new BattleMoveSet.SetMove();
			sm.moveObj = (BattleMove_New)LoadRef(moveObj);
			sm.hasBeenUnlocked = hasBeenUnlocked;
			sm.currentLevel = currentLevel;
			loaded = sm;
			isLoaded = true;
		} 
	}
}
