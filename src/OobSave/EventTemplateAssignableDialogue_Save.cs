/*
 * Saves an EventTemplate.AssignableDialogue. Its DialogueGroup goes through GetRef and comes back
 * through LoadRef.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class EventTemplateAssignableDialogue_Save  : SaveyDavey 
	{
		public string dg;
		public int whose;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			EventTemplate.AssignableDialogue src = source as EventTemplate.AssignableDialogue;
			dg = GetRef(src.dg);
			// whose is an NPCName that is kept as its integer value and cast back on Load, so the
			// record depends on the enum's numbering.
			whose = (int)src.whose;
			src.savedIndex = SM().SaveThis(SD().listOfEventTemplateAssignableDialogue, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			EventTemplate.AssignableDialogue ad = d as EventTemplate.AssignableDialogue;
			if(ad == null)
				ad = new EventTemplate.AssignableDialogue();
			ad.dg = (DialogueGroup)LoadRef(dg);
			ad.whose = (NPCName)whose;
			loaded = ad;
			isLoaded = true;
		} 
	}
}
