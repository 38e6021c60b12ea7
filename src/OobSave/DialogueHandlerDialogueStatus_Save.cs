/*
 * Saves a DialogueHandler.DialogueStatus by keeping its node number and turning its DialogueGroup
 * into a reference string with GetRef. Load reverses this with LoadRef.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class DialogueHandlerDialogueStatus_Save  : SaveyDavey 
	{
		public int node;
		public string dg;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			DialogueHandler.DialogueStatus src = source as DialogueHandler.DialogueStatus;
			node = src.node;
			dg = GetRef(src.dg);
			src.savedIndex = SM().SaveThis(SD().listOfDialogueHandlerDialogueStatus, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			DialogueHandler.DialogueStatus ds = d as DialogueHandler.DialogueStatus;
			if(ds == null)
				ds = new DialogueHandler.DialogueStatus();
			ds.node = node;
			// The explicit cast throws if LoadRef returns something that is not a DialogueGroup,
			// while a null result passes through.
			ds.dg = (DialogueGroup)LoadRef(dg);
			loaded = ds;
			isLoaded = true;
		} 
	}
}
