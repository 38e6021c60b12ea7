/*
 * Saves a HerdLog. Its ooblets and battleParticipants are stored as int arrays through
 * GetSavedObjects_FromArray, and Load rebuilds both from SD().listOfOobletStats. The scene is an
 * enum kept as an int, and the remaining fields are copied directly.
 */
using System;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class HerdLog_Save  : SaveyDavey 
	{
		public string herdName;
		public int[] ooblets;
		public bool defeated;
		public int sceneIExistIn;
		public int herdIndex;
		public int radiusGrp;
		public int battleSize;
		public int[] battleParticipants;
		
		public override void Save(SaveableClass source)
		{
			if(source.isSaved)
				return; 
			HerdLog src = source as HerdLog;
			herdName = src.herdName;
			ooblets = SM().GetSavedObjects_FromArray(src.ooblets);
			defeated = src.defeated;
			sceneIExistIn = (int)src.sceneIExistIn;
			herdIndex = src.herdIndex;
			radiusGrp = src.radiusGrp;
			battleSize = src.battleSize;
			battleParticipants = SM().GetSavedObjects_FromArray(src.battleParticipants);
			src.savedIndex = SM().SaveThis(SD().listOfHerdLog, this); 
			SM().LogSavedFile(source);
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			HerdLog hl = d as HerdLog;
			// If d is null or not a HerdLog, a new HerdLog is filled in the same way.
			if(hl == null)
				hl = new HerdLog();
			hl.herdName = herdName;
			hl.ooblets = SM().GetLoadedObjects_ToArray<OobletStats, OobletStats_Save>(ooblets, SD().listOfOobletStats);
			hl.defeated = defeated;
			// sceneIExistIn goes through its integer value, so the saved number stays tied to
			// SceneTag's values.
			hl.sceneIExistIn = (SceneTag)sceneIExistIn;
			hl.herdIndex = herdIndex;
			hl.radiusGrp = radiusGrp;
			hl.battleSize = battleSize;
			// Both arrays resolve against the same list, so each saved int names a position in
			// listOfOobletStats.
			hl.battleParticipants = SM().GetLoadedObjects_ToArray<OobletStats, OobletStats_Save>(battleParticipants, SD().listOfOobletStats);
			loaded = hl;
			isLoaded = true;
		} 
	}
}
