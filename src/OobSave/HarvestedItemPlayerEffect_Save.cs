/*
 * Copies a HarvestedItem.PlayerEffect's value and duration into this record and keeps the index
 * SaveThis returns on the source. Load writes both into the given effect or into a new one.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class HarvestedItemPlayerEffect_Save  : SaveyDavey 
	{
		public float value;
		public int duration;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			HarvestedItem.PlayerEffect src = source as HarvestedItem.PlayerEffect;
			value = src.value;
			duration = src.duration;
			src.savedIndex = SM().SaveThis(SD().listOfHarvestedItemPlayerEffect, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			HarvestedItem.PlayerEffect pe = d as HarvestedItem.PlayerEffect;
			if(pe == null)
				pe = new HarvestedItem.PlayerEffect();
			pe.value = value;
			pe.duration = duration;
			loaded = pe;
			isLoaded = true;
		} 
	}
}
