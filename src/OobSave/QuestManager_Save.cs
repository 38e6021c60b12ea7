/*
 * Converts the QuestManager to a serializable record and back. Quest lists, daily challenges and
 * the wildlands challenge become int keys into their shared save lists. Most event-chain states
 * are stored as ints, though three keep their enum types. Load fills a given manager, or a new
 * GameObject's QuestManager, and then calls OnLoad. Both directions catch and log exceptions at
 * several levels and never rethrow, so a failure yields a partly filled record or manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace OobSave
{
	[Serializable]
	public class QuestManager_Save : SaveyDavey
	{
		public int[] quests;
		public int[] initializedQuests;
		public string[] customQuestEventLog;
		public bool[] halloweenDialogues;
		public int portforward_state;
		public EventChain_NewIntroA.EventState newIntroA_state;
		public EventChain_NewIntroB.EventState newIntroB_state;
		public int newIntroC_state;
		public int newIntroD_state;
		public int mamoonia_state;
		public int nullwhere_state;
		public int cola_A_state;
		public int cola_B_state;
		public EventChain_Cola_C.EventState cola_C_state;
		public int cola_D_state;
		public int townProjects_state;
		public float paxDemo_timer;
		public int[] paxDemo_talkedTo;
		public bool[] eventChain_customBools;
		public int[] dailyChallenges;
		public int wildlandsChallenge;
		public int lastColor;
		public override void Save(SaveableClass source)
		{
			// Only this check is guarded here. If it throws, for example on a null source, the
			// error is logged and execution still enters the main block below.
			try
			{
				if (source.isSaved)
				{
					return;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Save error (source): " + ex);
			}
			try
			{
				QuestManager questManager = source as QuestManager;
				// Each list becomes an int array of saved keys. Load turns them back through
				// listOfQuestStatus.
				quests = SaveyDavey.SM().GetSavedObjects_FromList(questManager.quests);
				initializedQuests = SaveyDavey.SM().GetSavedObjects_FromList(questManager.initializedQuests);
				// A null log stays null rather than becoming an empty array. Load then skips it
				// and leaves the target manager's existing log untouched.
				customQuestEventLog = ((questManager.customQuestEventLog == null) ? null : questManager.customQuestEventLog.ToArray());
				// Arrays are assigned by reference, so this record and the manager share the same
				// bool array. The same holds for eventChain_customBools.
				halloweenDialogues = questManager.halloweenDialogues;
				// Enum states are cast to int for storage. Load casts them back to the matching
				// EventChain enum type.
				portforward_state = (int)questManager.portforward_state;
				// newIntroA, newIntroB and cola_C are stored with their own enum types, so no cast
				// is needed either way.
				newIntroA_state = questManager.newIntroA_state;
				newIntroB_state = questManager.newIntroB_state;
				newIntroC_state = (int)questManager.newIntroC_state;
				newIntroD_state = (int)questManager.newIntroD_state;
				mamoonia_state = (int)questManager.mamoonia_state;
				nullwhere_state = (int)questManager.nullwhere_state;
				cola_A_state = (int)questManager.cola_A_state;
				cola_B_state = (int)questManager.cola_B_state;
				cola_C_state = questManager.cola_C_state;
				cola_D_state = (int)questManager.cola_D_state;
				townProjects_state = (int)questManager.townProjects_state;
				paxDemo_timer = questManager.paxDemo_timer;
				// A null list becomes an empty array. A list of three NPCNames becomes int[3],
				// filled by the loop below.
				paxDemo_talkedTo = ((questManager.paxDemo_talkedTo != null) ? new int[questManager.paxDemo_talkedTo.Count] : new int[0]);
				for (int i = 0; i < paxDemo_talkedTo.Length; i++)
				{
					paxDemo_talkedTo[i] = (int)questManager.paxDemo_talkedTo[i];
				}
				eventChain_customBools = questManager.eventChain_customBools;
				dailyChallenges = SaveyDavey.SM().GetSavedObjects_FromArray(questManager.dailyChallenges);
				wildlandsChallenge = SaveyDavey.SM().GetSaved(questManager.wildlandsChallenge);
				lastColor = questManager.lastColor;
				// Registration has its own guard, so a failure here logs "Save error (end)" and
				// this record keeps all the fields filled above.
				try
				{
					questManager.savedIndex = SaveyDavey.SM().SaveThis(SaveyDavey.SD().listOfQuestManager, this);
					SaveyDavey.SM().LogSavedFile(source);
				}
				catch (Exception ex2)
				{
					Debug.LogError("Save error (end): " + ex2);
				}
			}
			catch (Exception ex3)
			{
				Debug.LogError("Save error: " + ex3);
			}
		}
		public override void Load(SaveableClass d = null)
		{
			// Once loaded, later calls return at once.
			if (isLoaded)
			{
				return;
			}
			try
			{
				QuestManager questManager = d as QuestManager;
				if (questManager == null)
				{
					// With no target manager, a new scene GameObject is created to host the
					// QuestManager component.
					questManager = new GameObject().AddComponent<QuestManager>();
				}
				// If an assignment throws, earlier fields stay set and later ones keep their old
				// values, yet the block below still marks the record loaded and calls OnLoad.
				try
				{
					questManager.quests = SaveyDavey.SM().GetLoadedObjects_ToList<QuestStatus, QuestStatus_Save>(quests, SaveyDavey.SD().listOfQuestStatus);
					questManager.initializedQuests = SaveyDavey.SM().GetLoadedObjects_ToList<QuestStatus, QuestStatus_Save>(initializedQuests, SaveyDavey.SD().listOfQuestStatus);
					if (customQuestEventLog != null)
					{
						questManager.customQuestEventLog = new List<string>();
						for (int i = 0; i < customQuestEventLog.Length; i++)
						{
							questManager.customQuestEventLog.Add(customQuestEventLog[i]);
						}
					}
					questManager.halloweenDialogues = halloweenDialogues;
					questManager.portforward_state = (EventChain_PortForward_New.EventState)portforward_state;
					questManager.newIntroA_state = newIntroA_state;
					questManager.newIntroB_state = newIntroB_state;
					questManager.newIntroC_state = (EventChain_NewIntroC.EventState)newIntroC_state;
					questManager.newIntroD_state = (EventChain_NewIntroD.EventState)newIntroD_state;
					questManager.mamoonia_state = (EventChain_Mamoonia.EventState)mamoonia_state;
					questManager.nullwhere_state = (EventChain_NullwhereTrail3.EventState)nullwhere_state;
					questManager.cola_A_state = (EventChain_Cola_A.EventState)cola_A_state;
					questManager.cola_B_state = (EventChain_Cola_B.EventState)cola_B_state;
					questManager.cola_C_state = cola_C_state;
					questManager.cola_D_state = (EventChain_Cola_D.EventState)cola_D_state;
					questManager.townProjects_state = (EventChain_TownProjects.EventState)townProjects_state;
					questManager.paxDemo_timer = paxDemo_timer;
					// Unlike customQuestEventLog, this list is always replaced. It ends up empty
					// when the saved array is null.
					questManager.paxDemo_talkedTo = new List<NPCName>();
					int num = 0;
					while (num < ((paxDemo_talkedTo != null) ? paxDemo_talkedTo.Length : 0))
					{
						questManager.paxDemo_talkedTo.Add((NPCName)paxDemo_talkedTo[num]);
						num++;
					}
					questManager.eventChain_customBools = eventChain_customBools;
					questManager.dailyChallenges = SaveyDavey.SM().GetLoadedObjects_ToArray<QuestManager.DailyChallenge, QuestManagerDailyChallenge_Save>(dailyChallenges, SaveyDavey.SD().listOfQuestManagerDailyChallenge);
					questManager.wildlandsChallenge = SaveyDavey.SM().GetLoadedObject<WildlandsChallenge, WildlandsChallenge_Save>(wildlandsChallenge, SaveyDavey.SD().listOfWildlandsChallenge);
					questManager.lastColor = lastColor;
				}
				catch (Exception ex)
				{
					Debug.LogError("Load error (2): " + ex);
				}
				try
				{
					// The record is marked loaded before OnLoad runs. If OnLoad throws, later Load
					// calls still return early with this manager.
					loaded = questManager;
					isLoaded = true;
					questManager.OnLoad();
				}
				catch (Exception ex2)
				{
					Debug.LogError("Load error (3): " + ex2);
				}
			}
			catch (Exception ex3)
			{
				Debug.LogError("Load error (1): " + ex3);
			}
		}
	}
}
