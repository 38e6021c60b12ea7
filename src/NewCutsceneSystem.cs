/*
 * Runs a scripted cutscene from a CutsceneTemplate on a single shared MonoBehaviour. StaticGO
 * reuses or creates the instance, and Go switches the game to the cutscene state and starts the
 * Cutscene coroutine. That coroutine waits out fades, sets music, clears the scene and places
 * actors at hooks from the template's instantiated hook prefab. It then runs optional pre-dialogue
 * routines by name and hands the dialogue group to DialogueHandler. During dialogue, NodeBegan_S
 * feeds each node to CamStuff for camera changes. TreeEnded starts DialogueEnded, which fades,
 * ends the dialogue, optionally reverts actors and restores music, then either chains into the
 * next template or raises the end events and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class NewCutsceneSystem : MonoBehaviour
{
    public delegate void DoThis();

    /// <summary>
    /// The one active cutscene object; the static helpers return defaults or do nothing while it is
    /// null.
    /// </summary>
    public static NewCutsceneSystem instance;
    /// <summary>
    /// Raised only when no cutscene is chained, after the closing fade-in; a chained template
    /// started through StaticGO runs on this same object while instance still refers to it, so
    /// handlers fire at the end of the chain.
    /// </summary>
    public event DoThis endAction_afterFade;
    /// <summary>
    /// Raised only when not chained, after actor reverting has been requested and before the music
    /// change and closing fade-in.
    /// </summary>
    public event DoThis endAction_beforeFade;
    /// <summary>
    /// When there is no instance, a new GameObject is created, Go is called on it, and only
    /// afterwards is it stored as instance.
    /// </summary>
    public static void StaticGO(CutsceneTemplate t)
    {
        if (instance != null)
        {
            instance.Go(t);
        }
        else
        {
            NewCutsceneSystem c = new GameObject().AddComponent<NewCutsceneSystem>();
            c.Go(t);
            instance = c;
        }
    }

    CutsceneTemplate template;
    /// <summary>
    /// Go resets both; nodeCount then rises by one for each dialogue node begun.
    /// </summary>
    int cam;int nodeCount;

    /// <summary>
    /// Records an NPC that was placed by a cutscene, so it can be removed at the end; Revert skips
    /// NPCs listed as exceptions, destroys the NPC's controller with its ooblets if present, and
    /// clears its stand point.
    /// </summary>
    class ActorState
    {
        public NPCName whom;
        public void Revert(List<NPCName> exceptions)
        {
            if (exceptions.Contains(whom)) return;
            NPCController npcc = NPCController.Get(whom);
            if (npcc != null)
                npcc.DestroySelfAndOoblets();
            NPCStatus npcs = NPCStatus.Get(whom);
            npcs.standPoint = null;
        }
    }

    /// <summary>
    /// Created lazily in HookNPCsAndPlayer and never cleared, so entries from every template run on
    /// this object accumulate and are all reverted together.
    /// </summary>
    List<ActorState> actorStates;

    /// <summary>
    /// Set when a template picks music; Go never resets it, so it stays true for later templates on
    /// the same object.
    /// </summary>
    public bool didChangeMusic;

    public static float CamRotOffset()
    {
        DialogueGroup.DialogueCutsceneCam x = CutsceneCam();
        if (x != null)
            return x.rotOffset;
        return 0;
    }
    public static float CamZoomOffset()
    {
        DialogueGroup.DialogueCutsceneCam x = CutsceneCam();
        if (x != null)
            return x.zoomOffset;
        return 0;
    }

    /// <summary>
    /// Null when there is no instance or no node camera is active, which makes both offset getters
    /// above return 0.
    /// </summary>
    public static DialogueGroup.DialogueCutsceneCam CutsceneCam()
    {
        if (instance == null) return null;
        if (instance.currentCamFromCurrentNode == null) return null;
        return instance.currentCamFromCurrentNode;
    }

    internal bool NPCInvolved(NPCName whom)
    {
        if (actorStates == null) return false;
        for (int i = 0; i < actorStates.Count;i++)
        {
            if (actorStates[i].whom == whom) return true;
        }
        return false;
    }

    /// <summary>
    /// Forgetting the current camera makes the next node with that same camera count as new in
    /// CamStuff, so it is applied again.
    /// </summary>
    public static void ClearCamOffsets()
    {
        if (instance == null) return;
        instance.currentCamFromCurrentNode = null;
    }

    public void Go(CutsceneTemplate t)
    {
        // Cutscene repeats this transition with a second argument of 0 once any running fade has
        // finished.
        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        InputController.I().ExitPrecisionMode();

        // Clearing the reference makes InstancedHooks instantiate the new template's hook prefab
        // instead of reusing the previous one.
        instancedHooks = null;
        cam = 0;
        nodeCount = 0;
        template = t;
        // A cutscene started while another is still starting replaces it; both would read the
        // one template.
        if (running != null) StopCoroutine(running);
        running = StartCoroutine(Cutscene());
    }
    Coroutine running;

    [System.NonSerialized]
    public DialogueGroup.DialogueCutsceneCam currentCamFromCurrentNode;
    [System.NonSerialized]
    public DialogueGroup.DialogueCutsceneCam currentCamFromCurrentNode_forEditor;
    /// <summary>
    /// One reusable transform, copied from the speaker's head hook each time a camera is applied.
    /// </summary>
    Transform camHook;
    /// <summary>
    /// With instant set, the object is destroyed and instance nulled first, so the following check
    /// skips the ending sequence; otherwise DialogueEnded runs its fades and cleanup.
    /// </summary>
    public static void TreeEnded(bool instant = false)
    {
        if (instant && instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }

        if (instance != null)
            instance.StartCoroutine(instance.DialogueEnded());
    }


    private IEnumerator Cutscene()
    {
        while (FadeInFadeOut.I().alreadyFading)
        {
            yield return null;
        }
        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);

        if (template.music != MusicTag.none)
        {
            MusicManager.I().TransitionToThisMusic(template.music, 1.5f, 1.5f);
            didChangeMusic = true;
        }

        // Fading out waits half a second, then waits for the fade to black to finish; otherwise
        // only an already running fade is awaited before the scene is changed.
        if (template.fo_beginning)
        {
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack());
        }
        else
        {
            while (FadeInFadeOut.I().alreadyFading)
            {
                yield return null;
            }
        }
        

        DestroyAllNPCs();

        // Destroy takes effect at the end of the frame, so one frame is let pass before actors are
        // placed.
        yield return null;
        HookNPCsAndPlayer();


        yield return null;
        // Applies the first node's camera for the first speaker while the screen may still be
        // black.
        if (template.preWarmCam)
        {
            CamStuff(template.dialogueGroup.nodes[0], template.firstPersonToTalk);
        }

        // StartCoroutine with a string starts the IEnumerator method of that name on this object;
        // the template's parameters are stored first because such routines read routineParameters
        // instead of taking arguments.
        if (template.preDialogueRoutine != "")
        {
            routineParameters = template.preDialogueRoutine_parameters;
            yield return StartCoroutine(template.preDialogueRoutine);
        }

        // With only the first routine, the fade-in finishes before dialogue; with a second
        // routine, the fade-in is started without waiting so it runs alongside that routine.
        if (template.fi_beginning && template.preDialogueRoutine2 == "")
        {
            yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack());
        }

        if (template.preDialogueRoutine2 != "")
        {
            if (template.fi_beginning)
            {
                StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack());
            }
            routineParameters = template.preDialogueRoutine2_parameters;
            yield return StartCoroutine(template.preDialogueRoutine2);
        }

        // Dialogue always begins with the first actor, so a template needs at least one actor.
        DialogueHandler.I().JustSpeak(template.actors[0].npc, template.dialogueGroup, DialogueHandler.ZoomType.cutscene, DialogueHandler.TravelMode.playerStay);

    }

    /// <summary>
    /// playersOwnThoughts maps to the player's own head hook; any other name goes through
    /// NPCController.Get.
    /// </summary>
    Transform HeadHook(NPCName npc)
    {
        if (npc == NPCName.playersOwnThoughts)
        {
            return Player.instance.GetHeadHookForDialogue();
        }
        else
        {
            return NPCController.Get(npc).GetHeadHookForDialogue();
        }
    }

    public void DestroyAllNPCs()
    {
        if (!template.clearScene) return;

        NPCController[] npcs = GameObject.FindObjectsOfType<NPCController>();
        Debug.Log("npcs count :" + npcs.Length);
        foreach (NPCController n in npcs)
        {
            n.DestroySelfAndOoblets();
        }
    }

    /// <summary>
    /// Keeps DialogueEnded from destroying this object while RevertActorsWhenCan_Routine is still
    /// running, since destroying the GameObject would stop that coroutine.
    /// </summary>
    bool revertingActors;

    void RevertActorsWhenCan(List<NPCName> exceptions)
    {
        revertingActors = true;
        StartCoroutine(RevertActorsWhenCan_Routine(exceptions));
    }

    /// <summary>
    /// Reverting waits until the screen is fully black so that removing NPCs is hidden; one frame
    /// later the NPCs of the current scene are loaded again.
    /// </summary>
    IEnumerator RevertActorsWhenCan_Routine(List<NPCName> exceptions)
    {
        while (!FadeInFadeOut.TotallyBlack())
        {
            yield return null;
        }
        RevertActors(exceptions);
        yield return null;
        WorldManager.I().ForceLoadNPCsInScene(GameManager.I().WhatSceneAreWeIn());
        revertingActors = false;
    }

    IEnumerator DialogueEnded()
    {
        yield return new WaitForSeconds(1f);
        // A chained template keeps the game in the cutscene state; so does a template with
        // transitionToNormalState off.
        bool chain = template.chainedCutscene != null;
        if (template.fo_end)
            yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(0.5f,0.5f,FadeInFadeOut.fademode.both));

        currentCamFromCurrentNode = null;
        DialogueHandler.I().EndDialogue(chain||!template.transitionToNormalState ? GameManager.GameState.cutscene : GameManager.GameState.normal, true);
        yield return new WaitForSeconds(1f);
        if (template.resetEveryoneAtEnd)
        {
            // Actors needed by the chained template are passed as exceptions, so they stay in
            // place; without a chain, every recorded actor is reverted.
            RevertActorsWhenCan(chain ? template.chainedCutscene.InvolvedNPCs() : new List<NPCName>());
        }
        if (!chain && endAction_beforeFade != null)
            endAction_beforeFade();

        if (!chain && didChangeMusic)
        {
            MusicManager.I().TransitionToThisMusic(AudioLibrary.Get().GetAmbienceFor(GameManager.I().WhatSceneAreWeIn()).RandomMusicBecauseSceneChanged(), 2f, 0.1f, 0.5f);
        }
        

        if (template.fi_end)
            yield return StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(0.5f,0.0f,FadeInFadeOut.fademode.both));

        if (chain)
        {
            // Go stops only the coroutine stored in running, so this ending routine finishes, and
            // in this branch the object is kept for the next template.
            StaticGO(template.chainedCutscene);
        }
        else
        {
            if (endAction_afterFade != null)
                endAction_afterFade();
            // Cleared only if no newer cutscene object has taken the instance slot.
            if (instance == this)
                instance = null;
            while (revertingActors)
            {
                yield return null;
            }
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Null entries are skipped, then all NPCs are refreshed once after every actor has been
    /// handled.
    /// </summary>
    private void RevertActors(List<NPCName> exceptions)
    {
        for (int i = 0; i < actorStates.Count; i++)
        {
            if (actorStates[i] != null)
                actorStates[i].Revert(exceptions);
        }
        WorldManager.I().ForceRefreshAllNPCs();
    }

    string[] routineParameters;

    public IEnumerator JustWaitAWhile()
    {
        yield return new WaitForSeconds(0.5f);
    }
    public IEnumerator JustWaitAWhileBitMore()
    {
        yield return new WaitForSeconds(3.5f);
    }
    public IEnumerator LookAtFaces()
    {
        yield return StartCoroutine(LookAtFaces2());
    }

    /// <summary>
    /// Cuts between three NPC heads and the player's head, with the player shots in between; it
    /// lasts 2.5+1+2.5+1+2.5+2 = 11.5 seconds.
    /// </summary>
    public IEnumerator LookAtFaces2()
    {
        CameraLerp.InstantSwitch(HeadHook(NPCName.millew), CutsceneLibrary.Get().test1);
        yield return new WaitForSeconds(2.5f);
        CameraLerp.InstantSwitch(HeadHook(NPCName.playersOwnThoughts), CutsceneLibrary.Get().test2);
        yield return new WaitForSeconds(1f);
        CameraLerp.InstantSwitch(HeadHook(NPCName.arah), CutsceneLibrary.Get().test1);
        yield return new WaitForSeconds(2.5f);
        CameraLerp.InstantSwitch(HeadHook(NPCName.playersOwnThoughts), CutsceneLibrary.Get().test2);
        yield return new WaitForSeconds(1f);
        CameraLerp.InstantSwitch(HeadHook(NPCName.tinstle), CutsceneLibrary.Get().test1);
        yield return new WaitForSeconds(2.5f);
        CameraLerp.InstantSwitch(HeadHook(NPCName.playersOwnThoughts), CutsceneLibrary.Get().test2);
        yield return new WaitForSeconds(2f);
    }

    /// <summary>
    /// routineParameters holds an actor index and a hook name; for example {"1","door"} makes
    /// actors[1] walk, not run, to the hook named door.
    /// </summary>
    public IEnumerator ActorRunIn()
    {
        NPCName actr = template.actors[int.Parse(routineParameters[0])].npc;

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(NPCRunIn(actr, routineParameters[1], false));
    }

    public IEnumerator ActorRunIn_Cam()
    {
        NPCName actr = template.actors[int.Parse(routineParameters[0])].npc;
        // Points the camera at the actor with camA before the one-second pause.
        CameraLerp.InstantSwitch(NPCController.Get(actr).transform, template.camA);
        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(NPCRunIn(actr, routineParameters[1], false));
    }

    /// <summary>
    /// Starts each NPC's run without waiting for arrival, one every 0.25 seconds, then waits 0.5
    /// seconds more; three NPCs take 1.25 seconds.
    /// </summary>
    public IEnumerator NpcsRunAway(NPCName[] npcs, string hook)
    {
        for (int i = 0; i < npcs.Length; i++)
        {
            StartCoroutine(NPCRunIn(npcs[i], hook, true, false));
            yield return new WaitForSeconds(0.25f);
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// The hook is searched by name under the instanced hooks; once the NPC reports it has reached
    /// the hook, it is attached to it with the final flag false, unlike the initial placement.
    /// </summary>
    public IEnumerator NPCRunIn(NPCName npc, string hook, bool run, bool lookAtRunTo = true)
    {
        InteractionHook hk = HookFromPrefab(hook);
        if (lookAtRunTo)
        {
            CameraLerp.InstantSwitch(hk.transform, template.camA);
        }

        NPCController npcc = NPCController.Get(npc);
        NPCStatus.Get(npc).standPoint = null;
        npcc.WalkToHere(hk.transform, run, true);
        while (!npcc.ReachedTarget())
        {
            yield return null;
        }
        NPCMovementManager.HookUsingJustInteractionHook(hk, npc, false);
    }

    public IEnumerator PoltRunIn()
    {
        yield return StartCoroutine(NPCRunIn(NPCName.polt, "runTo", true));
    }

    public IEnumerator TinstleRunIn()
    {
        yield return StartCoroutine(NPCRunIn(NPCName.tinstle, "tinstleHook", true));
    }

    /// <summary>
    /// The speaker defaults to whoever is talking; a node's secondaryNPC overrides that, and a
    /// player dialogue node overrides both with the player.
    /// </summary>
    public static void NodeBegan_S(DialogueGroup.DialogueNode node)
    {
        if (instance != null)
        {
            NPCName actor = DialogueGroup.whoIsCurrentlyTalking;
            if (node.secondaryNPC != NPCName.nobody)
            {
                actor = node.secondaryNPC;
            }
            if (node.type == DialogueGroup.NodeType.playerDialogue)
            {
                actor = NPCName.playersOwnThoughts;
            }
            instance.NodeBegan(node, actor);
        }
    }
    public void NodeBegan(DialogueGroup.DialogueNode node, NPCName npc)
    {
        nodeCount++;
        CamStuff(node, npc);
    }

    /// <summary>
    /// With no camera or no setting, only a slowSwitch node retargets the camera to the speaker. A
    /// camera equal to the current one changes nothing, even for a new speaker. A new one is
    /// recorded and applied, lerped when slowSwitch is set and instant otherwise.
    /// </summary>
    public void CamStuff(DialogueGroup.DialogueNode node, NPCName npc)
    {
        currentCamFromCurrentNode_forEditor = node.cutsceneCam;
        if (node.cutsceneCam == null || node.cutsceneCam.cs == null)
        {
            if (node.cutsceneCam != null && node.cutsceneCam.slowSwitch)
            {
                CamHook(npc);
                CameraLerp.instance.ChangeTarget(camHook);
            }
        }
        else
        {
            if (node.cutsceneCam == currentCamFromCurrentNode)
            {
                //do nothing
            }
            else
            {
                currentCamFromCurrentNode = node.cutsceneCam;

                CameraSetting cs = currentCamFromCurrentNode.cs;
                CamHook(npc);
                if (currentCamFromCurrentNode.slowSwitch)
                {
                    CameraLerp.instance.ChangeTarget(camHook);
                    CameraLerp.instance.SwitchState(cs);
                }
                else
                {
                    CameraLerp.InstantSwitch(camHook, cs);
                }
            }
        }
    }

    /// <summary>
    /// Copies the head's position and rotation at this moment only, so the hook does not follow the
    /// head afterwards.
    /// </summary>
    void CamHook(NPCName npc)
    {
        if (camHook == null)
        {
            camHook = new GameObject().transform;
        }
        camHook.transform.position = HeadHook(npc).position;
        camHook.transform.rotation = HeadHook(npc).rotation;
    }

    InteractionHook HookFromPrefab(string hkName)
    {
        return HookFromPrefab(hkName, InstancedHooks());
    }
    /// <summary>
    /// Returns the first InteractionHook under the root, including the root itself, whose
    /// GameObject name matches exactly, or null when none does.
    /// </summary>
    public static InteractionHook HookFromPrefab(string hkName, GameObject hkRoot)
    {
        InteractionHook[] hks = hkRoot.GetComponentsInChildren<InteractionHook>();
        for (int i = 0; i < hks.Length; i++)
        {
            if (hks[i].gameObject.name == hkName)
                return hks[i];
        }
        return null;
    }

    /// <summary>
    /// Matches any Transform by name under the instanced hooks, so hooks without an InteractionHook
    /// can also be found.
    /// </summary>
    public Transform GetTransformHook(string hkName)
    {
        Transform[] hks = InstancedHooks().GetComponentsInChildren<Transform>();
        for (int i = 0; i < hks.Length; i++)
        {
            if (hks[i].gameObject.name == hkName)
                return hks[i];
        }
        return null;
    }

    /// <summary>
    /// Returns the existing record for the NPC, so an actor listed twice still gets only one entry.
    /// </summary>
    ActorState CreateOrFectchActorState(NPCName npc)
    {
        for (int i = 0; i < actorStates.Count; i++)
        {
            if (actorStates[i].whom == npc)
            {
                return actorStates[i];
            }
        }
        ActorState newAS = new ActorState();
        actorStates.Add(newAS);
        newAS.whom = npc;
        return newAS;
    }


    void OnGUI()
    {
        if (!DeveloperSettings.Get().debugMode_cutscenes) return;
        
    }

    /// <summary>
    /// The player is teleported to its start hook without being recorded; every other actor is
    /// recorded for reverting and attached to its start hook with the flag true.
    /// </summary>
    public void HookNPCsAndPlayer()
    {
        if (actorStates == null)
            actorStates = new List<ActorState>();

        for (int i = 0; i < template.actors.Length; i++)
        {
            InteractionHook hoook = HookFromPrefab(template.actors[i].startAtHook);
            if (template.actors[i].npc == NPCName.playersOwnThoughts)
            {
                Player.instance.Teleport(hoook.transform);
            }
            else
            {
                ActorState a = CreateOrFectchActorState(template.actors[i].npc);
                NPCMovementManager.HookUsingJustInteractionHook(hoook, template.actors[i].npc, true);
            }
        }
    }

    GameObject instancedHooks;
    /// <summary>
    /// Instantiated once per template on first use; Go clears the reference for each new template.
    /// </summary>
    public GameObject InstancedHooks()
    {
        if (instancedHooks == null)
        {
            instancedHooks = GameObject.Instantiate(template.hooks);
        }
        return instancedHooks;
    }
    int cycleCamIndex;


    /// <summary>
    /// The parameter is "npcName|hookName" with an optional "|false" that skips the zoom. The NPC
    /// name is parsed case-insensitively, so "polt|door|false" makes polt point at the hook's
    /// "pointAt" child and run there. After arrival it is attached when the hook has an
    /// InteractionHook, then waits 0.5 seconds.
    /// </summary>
    public IEnumerator RunOrWalkToHook_WaitForDestination(string parameter, bool run = true)
    {
        string hkRoot = parameter.Split('|')[0];
        string hookName = parameter.Split('|')[1];
        bool doLookAt = true;
        if (parameter.Split('|').Length == 3)
        {
            if (parameter.Split('|')[2] == "false")
                doLookAt = false;
        }

        NPCName npc = (NPCName)Enum.Parse(typeof(NPCName), hkRoot, true);
        Transform transform = GetTransformHook(hookName);
        NPCController npcc = NPCController.Get(npc);

        npcc.PointAt(transform.Find("pointAt"));
        NPCStatus.Get(npc).standPoint = null;
        NPCController.Get(npc).WalkToHere(transform, run, true);
        if (doLookAt)
            CameraLerp.instance.Zoom(-10);

        while (!NPCController.Get(npc).ReachedTarget())
        {
            yield return null;
        }

        InteractionHook hk = transform.GetComponent<InteractionHook>();
        if (hk != null)
        {
            NPCMovementManager.HookUsingJustInteractionHook(hk, npc, false);
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Unlike the routine above, this does not wait for arrival; it always returns after 1.5
    /// seconds.
    /// </summary>
    public IEnumerator RunToHook_ShortWait(string parameter)
    {
        string hkRoot = parameter.Split('|')[0];
        string hookName = parameter.Split('|')[1];

        NPCName npc = (NPCName)Enum.Parse(typeof(NPCName), hkRoot, true);
        Transform transform = GetTransformHook(hookName);

        NPCStatus npcs = NPCStatus.Get(npc);
        npcs.standPoint = null;
        NPCController.Get(npc).WalkToHere(transform, true, true);
        yield return new WaitForSeconds(1.5f);
    }

    public IEnumerator PlayerRunToHook(string parameter)
    {
        Transform transform = GetTransformHook(parameter);
        // The second point, one unit along the hook's forward axis, sets the direction the player
        // faces at the end.
        Player.instance.SetPathTargetWithFixedOrientation(transform.position, transform.position + transform.forward);
        yield return new WaitForSeconds(1.5f);
    }

    /// <summary>
    /// The parameter is "cameraName|seconds". TryParse sets the value to 0 on failure, so
    /// "door|2.5" waits 2.5 seconds while "door|x" does not wait. A name that is not found under
    /// the hooks is looked up in the scene with GameObject.Find.
    /// </summary>
    public IEnumerator CamLookAt(string parameter)
    {
        string CameraName = parameter.Split('|')[0];
        string finalT = parameter.Split('|')[1];

        float finalTime = 1f;
        float.TryParse(finalT, out finalTime);

        Transform transform = GetTransformHook(CameraName);
        if (transform == null)
        {
            Debug.Log("hook is null");
            GameObject fromLevel = GameObject.Find(CameraName);
            if(fromLevel != null)
            {
                transform = fromLevel.transform;
            }
            if (transform == null)
            {
                Debug.Log("hook is still null");
            }
        }
        CameraLerp.instance.ChangeTarget(transform);
        yield return new WaitForSeconds(finalTime);
    }
}
