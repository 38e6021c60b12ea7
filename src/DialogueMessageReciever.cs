/*
 * Carries out the instructions that dialogue nodes send as messages, through Unity's SendMessage,
 * on a single lazily created object. Msg records which DialogueGroup sent the node, so the quest
 * methods can later read its associated quest. Each message either runs at once or waits until the
 * game is back in its normal state. Most handlers wrap their work in DialogueYieldWhileRoutine.
 * That keeps the conversation paused while a panel, reward screen or cutscene runs, then advances
 * to the current NPC's next node. Handlers that act instantly leave advancing to Msg, which does
 * it unless the node asks to yield.
 */
using Badges;
using static StickerRewardLibrary;
using System.Collections;
using TownProjects;
using UnityEngine;

/// <summary>
/// Handler method names double as message names: a node's text must match a public method here, or
/// a method on another object when it is routed to an event chain.
/// </summary>
public class DialogueMessageReciever : MonoBehaviour
{
    /// <summary>
    /// Shared instance returned by I(); it is created on first request rather than placed in a
    /// scene.
    /// </summary>
    static DialogueMessageReciever instance;
    /// <summary>
    /// Set on every Msg call and read by the quest handlers, so those handlers only work after at
    /// least one message has arrived from a group with an associated quest.
    /// </summary>
    DialogueGroup sourceOfLastMessage;

    public static DialogueMessageReciever I()
    {
        if (instance == null)
        {
            instance = new GameObject("DialogueMessageReciever").AddComponent<DialogueMessageReciever>();
        }
        return instance;
    }



    /// <summary>
    /// Entry point per node: with msg_performWhenDialogueOver the dialogue advances right away and
    /// the message fires once the game returns to normal state. Otherwise the message fires now.
    /// Msg then advances the dialogue itself unless msg_yieldDialogue is set, in which case the
    /// handler must advance it, usually via DialogueYieldWhileRoutine.
    /// </summary>
    public void Msg(DialogueGroup.DialogueNode node, DialogueGroup source)
    {
        sourceOfLastMessage = source;

        if (node.msg_performWhenDialogueOver)
        {
            StartCoroutine(MsgWhenDialogueOver(node));
        }
        else
        {
            MsgNow(node);
            if (!node.msg_yieldDialogue)
                PerformNextNodeOfCurrentNPC();
        }


    }


    /// <summary>
    /// Resolves the receiver and method name, then calls SendMessage with the node's parameter
    /// string, or with no argument when the parameter is empty.
    /// </summary>
    public void MsgNow(DialogueGroup.DialogueNode node)
    {
        GameObject who = this.gameObject;
        string firstParam = node.text;
        string parameter = node.msg_parameter;
        // Event-chain nodes use "ObjectName.MethodName" text: for "Chain.Go",
        // GameObject.Find("Chain") receives "Go". Only the first two dot-separated parts are read,
        // and text without a dot makes index 1 throw.
        if (node.msg_sendToEventChain)
        {
            firstParam = node.text.Split(new char[] { '.' })[1];
            who = GameObject.Find(node.text.Split(new char[] { '.' })[0]);
        }

        if (node.msg_parameter == "")
        {
            who.SendMessage(firstParam);
        }
        else
        {
            who.SendMessage(firstParam, parameter);
        }

    }


    /// <summary>
    /// The next node is shown before waiting, so the conversation carries on and the message is
    /// sent only after dialogue ends.
    /// </summary>
    public IEnumerator MsgWhenDialogueOver(DialogueGroup.DialogueNode node)
    {
        PerformNextNodeOfCurrentNPC();

        yield return StartCoroutine(WhileDialogue());

        MsgNow(node);
        yield break;
    }


    /// <summary>
    /// With no scanner in the scene the dialogue simply moves on; otherwise the scan runs and the
    /// camera is restored to its pre-scan target and settings afterwards.
    /// </summary>
    public void BeginOobletScan()
    {
        OobletScanner returnTarget = FindObjectOfType<OobletScanner>();

        if (returnTarget == null)
        {
            PerformNextNodeOfCurrentNPC();
        }
        else
        {
            StartCoroutine(DialogueYieldWhileRoutine(returnTarget.Scan_Routine(), true));
        }
    }

    public void Cutscene_LookAtScanner()
    {
        StartCoroutine(DialogueYieldWhileRoutine(LookAtScannerRoutine()));
    }

    /// <summary>
    /// The camera switch is skipped when the hook object is absent, but the two-second pause always
    /// happens.
    /// </summary>
    IEnumerator LookAtScannerRoutine()
    {
        var obj = GameObject.Find("scannerCamHook");
        if (obj != null)
        {
            CameraLerp.InstantSwitch(obj.transform, "lernery_lookAtScanner");
        }
        yield return new WaitForSeconds(2);
    }



    /// <summary>
    /// Pays the value of a town project's item cost as money. "giftA" and "giftB" pick gift
    /// baskets; any other text is parsed as an index 0–2 into the three export crates, and those
    /// also add one token item. Non-numeric text makes int.Parse throw, and indexes outside 0–2
    /// throw on the array lookup.
    /// </summary>
    public void GiveExportCrateReward(string which)
    {
        TownProjectTag tag = TownProjectTag.openTownHall;
        bool includeToken = false;
        int moneyAmount;
        Reward[] rewards;

        switch (which)
        {
            case "giftA":
                tag = TownProjectTag.giftBasketA;
                break;
            case "giftB":
                tag = TownProjectTag.giftBasketB;
                break;
            default:
                int index = int.Parse(which);
                tag = new TownProjectTag[] { TownProjectTag.legacy_exportCrateA, TownProjectTag.legacy_exportCrateB, TownProjectTag.legacy_exportCrateC }[index];
                includeToken = true;
                break;
        }

        // Money is the sum of merchant price times amount: a cost of 3 items priced 10 and 2
        // priced 5 gives 3×10 + 2×5 = 40.
        ItemLibrary.ItemAndAmountGroup yeah = TownProject.Get(tag).ItemCost();
        moneyAmount = 0;
        for (int i = 0; i < yeah.items.Length; i++)
        {
            moneyAmount += yeah.items[i].itm.MerchantPrice() * yeah.items[i].amount;
        }

        // Slot 0 is always the money reward; slot 1 exists only for crates.
        rewards = new Reward[includeToken ? 2 : 1];

        rewards[0] = new Reward();
        rewards[0].rewardType = Reward.RewardType.money;
        rewards[0].quantity = moneyAmount;

        if (includeToken)
        {
            rewards[1] = new Reward();
            rewards[1].rewardType = Reward.RewardType.item;
            rewards[1].quantity = 1;
            rewards[1].item = FullItemLibrary.Get().GetItem("GotsaponToken");
        }

        StartCoroutine(DialogueYieldWhileRoutine(GiveItems(rewards)));
    }



    public void CompleteQuest()
    {
        StartCoroutine(DialogueYieldWhileRoutine(CompleteQuest_R()));
    }

    public void Wait()
    {
        StartCoroutine(DialogueYieldWhileRoutine(Wait_R()));
    }

    IEnumerator Wait_R()
    {
        yield return new WaitForSeconds(1f);
        yield break;
    }

    public void LookAtObject(string parameter)
    {
        StartCoroutine(DialogueYieldWhileRoutine(LookAtObjectRoutine(parameter)));
    }
    /// <summary>
    /// GameObject.Find must succeed; a missing object name throws before the three-second hold.
    /// </summary>
    IEnumerator LookAtObjectRoutine(string parameter)
    {
        CameraLerp.InstantSwitch(GameObject.Find(parameter).transform, "lookAtObject_cutscene");
        yield return new WaitForSeconds(3f);
    }


    public void ShowDeposit_ExportCrateA()
    {
        StartCoroutine(DialogueYieldWhileRoutine(ShowDeposit_Routine(TownProjectTag.legacy_exportCrateA)));
    }
    public void ShowDeposit_ExportCrateB()
    {
        StartCoroutine(DialogueYieldWhileRoutine(ShowDeposit_Routine(TownProjectTag.legacy_exportCrateB)));
    }
    public void ShowDeposit_ExportCrateC()
    {
        StartCoroutine(DialogueYieldWhileRoutine(ShowDeposit_Routine(TownProjectTag.legacy_exportCrateC)));
    }

    /// <summary>
    /// Opens the deposit panel for the given project, highlights its "panelB/deposit_bg" element
    /// with an overridden highlight style, and keeps the highlight until the panel is closed or
    /// closing.
    /// </summary>
    IEnumerator ShowDeposit_Routine(TownProjectTag tpTag)
    {
        UIManager.I().GetPanel<UI_DepositTest>().Init(tpTag);
        UIManager.I().TutorialGuidiance(null, UI_DepositTest.instance, "panelB/deposit_bg");
        UI_LookAtThis.instance.OverrideSizeAndColour(HelperMonkey.HexToColor(0x0C003Du), 3f, 0.4f);
        yield return new WaitUntil(() => UI_DepositTest.ClosedOrClosing());
        UIManager.I().ReleaseTutorialGuidance();
    }


    public void OpenTownProjectsUI()
    {
        StartCoroutine(DialogueYieldWhileRoutine(OpenTownProjectsUI_R()));
    }
    public void OpenGotsaplopUI()
    {
        StartCoroutine(DialogueYieldWhileRoutine(OpenGotsaplopUI_R()));
    }








    public void DisplayEnergyTutorial()
    {
        StartCoroutine(DialogueYieldWhileRoutine(InformationAboutEnergy()));
    }

    /// <summary>
    /// Turns on energy depletion and the energy HUD before showing the explanation, so the feature
    /// is active from the moment it is introduced.
    /// </summary>
    IEnumerator InformationAboutEnergy()
    {
        SystemToggle.Get().energyDeplete = true;
        SystemToggle.Get().energyHUD = true;

        UIManager.I().GetPanel<UI_InformationText>().Go_Graphic("You got Energy", TextLibrary.Get().energyText, TextLibrary.Get().energyGraphic);
        yield return new WaitUntil(() => UI_InformationText.ClosingOrClosed());

        yield break;
    }







    /// <summary>
    /// Non-numeric parameters are ignored, so no points are given; negative numbers parse and are
    /// passed through unchanged.
    /// </summary>
    public void AddFriendshipPoints(string param)
    {
        int amount = -1;
        if (int.TryParse(param, out amount))
        {
            NPCStatus.Get(DialogueGroup.whoIsCurrentlyTalking).FriendshipEarn(amount);
        }
    }


    /// <summary>
    /// After completing the quest it waits, polling every frame, until both reward screens are
    /// gone, so dialogue does not resume over the quest reward UI.
    /// </summary>
    IEnumerator CompleteQuest_R()
    {
        var q = QuestManager.I().GetQuestByData(sourceOfLastMessage.associatedQuest.questData);
        QuestManager.I().CompleteQuest(q);

        while (UI_JunkGetScreen.instance != null || UI_JunkGet_Simple.instance != null)
        {
            yield return null;
        }


        yield break;
    }





    /// <summary>
    /// Opens the badges page and holds the dialogue until that page's instance is cleared.
    /// </summary>
    IEnumerator OpenTownProjectsUI_R()
    {
        UIManager.I().GetPanel<UI_GrumboireModal>().OpenSpecific(UILibrary.GrumboirePage.badges);

        while (UI_GrumboireBadges.instance != null)
        {
            yield return null;
        }

        yield break;
    }

    IEnumerator OpenGotsaplopUI_R()
    {
        UIManager.I().GetPanel<UI_QuestBoardQuests>().Init();

        while (UI_QuestBoardQuests.instance != null)
        {
            yield return null;
        }

        yield break;
    }


    /// <summary>
    /// Same quest completion as CompleteQuest but without waiting for reward screens; the dialogue
    /// is advanced by Msg unless the node yields.
    /// </summary>
    public void CompleteQuest_Simple()
    {
        var q = QuestManager.I().GetQuestByData(sourceOfLastMessage.associatedQuest.questData);
        QuestManager.I().CompleteQuest(q);
    }
    public void CancelQuest()
    {
        var q = QuestManager.I().GetQuestByData(sourceOfLastMessage.associatedQuest.questData);
        QuestManager.I().EndQuest(q, true);
    }






    /// <summary>
    /// Core wrapper for yielding handlers: it snapshots the camera target and setting before the
    /// routine starts, runs the routine to completion, optionally restores and snaps back to the
    /// snapshot, and then always advances the current NPC's dialogue. Every handler that uses it
    /// should come from a yielding node, or Msg would advance the dialogue a second time.
    /// </summary>
    IEnumerator DialogueYieldWhileRoutine(IEnumerator routine, bool returnToDefaultCam = false)
    {
        var defaultCamHook = CameraLerp.instance.cameraTarget;
        var defaultSettings = CameraLerp.instance.cameraSetting;

        yield return StartCoroutine(routine);

        if (returnToDefaultCam)
        {
            CameraLerp.instance.SwitchState(defaultSettings);
            CameraLerp.instance.ChangeTarget(defaultCamHook);
            CameraLerp.instance.InstantSnapToState();
        }


        PerformNextNodeOfCurrentNPC();
    }


    IEnumerator BeginCurrentQuestWhenDialogueOver()
    {
        Debug.LogError("disabled this for now");
        yield break;
    }


    /// <summary>
    /// Mirrors MsgNow's routing as a pair {receiver name, method name}: event-chain text is split
    /// on dots, and anything else targets this object by its GameObject name.
    /// </summary>
    public static string[] GetMessageRecieverStrings(DialogueGroup.DialogueNode node)
    {
        if (node.msg_sendToEventChain)
        {
            return node.text.Split(new char[] { '.' });
        }
        else
        {
            return new string[] { "DialogueMessageReciever", node.text };
        }
    }





    //begins quest based on whose dialogue we're in now
    public void BeginQuest()
    {
        var q = QuestManager.I().InitiateQuest(DialogueGroup.whoIsCurrentlyTalking, sourceOfLastMessage.associatedQuest, true);
    }

    /// <summary>
    /// Hands out the associated quest's pre-quest items through the standard reward screen and
    /// advances dialogue once it closes.
    /// </summary>
    public void GiveQuestItems()
    {
        JunkGet_R(sourceOfLastMessage.associatedQuest.questData.preQuestItemRecieve);
    }


    /// <summary>
    /// Asks the group behind DialogueGroup.currentDialogue to move on from its current node; every
    /// deferred handler finishes by calling this.
    /// </summary>
    public void PerformNextNodeOfCurrentNPC()
    {
        DialogueHandler.DialogueStatus cur = DialogueGroup.currentDialogue;
        cur.dg.SetNextDialogueItem(cur.dg.GetNode(cur.node), 0, true);
    }






    public void ShooPlayer()
    {
        StartCoroutine(ShooPlayerRoutine());
    }

    /// <summary>
    /// Waits for dialogue to end, walks the player out, then returns the game to normal state.
    /// </summary>
    public IEnumerator ShooPlayerRoutine()
    {
        yield return StartCoroutine(WhileDialogue());
        yield return StartCoroutine(ShooPlayerRoutine_NoStateChange());
        GameManager.I().TransitionState(GameManager.GameState.normal, 0);
    }

    /// <summary>
    /// Puts the game in cutscene state and snaps the camera to the player. It walks the player to
    /// the last trigger's exit and waits until arrival or three seconds, whichever comes first. It
    /// does not restore normal state, so callers must do that; with no last trigger it returns
    /// immediately.
    /// </summary>
    public IEnumerator ShooPlayerRoutine_NoStateChange()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
        CameraLerp.instance.ChangeTarget(Player.instance.transform);
        CameraLerp.instance.InstantSnapToState();
        var endTime = Time.time + 3;

        if (TriggerList.lastTrigger != null)
        {
            Player.instance.SetPathTarget(TriggerList.lastTrigger.appropriateExit);
            yield return new WaitUntil(() => Player.instance.ReachedTarget() || Time.time >= endTime);
        }
    }


    /// <summary>
    /// Polls once per frame until GameManager reports the normal state, which marks the end of
    /// dialogue.
    /// </summary>
    IEnumerator WhileDialogue()
    {
        while (!GameManager.I().InNormalState())
        {
            yield return null;
        }
    }

    bool PlayerIsAtStandPoint(Vector3 pos)
    {
        return Vector3.Distance(Player.instance.transform.position, pos) < .2f;
    }




    /// <summary>
    /// Grants one sticker attributed to whoever is talking; the sticker itself is not chosen here.
    /// </summary>
    public void StickerGet_CurrentNPC()
    {
        Reward reward = new Reward();
        reward.quantity = 1;
        reward.rewardType = Reward.RewardType.sticker;

        Reward[] stickerRewards = new Reward[] { reward };

        StartCoroutine(DialogueYieldWhileRoutine(GiveItems(stickerRewards, DialogueGroup.whoIsCurrentlyTalking)));
    }




    /// <summary>
    /// Combines the current NPC's friendship reward with the shared reward stored under
    /// NPCName.nobody, NPC items first. If the NPC has no reward, nothing is given and the dialogue
    /// just advances; the shared entry is assumed to exist.
    /// </summary>
    public void FriendshipRewardGet_CurrentNPC()
    {
        var reward = StaticNPCData.GetFriendshipReward(DialogueGroup.whoIsCurrentlyTalking);
        var group = StaticNPCData.GetFriendshipReward(NPCName.nobody);

        if (reward == null)
        {
            PerformNextNodeOfCurrentNPC();
            return;
        }

        var r1 = reward.items.AsRewards();
        var r2 = group.items.AsRewards();
        var total = new Reward[r1.Length + r2.Length];
        int aa = 0;

        foreach (var r in r1)
        {
            total[aa] = r;
            aa++;
        }

        foreach (var r in r2)
        {
            total[aa] = r;
            aa++;
        }

        StartCoroutine(DialogueYieldWhileRoutine(GiveItems(total, DialogueGroup.whoIsCurrentlyTalking)));
    }

    /// <summary>
    /// Picks the ooblet to research and registers its visual name for the "[ResearchOoblet]" token,
    /// so later lines in the same dialogue can show it.
    /// </summary>
    public void BeganResearchDialogue()
    {
        OobletScanner.WhatOobletAreWeAboutToResearch();
        DialogueHandler.I().AddStringReplacer("[ResearchOoblet]", OobletScanner.toResearch.oobletType.visualName);
    }

    public void JunkGet_Research()
    {
        StartCoroutine(DialogueYieldWhileRoutine(GiveItems(new Reward[] { OobletScanner.reward }, NPCName.nobody)));
    }
    public void JunkGet_Research_Figurine()
    {
        StartCoroutine(DialogueYieldWhileRoutine(GiveItems(new Reward[] { OobletScanner.figurineReward }, NPCName.nobody)));
    }

    public void FigurinesWereExplained()
    {
        WorldManager.I().figurinesExplained = true;
    }



    public void JunkGet_R(Reward[] r)
    {
        StartCoroutine(DialogueYieldWhileRoutine(GiveItems(r)));
    }



    /// <summary>
    /// Looks up a named item collection and gives all its items as rewards.
    /// </summary>
    public void JunkGet(string parameter)
    {
        JunkGet_R(ItemLibrary.Get().GetItemCollection(parameter).itemsAsReward);
    }

    /// <summary>
    /// Awards whichever badge BadgeManager reports as the first owed one.
    /// </summary>
    public void EarnBadge()
    {
        BadgeTag whichBadgeOwed = BadgeManager.I().GetFirstOwedBadge();
        StartCoroutine(DialogueYieldWhileRoutine(BadgeManager.I().EarnBadge_Routine(whichBadgeOwed)));
    }





    public void OpenMerchantPanel()
    {
        StartCoroutine(DialogueYieldWhileRoutine(OpenMerchantPanel_Routine()));
    }


    public void OpenTinstleTasks()
    {
        StartCoroutine(DialogueYieldWhileRoutine(OpenTinstleTasks_R()));
    }
    /// <summary>
    /// Uses real-time seconds, so the 1.5 s delay is not stretched or frozen by Time.timeScale.
    /// </summary>
    IEnumerator OpenTinstleTasks_R()
    {
        yield return new WaitForSecondsRealtime(1.5f);
        UIManager.I().GetPanel<UI_TinstleTasks_New>().Init();
        yield return new WaitUntil(() => UI_TinstleTasks_New.instance == null);
    }




    public void OpenPurchasePanel_Polt()
    {
        StartCoroutine(DialogueYieldWhileRoutine(OpenPurchasePanel_Polt_Routine()));
    }


    /// <summary>
    /// Replaces the talky order with the current NPC's own order and restarts it at index 0.
    /// </summary>
    public void RedirectToNormalDialogue()
    {
        DialogueHelper.talkyOrder = NPCStatus.Get(DialogueGroup.whoIsCurrentlyTalking).GetTalkyOrder();
        DialogueHelper.talkyIndex = 0;
    }

    public void ForceZoom()
    {
        DialogueHandler.zoomDialogue = DialogueHandler.ZoomType.autoZoom;
    }

    /// <summary>
    /// The merchant comes from the current scene's SceneInfo.
    /// </summary>
    IEnumerator OpenMerchantPanel_Routine()
    {
        var merchantTag = SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).merchant;
        UIManager.I().GetPanel<UI_Seller>().Init(merchantTag);
        yield return new WaitUntil(()=>UI_Seller.instance == null);
    }



    IEnumerator OpenPurchasePanel_Polt_Routine()
    {
        // Always offers the first item in the polt shop's available list.
        var item = ShopManager.I().poltShop.availableItems[0];
        UIManager.I().GetPanel<UI_Purchase_New2>().Init(item);
        yield return new WaitUntil(() => UI_Purchase_New2.instance == null);
    }




    /// <summary>
    /// NPC-attributed variant: waits until the panel instance is fully gone.
    /// </summary>
    public IEnumerator GiveItems(Reward[] reward, NPCName n)
    {
        UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(reward, n, true);
        yield return new WaitUntil(() => UI_JunkGet_Simple.instance == null);
        yield break;
    }



    /// <summary>
    /// Unattributed variant: resumes as soon as the panel reports closed or closing.
    /// </summary>
    public IEnumerator GiveItems(Reward[] reward)
    {
        UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(reward, NPCName.nobody, false);
        yield return new WaitUntil(() => UI_JunkGet_Simple.ClosedOrClosing());
        yield break;
    }







    public void NullwhereTrail_Cupcake()
    {

    }

    /// <summary>
    /// Forwards the defeat to the event chain; the dialogue is advanced by Msg unless the node
    /// yields.
    /// </summary>
    public void NullwhereTrail_DreekDefeated()
    {
        EventChain_NullwhereTrail2.DreekDefeated();
    }
    public void NullwhereTrail_SteevSatisfied()
    {

    }
    public void NullwhereTrail_EhridDefeated()
    {

    }
    public void NullwhereTrail_NibbyMet()
    {

    }
    public void NullwhereTrail_HowurbDefeated()
    {

    }
    public void NullwhereTrail_PersimmyDefeated()
    {

    }

    public void NullwhereTrail_PersimmyBattle()
    {

    }
    public void NullwhereTrail_BeginNurnaQuest()
    {

    }




    public void Mamoonia_BeanjuiceQuest()
    {
        QuestManager.I().InitiateQuest(NPCName.mamoonia_ottomatt, QuestLibrary.Get().mamoonia_beanjuiceQuest);
    }


    /// <summary>
    /// Starts the quest and moves the Nullwhere trail's event state, so both stay in step.
    /// </summary>
    public void Nullwhere_OogumQuest()
    {
        QuestManager.I().InitiateQuest(NPCName.nullwhere_nibby, EventLibrary.Get().nullwhere_findOogum);
        EventChain_NullwhereTrail3.instance.SetES(EventChain_NullwhereTrail3.EventState.findOogum);
    }
    public void Nullwhere_SpookySteevQuest()
    {
        QuestManager.I().InitiateQuest(NPCName.nullwhere_spookySteev, EventLibrary.Get().nullwhere_bunglebuns);
        EventChain_NullwhereTrail3.instance.SetES(EventChain_NullwhereTrail3.EventState.bringBunglebuns);
    }




    public void NPCLeaveScene()
    {
        NPCName whom = DialogueGroup.whoIsCurrentlyTalking;
        StartCoroutine(DialogueYieldWhileRoutine(NPCLeaveScene_Routine(whom)));
    }

    /// <summary>
    /// Clears the NPC's stand point, walks it to the "cultist2" object and waits until it is
    /// destroyed off-screen, plus half a second. If the NPC has no controller in the scene the
    /// routine ends at once and dialogue advances.
    /// </summary>
    IEnumerator NPCLeaveScene_Routine(NPCName whom)
    {
        var who = NPCController.Get(whom);
        if (who != null)
        {
            NPCStatus.Get(whom).standPoint = null;
            who.WalkToHere(GameObject.Find("cultist2").transform);
            yield return who.StartCoroutine(who.DestroyOnceOffscreenRoutine());
            yield return new WaitForSeconds(.5f);
        }
    }



    /// <summary>
    /// Runs the hose demonstration on whichever intro event chain is present in the scene.
    /// </summary>
    public void Tutorial_ShowHose()
    {
        if (EventChain_NewIntroB.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(EventChain_NewIntroB.instance.ShowHose()));
        }

        if (EventChain_Cola_B.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(EventChain_Cola_B.instance.ShowHose()));
        }
    }

    public void NewIntro_OobChallenge()
    {
        EventChain_NewIntroC.instance.StartBattleWithTowerOoblets();
    }



    /// <summary>
    /// Cutscene handlers act only when a NewCutsceneSystem exists; otherwise they do nothing.
    /// </summary>
    public void Cutscene_TinstleRunIn()
    {
        if (NewCutsceneSystem.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(NewCutsceneSystem.instance.TinstleRunIn()));
            return;
        }
    }

    public void Cutscene_RunToHook_Wait(string parameter)
    {
        if (NewCutsceneSystem.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(NewCutsceneSystem.instance.RunOrWalkToHook_WaitForDestination(parameter, true)));
            return;
        }
    }

    public void Cutscene_WalkToHook_Wait(string parameter)
    {
        if (NewCutsceneSystem.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(NewCutsceneSystem.instance.RunOrWalkToHook_WaitForDestination(parameter, false)));
            return;
        }
    }

    /// <summary>
    /// Overrides where the player character looks until ReleasePlayerLookAt clears it; the named
    /// object must exist.
    /// </summary>
    public void PlayerLookAt(string parameter)
    {
        PlayerAnimator.overrideTarget = GameObject.Find(parameter).transform;
    }

    public void ReleasePlayerLookAt()
    {
        PlayerAnimator.overrideTarget = null;
    }


    public void Cutscene_ClubhouseLeadersRunAway()
    {
        if (NewCutsceneSystem.instance != null)
        {
            var n = new NPCName[] { NPCName.melda, NPCName.bazil, NPCName.videon, NPCName.outgrid };
            StartCoroutine(DialogueYieldWhileRoutine(NewCutsceneSystem.instance.NpcsRunAway(n, "Run")));
        }
    }

    public void Cutscene_RunToHook(string parameter)
    {
        if (NewCutsceneSystem.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(NewCutsceneSystem.instance.RunToHook_ShortWait(parameter)));
            return;
        }
    }
    public void Cutscene_PlayerRunToHook(string parameter)
    {
        if (NewCutsceneSystem.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(NewCutsceneSystem.instance.PlayerRunToHook(parameter)));
            return;
        }
    }

    public void Cutscene_CameraFocusOn(string parameter)
    {
        Debug.Log("DID CALL");
        if (NewCutsceneSystem.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(NewCutsceneSystem.instance.CamLookAt(parameter)));
        }
    }







    /// <summary>
    /// Not wrapped in DialogueYieldWhileRoutine, so this handler does not advance the dialogue
    /// itself; only the first present event chain runs.
    /// </summary>
    public void Tutorial_MeedReturn()
    {
        if (EventChain_NewIntroB.instance != null)
        {
            StartCoroutine(EventChain_NewIntroB.instance.ReturnMeed_Routine());
            return;
        }

        if (EventChain_Cola_B.instance != null)
        {
            StartCoroutine(EventChain_Cola_B.instance.ReturnMeed_Routine());
            return;
        }
    }

    /// <summary>
    /// Prefers the NewIntroC chain and otherwise uses Cola_A, whose instance must then exist.
    /// </summary>
    public void NewIntro_GetOoblet()
    {
        if (EventChain_NewIntroC.instance != null)
        {
            StartCoroutine(DialogueYieldWhileRoutine(EventChain_NewIntroC.instance.GetOobletRoutine()));
            return;
        }

        StartCoroutine(DialogueYieldWhileRoutine(EventChain_Cola_A.instance.GetOobletRoutine()));
    }



    /// <summary>
    /// Marks the project done and refreshes the world so its effects appear immediately.
    /// </summary>
    public void ActivateStickers()
    {
        TownProjectState.Get(TownProjectTag.printyPress, true).BeDone();
        WorldManager.I().TownProjectsRefresh();
    }

    public void ActivateBalloon()
    {
        TownProjectState.Get(TownProjectTag.balloon, true).BeDone();
        WorldManager.I().TownProjectsRefresh();
    }




    public void Portforward_New_Plunt()
    {
        QuestManager.I().InitiateQuest(NPCName.plunt, QuestLibrary.Get().portforward_quests[0]);
    }

    public void Portforward_New_Plubbard()
    {
        QuestManager.I().InitiateQuest(NPCName.fubfree, QuestLibrary.Get().portforward_quests[1]);
    }


}
