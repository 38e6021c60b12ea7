/*
 * Keeps the running quests, the quests that are set up but not yet begun, a log of custom quest
 * events, the event-chain states and up to three daily challenges, and saves them through
 * SaveableClass. A lazy singleton accessor finds or creates the one manager and keeps it across
 * scene loads. InitiateQuest clones a template and either parks it in initializedQuests or starts
 * it at once through AddQuest, which begins the quest and gives it a rotating colour.
 * CompleteQuest and EndQuest remove quests and refresh the HUD. Update and Tick pass on to every
 * running quest. Coroutines hold back rewards, friendship gains and messages until popups and
 * modals close or the game is back in its normal state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using OobSave;
using System.Linq;
using static EventChain_NullwhereTrail3;

public class QuestManager : MonoBehaviour, SaveableClass
{
    public static QuestManager instance;
    /// <summary>
    /// Looks for a manager in the scene first; only when none exists is a new GameObject created,
    /// named after the type, initialised and made persistent.
    /// </summary>
    public static QuestManager I()
    {
        if (!instance) instance = FindObjectOfType<QuestManager>();
        if (!instance)
        {
            instance = new GameObject().AddComponent<QuestManager>();
            instance.gameObject.name = instance.GetType().ToString();
            instance.Init();
            instance.SingletonBehaviour();
        }

        return instance;
    }
    void SingletonBehaviour()
    {
        DontDestroyOnLoad(gameObject);

        // If another manager already exists, this new object destroys itself so only one remains.
        if (FindObjectsOfType<QuestManager>().Length != 1)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Quests currently running; Update, Tick and the lookup methods walk this list.
    /// </summary>
    public List<QuestStatus> quests;

    /// <summary>
    /// Quests cloned by InitiateQuest but not yet begun; they move into quests when InitiateQuest
    /// is called again with beginQuestRightNow, and lookups by data also search here.
    /// </summary>
    public List<QuestStatus> initializedQuests;

    /// <summary>
    /// Holds one lower-cased entry per LogCustomQuestEvent call, so repeats add up in
    /// CustomEventOccured_Quantity.
    /// </summary>
    public List<string> customQuestEventLog;



    public bool[] halloweenDialogues;

    public EventChain_PortForward_New.EventState portforward_state;



    public EventChain_NewIntroA.EventState newIntroA_state;
    public EventChain_NewIntroB.EventState newIntroB_state;
    public EventChain_NewIntroC.EventState newIntroC_state;
    public EventChain_NewIntroD.EventState newIntroD_state;
    public EventChain_Mamoonia.EventState mamoonia_state;

    public EventChain_NullwhereTrail3.EventState nullwhere_state;

    public EventChain_Cola_A.EventState cola_A_state;
    public EventChain_Cola_B.EventState cola_B_state;
    public EventChain_Cola_C.EventState cola_C_state;
    public EventChain_Cola_D.EventState cola_D_state;

    public EventChain_TownProjects.EventState townProjects_state;

    public float paxDemo_timer;

    public List<NPCName> paxDemo_talkedTo;

    public bool[] eventChain_customBools;

    public DailyChallenge[] dailyChallenges;

    public WildlandsChallenge wildlandsChallenge;

    /// <summary>
    /// True only when the challenge array exists and holds at least one entry; it reads through I()
    /// rather than through this instance.
    /// </summary>
    internal bool HasDailyChallenges()
    {
        return I().dailyChallenges != null && I().dailyChallenges.Length > 0;
    }

    [Serializable]
    public class DailyChallenge : SaveableClass
    {

        public DailyChallengeTemplate template;
        public QuestStatus quest;
        public int difficulty;
        public bool totallyComplete;
        internal int NumberTarget()
        {
            // Finds where this challenge's difficulty sits in the template's difficulty list and
            // returns the count at that position in numberOfTimes, or -1 if the difficulty is not
            // listed. Example: difficulties [1,3], counts [4,9] and difficulty 3 give 9.
            int index = template.difficulty.IndexOf(difficulty);

            if (index != -1)
            {
                return template.numberOfTimes[index];
            }
            return -1;
        }

        internal int NumberDone()
        {
            // Progress comes from the first subquest, the only one DailyChallengeAutoGenerate
            // creates; it is 0 while no quest is attached.
            if (quest == null) return 0;

            return quest.SubQuests()[0].FulfilledAmt(quest.subquestStatuses[0]);
        }

        
        public Reward GetReward()
        {
            // The reward is always the zowie item, in a quantity set by the difficulty.
            Reward r = new Reward();

            r.rewardType = Reward.RewardType.item;
            r.quantity = Zowies();
            r.item = ItemLibrary.Get().zowie;

            return r;
        }

        public int Zowies()
        {
            // Difficulty 1, 2 and 3 map to 5, 10 and 20; only those three values index the table.
            return new int[3] { 5, 10, 20 }[difficulty - 1];
        }

        public int savedIndex
        {
            get; set;
        }

        
        public bool isSaved { get; set; }

        public void Save()
        {
            new QuestManagerDailyChallenge_Save().Save(this);
        }

        public void TotallyComplete()
        {
            this.totallyComplete = true;
        }
    }
    

    /// <summary>
    /// Counter behind AddQuest's colours; it keeps growing and is wrapped by the palette length
    /// when used.
    /// </summary>
    public int lastColor;
    /// <summary>
    /// Only fills in lists that are missing; I() calls it when it creates the manager.
    /// </summary>
    void Init()
    {
        if (quests == null)
        {
            quests = new List<QuestStatus>();
        }

        if (customQuestEventLog == null)
        {
            customQuestEventLog = new List<string>();
        }

    }

    public void OnLoad()
    {


        // Drops quests whose data is missing and clubhouse quests that WorldManager no longer
        // lists as current. Removal waits for a second loop so the first loop's indices stay
        // valid.
        List<QuestStatus> toRemove = new List<QuestStatus>();
        for (int i = 0; i < quests.Count; i++)
        {

            if (quests[i].questData == null)
            {
                toRemove.Add(quests[i]);
                Debug.LogError("quest data is missing from quest " + i);
                continue;
            }
            //if it's a clubhouse quest, its LD should match the known name or we drop it
            if (quests[i].questData.IsClubhouseQuest() &&
                !WorldManager.I().currentClubhouseQuests.ArrayContains(quests[i]))
            {
                toRemove.Add(quests[i]);
            }
        }

        for (int i = 0; i < toRemove.Count; i++)
        {
            quests.Remove(toRemove[i]);
        }

    }

    public void CompleteQuest(QuestStatus q)
    {
        if (!quests.Contains(q))
        {
            Debug.LogError("quest isn't even running");
            return;
        }

        if (q == null)
        {
            Debug.LogError("passed null quest");
            return;
        }

        // The clubhouse and tag handling runs, and any daily challenge reward is scheduled, before
        // EndQuest removes the quest; Complete is called last, on the quest that is already
        // removed.
        if (q.questData.IsClubhouseQuest())
        {
            WorldManager.I().EndClubhouseQuest(q);
        }
        

        q.questData.OnComplete_QuestTagBehaviour();

        if (q.questData.IsDailyChallenge())
        {


            Debug.Log("daily challenge ended");
            EndDailyChallenge(q);
            UI_GameHUD.TryToRefreshQuestHUD();
        }


        EndQuest(q);

        q.Complete();
    }
    public void CompleteQuest(QuestData qd)
    {
        // The lookup can also return a quest from initializedQuests, and such a quest does not
        // pass the running-list check in the overload above.
        CompleteQuest(GetQuestByData(qd));
    }

    public List<QuestStatus> GetQuestsAssignedToNPC(NPCName npc)
    {
        List<QuestStatus> toReturn = new List<QuestStatus>();
        // A null quests list gives an empty result.
        for (int i = 0; i < (quests == null ? 0 : quests.Count); i++)
        {
            if (quests[i].npc == npc)
            {
                toReturn.Add(quests[i]);
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Removes the quest from both lists and refreshes the HUD; with canceled true the quest's own
    /// cancel handling also runs.
    /// </summary>
    public void EndQuest(QuestStatus q,bool canceled = false)
    {

        quests.Remove(q);
        if (initializedQuests != null) initializedQuests.Remove(q);

        if (canceled)
        {
            q.Canceled();
        }
        UI_GameHUD.TryToRefreshQuestHUD();

    }

    public void DailyoQuestDone(NPCName n, QuestData qd, bool canceled = false)
    {
        // Canceled daily quests earn no friendship, but the quest's UUID is added to the NPC's
        // story progress either way.
        if (!canceled)
        {

            
            StartCoroutine(FriendshipEarnOnceReady(n));
        }

        NPCStatus.Get(n).storyProgress.Add(qd.referenceUUID);

    }

    /// <summary>
    /// Waits while a reward popup exists and then while any modal is open, then grants 40
    /// friendship and marks the NPC's daily quest done for today.
    /// </summary>
    IEnumerator FriendshipEarnOnceReady(NPCName npc)
    {

        while (UI_JunkGet_Simple.instance != null)
        {
            yield return null;
        }

        while (UIManager.I().modalOpen) yield return null;


        NPCStatus.Get(npc).FriendshipEarn(40);
        NPCStatus.Get(npc).dailyoDoneToday = true;
    }

    public QuestStatus AddQuest(QuestStatus q)
    {
        if (quests == null) quests = new List<QuestStatus>();
        quests.Add(q);

        // The quest is begun and gets its description before its colour. Colours cycle: with 4
        // palette entries and lastColor 5 the quest gets colour 1.
        q.Begin();
        q.SetDesc();

        q.color = lastColor % QuestLibrary.Get().questColours.Length;
        lastColor++;

        // A new task alert appears only for quests that are neither fancy-HUD quests nor daily
        // challenges.
        if (q.questData.hudType != QuestData.HUDType.fancy && !q.questData.IsDailyChallenge())
        {
            UI_QueuedAlert.NewAlert_B("New task: " + GraphicsLibrary.Get().HighlightRichText_Yellow(q.QuestDescription()));
        }
        
        

        UI_GameHUD.TryToRefreshQuestHUD();
        UI_QuestHUD.TryRefreshQUestHUD();


        return q;
    }

    void KapowWhenReady(string questName)
    {
        StartCoroutine(KapowWhenRady_Routine(questName));
    }
    IEnumerator KapowWhenRady_Routine(string questName)
    {

        // Waits for the normal game state plus one second, then shows the two kapow texts.
        while (!GameManager.I().InNormalState())
        {
            yield return null;
        }

        yield return new WaitForSeconds(1);

        UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition("new quest:", GraphicsLibrary.Get().questKapow1, GraphicsLibrary.Get().questKapow1Deets);
        UIManager.I().GetPanel<UI_KapowText>().Go_ScreenPosition(questName, GraphicsLibrary.Get().questKapow1, GraphicsLibrary.Get().questKapow1Deets);
    }

    public bool QuestIsFulfilled(string questRefID)
    {
        QuestStatus q = GetQuestByRefID(questRefID);
        // A ref ID that matches no running quest counts as not fulfilled.
        if (q == null)
        {
            return false;
        }
        else
        {
            return q.AllSubQuestsDone();
        }


    }

    public QuestStatus GetQuestByRefID(string questRefID)
    {
        // Returns the first running quest with this ref ID; initialised quests are not searched.
        for(int i = 0;i < quests.Count;i++)
        {
            if (quests[i].quest_refID == questRefID)
            {
                return quests[i];
            }
        }

        return null;
    }

    public QuestStatus GetQuestByData(QuestData dat)
    {

        // Running quests are searched first, so a running match wins over one in
        // initializedQuests.
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i].questData == dat)
            {
                return quests[i];
            }
        }

        for (int i = 0; i < (initializedQuests == null ? 0 : initializedQuests.Count); i++)
        {
            if (initializedQuests[i].questData == dat)
            {
                return initializedQuests[i];
            }
        }

        return null;
    }
    public QuestStatus GetQuestByDataGUID(string guid)
    {
        Debug.Log("did look for that quest!! CAN I FIND IT?");
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i].questData.referenceUUID == guid)
            {
                Debug.Log("did find it");

                return quests[i];
            }
        }

        Debug.Log("didn't find it");
        return null;
    }

    public List<QuestStatus> GetHUDQuests(QuestData.HUDType type)
    {
        // Returns null, not an empty list, when no quest list exists.
        if (quests == null)
        {
            return null;
        }

        List<QuestStatus> toReturn = new List<QuestStatus>();

        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i].questData.hudType == type)
            {
                toReturn.Add(quests[i]);
            }
        }

        return toReturn;


    }

    public QuestStatus GetFancyHUDQuest()
    {
        if (quests == null)
        {
            return null;
        }


        // Returns the first fancy-HUD quest that either has the default scene tag, meaning any
        // scene, or is tied to the current scene.
        for (int i = 0; i < quests.Count; i++)
        {
            if (quests[i].questData.hudType == QuestData.HUDType.fancy)
            {
                if(quests[i].questData.fancyHUD_ifApplicable == default(SceneTag))
                {
                    return quests[i];
                }

                if(GameManager.I().WhatSceneAreWeIn() == quests[i].questData.fancyHUD_ifApplicable)
                {
                    return quests[i];
                }
            }
        }

        return null;
    }

    public void SendMessageFromQuest(GameObject go, string method, string parameter)
    {
        // The message is held back until the game is back in the normal state.
        StartCoroutine(SendMessageFromQuest_R(go, method, parameter));
    }




    public static void Static_DebugGUI()
    {
        // Draws the debug GUI for every manager found, or a note when there is none.
        QuestManager[] all = FindObjectsOfType<QuestManager>();

        if (all == null || all.Length == 0)
        {
            GUILayout.Box("no instance of this class exists yet");
            return;
        }
        else
        {
            foreach (QuestManager i in all)
            {
                i.Instance_DebugGUI();
            }
        }
    }
    public void Instance_DebugGUI()
    {
        if (GUILayout.Button("testCustomRequirement1"))
        {
            LogCustomQuestEvent("testCustomRequirement1");
        }

        if (GUILayout.Button("daily challenges"))
        {
            DailyChallengeTemplate overrideTemplate = null;

            // Rerolls the daily challenges with no forced template, then refreshes the challenge
            // section if one is found.
            BeginDailyChallenges(overrideTemplate);


            UI_DailyChallengesSection ui = FindObjectOfType<UI_DailyChallengesSection>();
            if(ui != null)
            {
                ui.Refresh();
            }
        }
    }

    IEnumerator SendMessageFromQuest_R(GameObject go, string method, string parameter)
    {
        while (GameManager.I().currentState != GameManager.GameState.normal)
        {
            yield return null;
        }

        // With DontRequireReceiver, a target that has no such method is ignored.
        go.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);

    }

    QuestStatus QuestFromInitList(QuestData quest)
    {
        for (int i = 0; i < (initializedQuests == null ? 0 : initializedQuests.Count); i++)
        {
            if (initializedQuests[i].questData == quest)
            {
                return initializedQuests[i];
            }
        }
        return null;
    }

    public QuestStatus InitiateQuest(NPCName toWhom, QuestStatus quest, bool beginQuestRightNow = false)
    {
        
        // Reuses a clone already parked for this quest data; otherwise a fresh copy is made so the
        // template itself is not changed. The NPC is set on the clone in both cases.
        QuestStatus qs = QuestFromInitList(quest.questData);


        bool questIsInList = false;
        if (qs == null)
        {
            qs = Instantiate(quest);
        }
        else
        {
            questIsInList = true;
        }

        qs.npc = toWhom;



        
        

        // Starting now takes any parked copy out of initializedQuests and runs it through
        // AddQuest; otherwise a new clone is parked, and a second init of a parked quest only logs
        // an error.
        if (beginQuestRightNow)
        {
            if (questIsInList)
                initializedQuests.Remove(qs);

          


                AddQuest(qs);
        }
        else
        {

            if (!questIsInList)
            {
                if (initializedQuests == null) initializedQuests = new List<QuestStatus>();
                initializedQuests.Add(qs);
            }
            else
            {
                Debug.LogError("you're trying to init the same quest twice...");
            }


        }

        UI_GameHUD.TryToRefreshQuestHUD();


        // Clubhouse quests are logged with WorldManager whether they were started or parked.
        if (qs.questData.IsClubhouseQuest())
        {
            WorldManager.I().LogClubhouseQuest(qs);
        }


        return qs;
    }








    // Update is called once per frame
    void Update()
    {

        if (quests == null)
        {
            return;
        }

        // Each running quest gets its per-frame update.
        for (int i = 0; i < quests.Count; i++)
        {
            quests[i].Update();
        }

    }

    bool Custom_AllCansRecycled()
    {
        int numInScene = Stats.Statistics.I().CountMysteryCansInScene(SceneTag.newBadgetown_whitebox);
        int numCans = InventoryManager.PlayerInv().NumberOfThisItem(ItemLibrary.Get().trash as CollectableItem);
        int numDone = Stats.Statistics.I().GetCountOfAction(Stats.ActionType.reconstitootedACan);

        // True only when the given scene has no mystery cans, the player carries no trash and more
        // than 10 cans have been reconstituted. Example: 0 in the scene, 0 carried and 10 done
        // gives false; 11 done gives true.
        if(numInScene == 0 && numDone > 10 && numCans == 0)
        {
            return true;
        }
        return false;

    }

    public bool CustomEventOccured(string req)
    {
        // This one name is checked against live game stats, not against the log.
        if(req == "AllCansRecycled")
        {
            bool tempBool = Custom_AllCansRecycled();

            if (tempBool) Debug.Log("returning true!!");
            return tempBool;
        }
        if (customQuestEventLog == null)
        {
            return false;
        }
        else
        {
            // The log holds lower-case names and only the log side is lowered here, so req must
            // already be lower case to match; the quantity method lowers both sides.
            return customQuestEventLog.Contains(req.ToLower());

        }
    }

    public int CustomEventOccured_Quantity(string req)
    {
        if (customQuestEventLog == null)
        {
            return 0;
        }
        else
        {
            int ret = 0;

            for (int i = 0; i < customQuestEventLog.Count; i++)
            {
                if (customQuestEventLog[i].ToLower() == req.ToLower())
                {
                    ret++;

                }
            }

            return ret;
        }
    }

    public void LogCustomQuestEvent(string eve)
    {
        if (customQuestEventLog == null)
        {
            customQuestEventLog = new List<string>();
        }
        customQuestEventLog.Add(eve.ToLower());
    }





    //this just handles like sending broadcasts off to things and any per-10-mins type stuff yknow
    public void Tick()
    {
        int time = GameManager.I().timeOfDayInTicks;


        //check all the quests -> broadcast anything that needs to be broadcasted
        //also this conveniently tells me what the sequence of events triggerd by ticks will be

        if(quests == null)
        {
            return;
        }
        if(quests.Count == 0)
        {
            return;
        }

        // A snapshot copy is iterated, so quests that add or remove quests during their broadcast
        // or Tick do not disturb the loop.
        QuestStatus[] cur = quests.ToArray();

        for(int i = 0;i < cur.Length;i++)
        {
            // Each quest gets its onTick broadcast first, then its own Tick.
            cur[i].DoBroadcastMethod(cur[i].questData.broadcastMethod_onTick, "");

            cur[i].Tick();
        }
    }

    public void BeginDailyChallenges(DailyChallengeTemplate overrideTemplate = null)
    {
        //delete all current daily challenge quests
        List<QuestStatus> cleared = new List<QuestStatus>();
        // Keeps only non-daily quests, so all earlier daily challenge quests are dropped before
        // new ones are chosen.
        for (int i = 0; i < quests.Count; i++)
        {
            if (!quests[i].questData.IsDailyChallenge())
            {
                cleared.Add(quests[i]);
            }
        }

        quests = cleared;

        //choose 3 new dailys
        List<DailyChallengeTemplate> pool = new List<DailyChallengeTemplate>();
        //fill the pool
        for (int i = 0; i < QuestLibrary.Get().dailyChallengeTemplates.Length; i++)
        {
            // Each template is added likelyhoodFudge times, so its chance of being picked after
            // the shuffle grows with that number; a fudge of 0 leaves it out.
            for (int j = 0; j < QuestLibrary.Get().dailyChallengeTemplates[i].likelyhoodFudge; j++)
            {
                pool.Add(QuestLibrary.Get().dailyChallengeTemplates[i]);
            }
        }

        if(overrideTemplate != null)
        {
            // A forced template is added 500 times, so after the shuffle it is far more likely
            // than any other to come first.
            for(int i = 0;i < 500; i++)
            {
                pool.Add(overrideTemplate);
            }
        }

        List<DailyChallengeTemplate> next = new List<DailyChallengeTemplate>();

        //randomize
        HelperMonkey.RandomizeList(pool);
        //assign and also remove non-done, non-one-off, and already existing daily challs


        int numberOfChallenges = 3;
        // Slot i wants difficulty i+1. It takes the first shuffled template that is marked done,
        // lists that difficulty, meets its conditions and is not already chosen. Example: the
        // second slot wants difficulty 2.
        for (int i = 0; i < numberOfChallenges; i++)
        {
            int goingFor = i + 1;

           
            for (int j = 0; j < pool.Count; j++)
            {
                
                if (pool[j].todo2 == DailyChallengeTemplate.todot.done &&
                    pool[j].difficulty.Contains(goingFor) && pool[j].ConditionsMet() &&
                    !next.Contains(pool[j]))
                {
                    
                    Debug.Log("found");
                    next.Add(pool[j]);
                    break;
                }
            }

            // An unfilled slot gets null, so next[i] still belongs to slot i.
            if (next.Count < goingFor) next.Add(null);
        }

        //rebuild
        DailyChallenge[] replacements = new DailyChallenge[numberOfChallenges];

        for(int i = 0;i < replacements.Length; i++)
        {
            // If no template fitted a slot, next holds null there and the slot is skipped.
            if (next[i] == null) continue;
            replacements[i] = new DailyChallenge();
            replacements[i].template = next[i];
            replacements[i].difficulty = i + 1;
            // The required count comes from the template's numberOfTimes for this slot's
            // difficulty, so it must follow setting the template and difficulty.
            int important = replacements[i].NumberTarget();

            replacements[i].quest = DailyChallengeAutoGenerate(QuestLibrary.Get().dailyChallengeQuestTemplate, next[i], important);




            AddQuest(replacements[i].quest);
            
        }

        // Skipped slots are dropped, so the array can hold fewer than three challenges.
        dailyChallenges = replacements.Where(r => r != null).ToArray();
        

    }

    void EndDailyChallenge(QuestStatus q)
    {
        DailyChallenge dc = null;

        

        // Finds the challenge whose quest is this one, marks it complete and schedules its reward.
        for(int i = 0;i < dailyChallenges.Length; i++)
        {
            if (dailyChallenges[i].quest == q)
            {
                dc = dailyChallenges[i];
            }
        }

        dc.TotallyComplete();

        StartCoroutine(DailyChallengeRewardR(dc));

    }

    IEnumerator DailyChallengeRewardR(DailyChallenge dc)
    {
        // Waits for the normal state with no modal open, then one real-time second that game time
        // scaling does not affect, then checks again before showing the reward.
        while (!GameManager.I().InNormalState() || UIManager.I().modalOpen) {yield return null; }

        yield return new WaitForSecondsRealtime(1);

        while(!GameManager.I().InNormalState() || UIManager.I().modalOpen) { yield return null; }

        Reward r = dc.GetReward();

        UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(new Reward[] { r });
    }

    public QuestStatus QuestBoardAutoGenerate(QuestStatus template,CollectableItem[] wanted_itm,int[] wanted_amt)
    {
        // Clones the template and gives it one fetch subquest built from the matching item and
        // amount arrays.
        QuestStatus instance = Instantiate(template);
        instance.runtime_subQuests = new SubQuest[] { new SubQuest() };
        instance.runtime_subQuests[0].type = SubQuest.SubQuestType.fetchNew;
        instance.runtime_subQuests[0].itemGroup = new ItemLibrary.ItemAndAmountGroup();
        instance.runtime_subQuests[0].itemGroup.BuildFrom(wanted_itm, wanted_amt);
        instance.runtime_subQuests[0].customDescription = "";
        return instance;
    }

    public QuestStatus DailyChallengeAutoGenerate(QuestStatus template, DailyChallengeTemplate dtTemplate, int count)
    {
        // Clones the template and gives it one stat subquest that counts the template's action up
        // to count; actions aimed at a specific item, seed or NPC have that target filled in by
        // the template helpers.
        QuestStatus instance = Instantiate(template);
        instance.runtime_subQuests = new SubQuest[] { new SubQuest() };

        SubQuest s = instance.runtime_subQuests[0];
        s.type = SubQuest.SubQuestType.stat;
        s.statActionIfApplicable = dtTemplate.action;
        s.desiredNumber = count;
        s.customDescription = "";

        //handle specific fills n'at

        switch (s.statActionIfApplicable)
        {
            case Stats.ActionType.craftItem_specific:
                DailyChallengeTemplate.CustomizeSubquest_AnyCraftableItem(s);

                break;
            case Stats.ActionType.plantedSeed_specific:
                DailyChallengeTemplate.CustomizeSubquest_AnyPlantableSeed(s);
                break;

            case Stats.ActionType.talkedToNPC_specific:
                DailyChallengeTemplate.CustomizeSubquest_AnyBefriendableNPC(s);
                break;
            default:
                break;
        }


        return instance;
    }

    public void Save()
    {
        new QuestManager_Save().Save(this);
    }

    public bool HasInitQuest(NPCName npc)
    {
        // True if any parked quest not yet started belongs to this NPC.
        for (int i = 0; i < (initializedQuests == null ? 0 : initializedQuests.Count); i++)
        {
            if (initializedQuests[i].npc == npc)
            {
                return true;
            }
        }
        return false;
    }

    public int savedIndex
    {
        get; set;
    }
    public bool isSaved { get; set; }
}
