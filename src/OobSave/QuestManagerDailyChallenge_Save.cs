/*
 * Converts a QuestManager.DailyChallenge to a serializable record and back. Save turns the
 * template into a reference string and the quest into an int key into listOfQuestStatus, then
 * registers this record. Load rebuilds the challenge by resolving both through LoadRef and
 * GetLoadedObject.
 */
using System;
namespace OobSave
{
	[Serializable]
	public class QuestManagerDailyChallenge_Save : SaveyDavey
	{
		public string template;
		public int quest;
		public int difficulty;
		public bool totallyComplete;
		public override void Save(SaveableClass source)
		{
			// An already-saved source leaves this record unfilled and out of the list.
			if (source.isSaved)
			{
				return;
			}
			QuestManager.DailyChallenge dailyChallenge = source as QuestManager.DailyChallenge;
			template = GetRef(dailyChallenge.template);
			// The int comes from GetSaved; Load hands it back to GetLoadedObject with
			// listOfQuestStatus to recover the same QuestStatus.
			quest = SaveyDavey.SM().GetSaved(dailyChallenge.quest);
			difficulty = dailyChallenge.difficulty;
			totallyComplete = dailyChallenge.totallyComplete;
			// The value returned by SaveThis is kept on the live challenge as its savedIndex.
			dailyChallenge.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfQuestManagerDailyChallenge, this);
			SaveyDavey.SM().LogSavedFile(source);
		}
		public override void Load(SaveableClass d = null)
		{
			// Later calls do nothing, and loaded keeps the object built by the first call.
			if (!isLoaded)
			{
				QuestManager.DailyChallenge dailyChallenge = d as QuestManager.DailyChallenge;
				if (dailyChallenge == null)
				{
					dailyChallenge = new QuestManager.DailyChallenge();
				}
				dailyChallenge.template = (DailyChallengeTemplate)LoadRef(template);
				dailyChallenge.quest = SaveyDavey.SM().GetLoadedObject<QuestStatus, QuestStatus_Save>(quest, SaveyDavey.SD().listOfQuestStatus);
				dailyChallenge.difficulty = difficulty;
				dailyChallenge.totallyComplete = totallyComplete;
				loaded = dailyChallenge;
				isLoaded = true;
			}
		}
	}
}
