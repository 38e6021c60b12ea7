/*
 * Starts, stages and ends conversations between the player and NPCs. JustSpeak loads a
 * DialogueGroup as the only entry in DialogueHelper's talk order and sets that NPC's node. It then
 * picks either a cutscene start or a triggered start, where the player or the NPC moves to stand
 * markers built by CreateHelpers. The Begin methods switch the game state to dialogue and halt the
 * player's agent, and the start coroutines wait until no DialogueHelper instance remains before
 * showing a new one. EndDialogue releases the speakers, restores a game state and the camera, and
 * notifies WorldEventChain.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class DialogueHandler : MonoBehaviour
{
    /// <summary>
    /// Finds a handler in the scene or creates one named DialogueHandler. Its Awake then makes it
    /// persistent.
    /// </summary>
    public static DialogueHandler I()
    {
        if (instance == null) instance = FindObjectOfType<DialogueHandler>();
        if (instance == null)
        {
            instance = new GameObject().AddComponent<DialogueHandler>();
            instance.gameObject.name = "DialogueHandler";
        }
        return instance;
    }
    public static DialogueHandler instance;
    /// <summary>
    /// Survives scene loads; this copy is destroyed when another handler is already the
    /// instance.
    /// </summary>
    void SingletonBehaviour()
    {
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Awake()
    {
        SingletonBehaviour();
    }

    public static void HijackTalkyOrder(DialogueGroup dg)
    {
        // Replaces whatever talk order DialogueHelper held with a one-entry array and rewinds the
        // index, so the order holds only dg, starting at its first entry.
        DialogueHelper.talkyOrder = new DialogueGroup[1];
        DialogueHelper.talkyOrder[0] = dg;

        DialogueHelper.talkyIndex = 0;
    }

    public void JustSpeak_String(NPCName whom, string text, ZoomType zoom = ZoomType.none, TravelMode travelMode = TravelMode.playerStay)
    {
        // Stores text as the replacement for [autoReplace], then speaks the shared auto-replace
        // group, using the player's variant when whom is playersOwnThoughts.
        DialogueGroup d = (whom == NPCName.playersOwnThoughts) ? NPCLibrary.Get().autoReplaceDialogue_player : NPCLibrary.Get().autoReplaceDialogue;
        I().AddStringReplacer("[autoReplace]", text);
        JustSpeak(whom, d, zoom, travelMode);
    }

    public void JustSpeak(NPCName whom, DialogueGroup say, ZoomType zoom = ZoomType.none, TravelMode travelMode = TravelMode.playerStay, bool resetToDefaultNode = true)
    {
        // With a null group the talk order and node stay as they were. JustSpeak defaults to
        // rewinding the node, so repeated calls with the same group start from its first node.
        if (say != null)
        {
            HijackTalkyOrder(say);
            SetDealio(say, whom, resetToDefaultNode);
        }
        zoomDialogue = zoom;
        // playerStay starts a cutscene with no movement. playerWalk walks the player to the NPC,
        // playerTeleport places the player at the stand marker, and npcWalk brings the NPC to the
        // player. Every mode except playerStay dereferences the NPC's controller, so that NPC must
        // be present in the scene.
        if (travelMode == TravelMode.playerWalk)
        {
            BeginTriggeredDialogue(NPCController.Get(whom));
            return;
        }
        else if (travelMode == TravelMode.playerStay)
        {
            BeginCutsceneDialogue(whom, zoom);
            return;
        }
        else if (travelMode == TravelMode.playerTeleport)
        {
            BeginTriggeredDialogue(NPCController.Get(whom), true);
            return;
        }
        else if (travelMode == TravelMode.npcWalk)
        {
            BeginTriggeredDialogue(NPCController.Get(whom), false, true);
            return;
        }
    }

    public enum TravelMode
    {
        playerStay,
        playerWalk,
        playerTeleport,
        npcWalk
    }

    public enum ZoomType
    {
        none,
        autoZoom,
        cutscene
    }

    public void PostBattleDialogue(NPCName whom, bool won)
    {
        // A world event chain may take over the post-battle reaction. Otherwise the triggered
        // start runs with walking and no teleport.
        if (WorldEventChain.OverridePostBattleDialogue(whom, won)) return;
        BeginTriggeredDialogue(NPCController.Get(whom), false);
    }

    [System.NonSerialized]
    public NPCController currentNPC;


    public void BeginCutsceneDialogue(NPCName who, ZoomType zoom = ZoomType.none)
    {
        // Neither actor moves here, and a missing controller is tolerated. The dialogue opens once
        // any previous DialogueHelper is gone.
        NPCController npc = NPCController.Get(who);
        zoomDialogue = zoom;
        GameManager.I().TransitionState(GameManager.GameState.dialogue, 0f);
        currentNPC = npc;
        Player.instance.navMeshAgent.isStopped = true;
        Player.instance.navMeshAgent.velocity = Vector3.zero;
        if (npc != null)
        {
            npc.MakeNPCStandForDialogue();
        }

        StartCoroutine(JustDialogue(who));
    }
    /// <summary>
    /// Holds the zoom choice for the current conversation. It is set by the starts and reset to
    /// none in EndDialogue.
    /// </summary>
    public static ZoomType zoomDialogue = ZoomType.none;
    IEnumerator JustDialogue(NPCName who)
    {
        while (DialogueHelper.instance != null) yield return null;
        DialogueHelper.I().ShowDialogue(who);
    }

    public void BeginTriggeredDialogue(NPCController npc, bool teleportPlayer = false, bool walkNPC = false)
    {
        // The voice clip and waving gesture play before the state change, so they need a valid
        // controller.
        AudioManager.I().PlayByVoiceTag(StaticNPCData.Get(npc.whom).voiceTag);
        npc.PerformGesture(DialogueGroup.DialogueGesture.waving, DialogueGroup.DialogueFX.alarmed);

        GameManager.I().TransitionState(GameManager.GameState.dialogue, 0f);
        currentNPC = npc;
        // isStopped is set only when the agent is on a NavMesh, because NavMeshAgent rejects that
        // call off the mesh. Velocity is zeroed either way.
        if (Player.instance.navMeshAgent.isOnNavMesh) Player.instance.navMeshAgent.isStopped = true;
        Player.instance.navMeshAgent.velocity = Vector3.zero;

        npc.MakeNPCStandForDialogue();

        // walkNPC selects the NPC-to-player routine, which ignores teleportPlayer. Both routines
        // get a half-second wait before moving.
        if (walkNPC == false)
            StartCoroutine(RunPlayerToNPCAndBeginDialogue(npc, 0.5f, true, teleportPlayer));
        else
            StartCoroutine(RunNPCToPlayerAndBeginDialogue(npc, 0.5f));
    }

    public void BeginVoluntaryDialogue(NPCController npc, bool npcCanSwivel = true)
    {
        currentNPC = npc;
        GameManager.I().TransitionState(GameManager.GameState.dialogue, 0f);
        npc.MakeNPCStandForDialogue();
        Player.instance.navMeshAgent.isStopped = true;
        Player.instance.navMeshAgent.velocity = Vector3.zero;

        // Voluntary talks have no initial wait, and each one counts toward the NPC's spoken-to
        // stats.
        StartCoroutine(RunPlayerToNPCAndBeginDialogue(npc, 0, npcCanSwivel));

        NPCStatus.Get(npc.whom).LogStats_SpokenTo();
    }

    bool PlayerIsNearPoint(Vector3 position)
    {
        // The player counts as arrived within 0.6 units for the walk-in routines.
        return HelperMonkey.FlattenedDistance(Player.instance.transform.position, position) < 0.6f;
    }

    /// <summary>
    /// Limits how far target's rotation may stray from facing desiredYEuler. Lerping from the
    /// desired rotation toward the current one by maximumAngleOffset/angle lands about that many
    /// degrees away: a 90 degree gap with a 30 degree limit gives a ratio of 1/3, roughly 30
    /// degrees from desired. Within the limit the rotation is untouched.
    /// </summary>
    public static void ClampRot(Transform target, float desiredYEuler, float maximumAngleOffset)
    {
        Quaternion originalRot = target.rotation;
        Quaternion desireRot = Quaternion.Euler(0f, desiredYEuler, 0f);
        float angle = Quaternion.Angle(originalRot, desireRot);

        if (angle > maximumAngleOffset)
        {
            float ratio = maximumAngleOffset / angle;
            target.rotation = Quaternion.Lerp(desireRot, target.rotation, ratio);
        }
    }

    /// <summary>
    /// The NPC marker sits on hook and faces the player on level ground, clamped toward the scene's
    /// orientation. The player marker stands 2 units in front of it and 0.5 to its right, turned to
    /// look back at hook horizontally. Both markers are reused and moved on later calls.
    /// </summary>
    public void CreateHelpers(Transform hook)
    {
        if (npcStandHelper == null) npcStandHelper = (new GameObject()).transform;
        if (playerStandHelper == null) playerStandHelper = (new GameObject()).transform;

        npcStandHelper.position = hook.position;

        npcStandHelper.LookAt(new Vector3(Player.instance.transform.position.x, npcStandHelper.position.y, Player.instance.transform.position.z));
        ClampRot(npcStandHelper, SceneInfo.Current().sceneOrientation, SceneInfo.Current().sceneOrientation_maxOffset);

        playerStandHelper.position = npcStandHelper.transform.position;
        playerStandHelper.position += npcStandHelper.transform.forward * 2;
        playerStandHelper.position += npcStandHelper.transform.right * 0.5f;
        Vector3 lookVector = hook.position - playerStandHelper.position;
        lookVector.y = 0;
        playerStandHelper.rotation = Quaternion.LookRotation(lookVector);
    }

    public Transform npcStandHelper;
    public Transform playerStandHelper;

    public IEnumerator RunPlayerToNPCAndBeginDialogue(NPCController npc, float waitTime = 0f, bool npcCanSwivel = true, bool teleportPlayer = false)
    {
        CreateHelpers(npc.transform);
        if (waitTime > 0f) yield return new WaitForSeconds(waitTime);
        if (npcCanSwivel) npc.StandAtPoint(npcStandHelper);

        if (teleportPlayer == false)
            Player.instance.SetPathTargetWithFixedOrientation(playerStandHelper.position, playerStandHelper.position + playerStandHelper.forward);
        else
            Player.instance.Teleport(playerStandHelper);
        // Waiting ends on arrival or after 2.5 seconds, so the dialogue still opens if the player
        // never reaches the marker.
        float timeout = Time.time + 2.5f;
        while (!PlayerIsNearPoint(playerStandHelper.position) && Time.time <= timeout)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        while (DialogueHelper.instance != null)
        {
            yield return null;
        }
        DialogueHelper.I().ShowDialogue(npc.whom);
    }

    public IEnumerator RunNPCToPlayerAndBeginDialogue(NPCController npc, float waitTime = 0f, bool npcCanSwivel = true)
    {
        // Here the markers are built around the player. The NPC is sent to the marker 2 units out,
        // and the player is pathed to the marker on its own position.
        CameraLerp.instance.ChangeTarget(npc.transform, false);
        CameraLerp.instance.InstantSnapToState();

        CreateHelpers(Player.instance.transform);
        if (waitTime > 0f) yield return new WaitForSeconds(waitTime);
        if (npcCanSwivel) npc.StandAtPoint(playerStandHelper, true);
        Player.instance.SetPathTargetWithFixedOrientation(npcStandHelper.position, npcStandHelper.position + npcStandHelper.forward);
        // Arrival is judged by the NPC's ReachedTarget, with a 10-second limit.
        float timeout = Time.time + 10f;
        while (npc.ReachedTarget() == false && Time.time <= timeout)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        while (DialogueHelper.instance != null)
        {
            yield return null;
        }
        DialogueHelper.I().ShowDialogue(npc.whom);
    }

    public IEnumerator FixedNPCBeginDialogueRoutine(NPCController npc)
    {
        // The stand point is 2 units in front of the NPC and 0.7 to its right. The player paths
        // there facing the NPC, with a 10-second limit.
        Vector3 standPosition = npc.transform.position;
        standPosition += npc.transform.forward * 2f;
        standPosition += npc.transform.right * 0.7f;
        Player.instance.SetPathTargetWithFixedOrientation(standPosition, npc.transform.position);
        float timeout = Time.time + 10f;
        while (!PlayerIsNearPoint(standPosition) && Time.time <= timeout)
        {
            yield return null;
        }

        Transform lookAt = (new GameObject("hedhuk")).transform;
        lookAt.position = new Vector3(npc.transform.position.x, npc.head.position.y, npc.transform.position.z);
        lookAt.rotation = npc.transform.rotation;

        yield return new WaitForSeconds(0.5f);
        while (DialogueHelper.instance != null)
        {
            yield return null;
        }
        DialogueHelper.I().ShowDialogue(npc.whom);
    }

    public void EndDialogue(GameManager.GameState toState = GameManager.GameState.normal, bool snapCamera = true)
    {
        // lastTalker is captured before whoIsCurrentlyTalking is cleared, so WorldEventChain
        // learns who finished. The main NPC is released unless the player's own thoughts were
        // speaking.
        NPCName lastTalker = DialogueGroup.whoIsCurrentlyTalking;
        if (DialogueGroup.whoIsCurrentlyTalking != NPCName.playersOwnThoughts && currentNPC != null) currentNPC.StartCoroutine(currentNPC.EndDialogue());

        // The other participants are released by name, and any without a controller in the scene
        // are skipped.
        NPCName[] others = DialogueGroup.whoElseIsCurrentlyTalking;
        DialogueGroup.whoElseIsCurrentlyTalking = null;
        if (others != null)
        {
            for(int i=0;i< others.Length; i++)
            {
                NPCController npc = NPCController.Get(others[i]);
                if (npc == null)
                {
                    continue;
                }
                npc.StartCoroutine(npc.EndDialogue()); 
            }
        }
        DialogueGroup.whoElseIsCurrentlyTalking = null;

        DialogueGroup.whoIsCurrentlyTalking = NPCName.nobody;
        zoomDialogue = ZoomType.none;
        GameManager.I().TransitionState(toState, 0f);
        // The camera returns to the player only for the normal state. Passing snapCamera false
        // skips the instant snap.
        if (toState == GameManager.GameState.normal)
        {
            CameraLerp.instance.ChangeTarget(Player.instance.transform, false);
            CameraLerp.instance.DefaultState();
            if (snapCamera) CameraLerp.instance.InstantSnapToState();
        }

        WorldEventChain.DialogueEnded(lastTalker);
    }

    public void ShooPlayerAndExitDialogue()
    {
        // DialogueHelper is closed first, and the cutscene state holds while the shoo routine
        // runs. EndDialogue then restores the normal state without snapping the camera.
        DialogueHelper.CloseIfInstanced();
        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0f);
        StartCoroutine(ShooPlayerAndExitDialogueRoutine());
    }

    IEnumerator ShooPlayerAndExitDialogueRoutine()
    {
        yield return StartCoroutine(DialogueMessageReciever.I().ShooPlayerRoutine_NoStateChange());
        EndDialogue(GameManager.GameState.normal, false);
    }


    /// <summary>
    /// The camera holds a point one unit in front of the player for a second under the
    /// pre-dialog-new setting, then follows the NPC. After the stand hooks are placed and one frame
    /// passes, it targets the NPC hook with a dialog setting, lo-dialog for taffy. Unlike the other
    /// starts, this routine does not wait for an earlier DialogueHelper to close.
    /// </summary>
    IEnumerator ActorsStandInPlace(NPCController npc)
    {
        Transform cameraPoint = (new GameObject()).transform;
        Transform npcStandHook = (new GameObject()).transform;
        Transform playerHook = (new GameObject("playerHook")).transform;
        PositionCameraPoint(cameraPoint);
        CameraLerp.instance.SwitchState(DataLibrary.Get().GetCameraSetting("pre-dialog-new"));
        CameraLerp.instance.ChangeTarget(cameraPoint, false);
        float startTime = Time.time;
        yield return new WaitForSeconds(1f);
        CameraLerp.instance.ChangeTarget(npc.transform);
        PositionActorStandHooks(npcStandHook, playerHook);
        yield return null;
        CameraLerp.instance.ChangeTarget(npcStandHook);
        CameraLerp.instance.SwitchState(npc.whom == NPCName.taffy ? "lo-dialog" : "dialog");
        DialogueHelper.I().ShowDialogue(npc.whom);
    }

    bool PlayerIsAtStandPoint(Transform sp)
    {
        // Uses full 3D distance with a 0.2 unit threshold.
        if (Vector3.Distance(Player.instance.transform.position, sp.position) < 0.2f)
        {
            return true;
        }
        return false;
    }

    bool NpcIsAtStandPoint(Transform sp, NPCController npc)
    {

        // Only the NPC's ReachedTarget decides, and sp is not consulted.
        return npc.ReachedTarget();
    }

    void PositionCameraPoint(Transform cp)
    {
        cp.position = Player.instance.transform.position + Player.instance.transform.forward;
    }

    void PositionActorStandHooks(Transform npc, Transform pla)
    {
        // The player hook takes the player's position turned to the scene orientation. The NPC
        // hook sits 2 units along that heading, looking at a point 0.7 to the player hook's right.
        float angle = 0f;
        angle = SceneDataLibrary.Get().GetSceneInfo(GameManager.I().WhatSceneAreWeIn()).sceneOrientation;
        pla.transform.position = Player.instance.transform.position;
        pla.transform.rotation = Quaternion.Euler(0f, angle, 0f);
        npc.transform.position = pla.position + pla.forward * 2f;
        npc.transform.LookAt(pla.position + pla.right * 0.7f);
    }

    public string TextReplacer(string src)
    {
        // With no registered keys the source comes back unchanged.
        if (GameManager.I().dialogue_replaceThis == null || GameManager.I().dialogue_replaceThis.Count == 0) return src;
        string s = src;
        // Keys apply in insertion order to the running string, so a replacement that contains a
        // later key is itself replaced.
        for (int i = 0; i < GameManager.I().dialogue_replaceThis.Count; i++)
        {
            if (s.Contains(GameManager.I().dialogue_replaceThis[i]))
            {
                s = s.Replace(GameManager.I().dialogue_replaceThis[i], GameManager.I().dialogue_withThis[i]);
            }
        }
        return s;
    }

    /// <summary>
    /// The two GameManager lists are parallel, pairing key i with value i. They are created
    /// together and written at the same index. A repeated key overwrites its value instead of
    /// adding a duplicate.
    /// </summary>
    public void AddStringReplacer(string key, string replacement)
    {
        if (GameManager.I().dialogue_replaceThis == null)
        {
            GameManager.I().dialogue_replaceThis = new List<string>();
            GameManager.I().dialogue_withThis = new List<string>();
        }
        int yah = GameManager.I().dialogue_replaceThis.IndexOf(key);
        if (yah != -1)
        {
            GameManager.I().dialogue_replaceThis[yah] = key;
            GameManager.I().dialogue_withThis[yah] = replacement;
        }
        else
        {
            GameManager.I().dialogue_replaceThis.Add(key);
            GameManager.I().dialogue_withThis.Add(replacement);
        }

    }

    public void QuestStringReplacer(QuestStatus quest)
    {
        if (quest == null) return;

        // Registers the quest's item list under [itemz]. A null quest leaves any earlier value in
        // place.
        string items = quest.GetItemList();
        AddStringReplacer("[itemz]", items);
    }

    /// <summary>
    /// Saves how far a dialogue group has progressed: the group and the id of its current node.
    /// </summary>
    [System.Serializable]
    public class DialogueStatus : SaveableClass
    {
        public int node;
        public DialogueGroup dg;
        public int savedIndex { get; set; }
        public bool isSaved { get; set; }
        public void Save()
        {
            OobSave.DialogueHandlerDialogueStatus_Save save = new OobSave.DialogueHandlerDialogueStatus_Save();
            save.Save(this);
        }
    }

    public void OverridePrimaryDialogue(DialogueGroup dg, NPCName whose)
    {
        NPCStatus.Get(whose).overridenPrimaryDialogue = dg;
    }

    /// <summary>
    /// For the player's own thoughts a fresh status is always built at the group's first node,
    /// whatever resetToDefaultNode says. For an NPC the stored status for d is reused, and its node
    /// is rewound only when the group changed or a reset was requested. d must have at least one
    /// node.
    /// </summary>
    public void SetDealio(DialogueGroup d, NPCName whose, bool resetToDefaultNode = false)
    {
        if (d == null) return;

        if (whose == NPCName.playersOwnThoughts)
        {
            playersOwnThoughts = new DialogueStatus();
            if (d.referenceUUID == "82e74cd416b927d4ab3148180da0a4c8") Debug.Log("<color=blue>hereeeeeeeeeeeeeeeeeeeeeeeeeeee</color>");
            playersOwnThoughts.dg = d;
            playersOwnThoughts.node = d.nodes[0].id;
            return;
        }

        DialogueStatus ds = NPCStatus.Get(whose).GetDialogueStatus(d);
        if (ds.dg == d && resetToDefaultNode == false) return;

        ds.dg = d;
        ds.node = d.nodes[0].id;
    }


    /// <summary>
    /// The player's own-thoughts status is kept here and replaced on each SetDealio for
    /// playersOwnThoughts, not stored per NPC.
    /// </summary>
    public static DialogueStatus playersOwnThoughts = new DialogueStatus();

    void RefreshNPCStateIfAlreadyInstanced(NPCName whom)
    {
        // Only NPCs whose controller is present in the scene get their dialogue type refreshed.
        NPCController c = NPCController.Get(whom);
        if (c != null) c.RefreshDialogueType();
    }

    public void SetNPCScene(NPCName whom, SceneTag s)
    {
        NPCStatus.Get(whom).currentScene = s;
    }
}
