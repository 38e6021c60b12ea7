/*
 * Converts a ReactionaryDialogueLog to a serializable record and back. The enum lists for ooblet
 * species and reaction types become int arrays, and the commented-on items become reference
 * strings. Load always rebuilds every list fresh.
 */
using System;
namespace OobSave
{
	[Serializable]
	public class ReactionaryDialogueLog_Save : SaveyDavey
	{
		public int[] commentedOn_oobletSpecies;
		public string[] commentedOn_items;
		public int[] reactionsToday;
		public override void Save(SaveableClass source)
		{
			if (source.isSaved)
			{
				return;
			}
			ReactionaryDialogueLog reactionaryDialogueLog = source as ReactionaryDialogueLog;
			// A null list is saved as an empty array, so Load later yields an empty list rather
			// than null.
			commentedOn_oobletSpecies = ((reactionaryDialogueLog.commentedOn_oobletSpecies == null) ? new int[0] : new int[reactionaryDialogueLog.commentedOn_oobletSpecies.Count]);
			for (int i = 0; i < commentedOn_oobletSpecies.Length; i++)
			{
				// Each OobletSpecies value is stored as its int. Load casts it back in the same
				// order.
				commentedOn_oobletSpecies[i] = (int)reactionaryDialogueLog.commentedOn_oobletSpecies[i];
			}
			// Items are written as reference strings. Load restores them with LoadRefs_ToList as
			// CollectableItem.
			commentedOn_items = this.GetRefs_FromList(reactionaryDialogueLog.commentedOn_items);
			reactionsToday = ((reactionaryDialogueLog.reactionsToday == null) ? new int[0] : new int[reactionaryDialogueLog.reactionsToday.Count]);
			for (int j = 0; j < reactionsToday.Length; j++)
			{
				reactionsToday[j] = (int)reactionaryDialogueLog.reactionsToday[j];
			}
			reactionaryDialogueLog.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfReactionaryDialogueLog, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
			{
				return;
			}
			ReactionaryDialogueLog reactionaryDialogueLog = d as ReactionaryDialogueLog;
			if (reactionaryDialogueLog == null)
			{
				reactionaryDialogueLog = new ReactionaryDialogueLog();
			}
			// The target's list is always replaced, even when the target was passed in.
			reactionaryDialogueLog.commentedOn_oobletSpecies = new System.Collections.Generic.List<OobletSpecies>();
			int num = 0;
			// A null array gives a bound of zero, so nothing is added.
			while (num < ((commentedOn_oobletSpecies == null) ? 0 : commentedOn_oobletSpecies.Length))
			{
				reactionaryDialogueLog.commentedOn_oobletSpecies.Add((OobletSpecies)commentedOn_oobletSpecies[num]);
				num++;
			}
			reactionaryDialogueLog.commentedOn_items = this.LoadRefs_ToList<CollectableItem>(commentedOn_items);
			reactionaryDialogueLog.reactionsToday = new System.Collections.Generic.List<DialogueCollection.ReactionType>();
			int num2 = 0;
			while (num2 < ((reactionsToday == null) ? 0 : reactionsToday.Length))
			{
				reactionaryDialogueLog.reactionsToday.Add((DialogueCollection.ReactionType)reactionsToday[num2]);
				num2++;
			}
			loaded = reactionaryDialogueLog;
			isLoaded = true;
		}
	}
}
