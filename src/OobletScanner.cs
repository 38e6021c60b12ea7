/*
 * Runs the ooblet scanner station. A primary button press leads to Scan(PlayerInteraction), which
 * checks the scanner town project. If the project is available, it opens the project prompt, and
 * confirming it calls BeginScanTP. If the project is at or past doneTimer, it calls Scan(), which
 * either walks Rugnolia to the dialogue hook and starts her work dialogue, or shows a message that
 * she is away. Scan_Routine, when run, puts the unresearched ooblet on the scanner, plays the
 * effects, and after four seconds puts it back and records it as researched.
 * WhatOobletAreWeAboutToResearch fills the static toResearch, reward and figurineReward fields,
 * which are shared by all scanners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Glumberland.Services;
using Prime31.ZestKit;
using AsyncOperation = UnityEngine.AsyncOperation;
public class OobletScanner : MonoBehaviour, IInteractable
{
    public Transform dialogueHook;
    public Transform oobletHook;
    public ParticleSystem woosh;
    public static OobletStats toResearch;
    public static Reward reward;
    public static Reward figurineReward;
    public CameraSetting cameraSetting;

    //critical callback
    public void DetermineAction(PlayerInteraction i)
    {
        // Only button press 0 registers the scan; any other press adds nothing.
        if (i.btnPress == 0) i.completeAction += Scan;
    }

    //critical callback
    public bool CanBeInteractedWith()
    {
        return true;
    }

    public static void WhatOobletAreWeAboutToResearch()
    {
        toResearch = WorldManager.ResearchOoblet.GetNonResearchedOoblet();

        //determine what reward we get
        //if necessary, determine what item reward we get

        reward = new Reward();
        reward.rewardType = Reward.RewardType.money;
        // The rarity value indexes this table, so rarity 0 pays 50 and rarity 2 pays 300; it must
        // lie between 0 and 2.
        reward.quantity = (new int[] { 50, 100, 300 })[(int)toResearch.rarity];
        figurineReward = new Reward();
        figurineReward.rewardType = Reward.RewardType.item;
        figurineReward.quantity = 1;
        figurineReward.item = FigurineLibrary.Get().GetFig(toResearch.oobletType.species, toResearch.rarity);
        // When no figurine exists for this species and rarity, figurineReward is null, so readers
        // must check for null.
        if (figurineReward.item == null) figurineReward = null;
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public TownProjects.TownProjectStatus TPStatus1()
    {
        return TownProjectState.Get(TownProjects.TownProjectTag.scanner, true).Status;
    }

    public void Scan(PlayerInteraction i)
    {
        if ( TPStatus1() == TownProjects.TownProjectStatus.available) {
            //prompt
            UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(TownProjects.TownProjectTag.scanner, transform);
            // BeginScanTP runs only if the prompt raises its action; Scan returns at once either
            // way.
            UI_TinstleTaskInitiate.instance.action += BeginScanTP;
            return;
        }
        // Relies on the enum's order: statuses from doneTimer onward allow scanning, and any other
        // status does nothing.
        if (TPStatus1() >= TownProjects.TownProjectStatus.doneTimer) Scan();
    }

    public void BeginScanTP()
    {
        TownProjectState.Get(TownProjects.TownProjectTag.scanner).Begin();
    }

    public void Scan()
    {

        if (NPCController.Get(NPCName.rugnolia) != null)
        {
            StartCoroutine(GetRugnoliaOverHere());
        }
        else
        {
            var rugnolia_name = StaticNPCData.Get(NPCName.rugnolia).visualName;
            UIManager.I().GetPanel<UI_InfoDialog>().ShowText("I'm not around right now, come back later - npc".Replace("npc", rugnolia_name));

        }
    }

    public IEnumerator GetRugnoliaOverHere()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        var npc = NPCController.Get(NPCName.rugnolia);
        NPCStatus.Get(NPCName.rugnolia).standPoint = null;
        // The coroutine waits each frame until she reaches the hook, and only then hooks her in
        // and starts the dialogue.
        npc.WalkToHere(dialogueHook);
        while (!npc.ReachedTarget()) yield return null;
        NPCMovementManager.HookUsingJustInteractionHook(dialogueHook.GetComponent<InteractionHook>(), NPCName.rugnolia);
        //set rugnolia dialogue stream to scan dialogue
        DialogueHandler.HijackTalkyOrder(StaticNPCData.Get(NPCName.rugnolia).workDialogue);
        DialogueHandler.I().BeginCutsceneDialogue(NPCName.rugnolia, DialogueHandler.ZoomType.none);
    }

    public IEnumerator Scan_Routine()
    {
        CameraLerp.InstantSwitch(oobletHook, cameraSetting);
        // Looks up the ooblet again at scan time rather than reading toResearch.
        var oob = WorldManager.ResearchOoblet.GetNonResearchedOoblet();
        // The position is saved so the ooblet can be put back after the four-second display.
        var pos = oob.OC().transform.position;
        oob.OC().GetComponent<FollowBaby>().doFollow = false;
        oob.OC().DisableForBeingMovedInCode();
        oob.OC().transform.position = oobletHook.position;
        oob.OC().transform.rotation = oobletHook.rotation;
        Player.instance.Teleport(transform.Find("playerHook"));
        woosh.Play();
        oob.OC().PlayStarjump();
        AudioManager.I().PlaySequence3D(AudioLibrary.Get().scanner, oobletHook.position);
        yield return new WaitForSeconds(4);
        oob.OC().transform.position = pos;
        oob.OC().ResumeNavMeshAgentControl();
        oob.OC().GetComponent<FollowBaby>().doFollow = true;
        ResearchThisOoblet(oob);
        Stats.Statistics.I().LogAction(Stats.ActionType.scanOoblet);
        UIManager.I().GetPanel<UI_BetterLittleAlert>().Go("[ooblet] scan complete".Replace("[ooblet]", oob.oobletType.visualName), 100, "", 3, 250, sound: AudioLibrary.Get().scanComplete);
    }

    void ResearchThisOoblet(OobletStats oob)
    {
        // Creates the list the first time; each scan appends an entry, even for a species and
        // rarity already listed.
        if (WorldManager.I().rugnoliasResearch == null) WorldManager.I().rugnoliasResearch = new List<WorldManager.ResearchOoblet>();
        var res = new WorldManager.ResearchOoblet();
        res.species = oob.oobletType.species;
        res.rarity = oob.rarity;
        WorldManager.I().rugnoliasResearch.Add(res);
    }
}
