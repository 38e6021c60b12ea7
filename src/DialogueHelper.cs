/*
 * Runs a single dialogue step. It works out who is speaking and which dialogue group and node to
 * start from, then aims the camera, plays a gesture and a voice clip, expands text placeholders,
 * and writes the line into one of four speech bubble panels. ShowDialogue is the entry point: it
 * clears the shared currentDialogue, lets SetupDialogue fill the static speaker fields and pick
 * the status at talkyOrder[talkyIndex], and then reads the node through DG(). GetNPCFromNode, NPC
 * and MouthPosition resolve the speaker the same way: the node's secondaryNPC if set, otherwise
 * whoIsCurrentlyTalking. Responses come back through New_Response or EndDialogueItem, which pass
 * the current node and the chosen index to the group's SetNextDialogueItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static DialogueGroup;
using static NewCutsceneSystem;

public class DialogueHelper : MonoBehaviour
{
    /// <summary>
    /// Shared helper; I() fills it lazily and CloseIfInstanced destroys its GameObject, so it can
    /// be null between dialogues.
    /// </summary>
    public static DialogueHelper instance;

    /// <summary>
    /// Node currently on screen. ShowDialogue sets it, CameraFocus and MouthPosition read it, and
    /// EndDialogueItem passes it back to the group to advance.
    /// </summary>
    [System.NonSerialized] public DialogueNode currentNode;

    /// <summary>
    /// Looks for an existing helper in the scene first; if none is found, it creates a new
    /// GameObject named DialogueHelper carrying the component, so a helper exists after the call.
    /// </summary>
    public static DialogueHelper I()
    {
        if (instance == null)
            instance = FindObjectOfType<DialogueHelper>();

        if (instance == null)
        {
            instance = new GameObject().AddComponent<DialogueHelper>();
            instance.gameObject.name = "DialogueHelper";
        }

        return instance;
    }

    /// <summary>
    /// Closes any of the four player and NPC bubbles that are open and returns every FaceAnimator
    /// in the scene to neutral. Faces are reset even when no helper exists, because the early
    /// return only guards the Destroy of the helper object.
    /// </summary>
    public static void CloseIfInstanced()
    {
        UI_DialogueBubble_Player.CloseIfInstanced();
        UI_DialogueBubble_NPC.CloseIfInstanced();
        UI_DialogueBubble_NPC_Zoom.CloseIfInstanced();
        UI_DialogueBubble_Player_Zoom.CloseIfInstanced();


        FaceAnimator[] faceAnimators = FindObjectsOfType<FaceAnimator>();
        foreach (FaceAnimator anim in faceAnimators)
        {
            anim.StartNeutral();
        }

        if (instance == null)
            return;

        Destroy(instance.gameObject);
    }

    /// <summary>
    /// Ordered dialogue groups for the current speaker, with talkyIndex selecting the one
    /// SetupDialogue opens; being static, they outlive the helper object.
    /// </summary>
    public static DialogueGroup[] talkyOrder;
    public static DialogueGroup lateTalky;
    public static int talkyIndex = 0;

    /// <summary>
    /// Builds the order only when it is null or empty; an existing order keeps both its contents
    /// and its current index.
    /// </summary>
    void SetupTalkyOrder()
    {
        if (talkyOrder == null || talkyOrder.Length == 0)
        {
            talkyOrder = NPCStatus.Get(DialogueGroup.whoIsCurrentlyTalking).GetTalkyOrder();
            talkyIndex = 0;
        }
    }

    /// <summary>
    /// whoIsCurrentlyTalking is written first because SetupTalkyOrder, GetNPCStatus and the
    /// replacers below all read it, and talkyOrder must exist before it is indexed. For the
    /// player's own thoughts, no NPC ooblet count is registered and the fixed playersOwnThoughts
    /// dialogue is used instead of an NPC status entry.
    /// </summary>
    public void SetupDialogue(NPCName whom)
    {
        DialogueGroup.whoIsCurrentlyTalking = whom;
		if (whom != NPCName.playersOwnThoughts) {
			// Registers [oobletCount] as the speaking NPC's ooblet total in highlighted rich text;
			// an NPC with 3 ooblets turns the tag into a highlighted 3.
			DialogueHandler.I().AddStringReplacer("[oobletCount]", GraphicsLibrary.Get().HighlightRichText(StaticNPCData.Get(whom).ooblets.Length.ToString()));
		}
        // The player's count comes from NumberOfFollowBabies(true) and is registered for every
        // speaker, including the player's own thoughts.
        DialogueHandler.I().AddStringReplacer("[playerOobletCount]", GraphicsLibrary.Get().HighlightRichText(OobletManager.I().NumberOfFollowBabies(true).ToString()));
        
        SetupTalkyOrder();

        // Each other NPC named by the group is asked to stand for the dialogue; entries with no
        // controller in the scene are skipped.
        DialogueGroup.whoElseIsCurrentlyTalking = DG().AllSecondaryNPCs().ToArray();
        for (int i = 0; i < DialogueGroup.whoElseIsCurrentlyTalking.Length; i++)
        {
            if (DialogueGroup.whoElseIsCurrentlyTalking[i] == NPCName.arah)
            { Debug.Log("BUT WHY?? " + this.DG().name); }
            NPCController other = NPCController.Get(DialogueGroup.whoElseIsCurrentlyTalking[i]);
            if (other != null)
            { other.MakeNPCStandForDialogue(); }
        }


        if (whom != NPCName.playersOwnThoughts)
        {
            // Picks the status for the group at talkyIndex; that status supplies the group (dg)
            // and the starting node that ShowDialogue reads next.
            DialogueGroup.currentDialogue = GetNPCStatus().GetDialogueStatus(DialogueHelper.talkyOrder[DialogueHelper.talkyIndex]);
            DialogueGroup.NPCsMet();
        }
        else
        {
            DialogueGroup.currentDialogue = DialogueHandler.playersOwnThoughts;
        }
    }

    /// <summary>
    /// Returns the NPC controller's dialogue head hook, which CameraFocus uses as the camera target
    /// and PlayVoiceClip as the sound origin.
    /// </summary>
    public Transform GetHeadHelper(NPCName who)
    {
        return NPCController.Get(who).GetHeadHookForDialogue();
    }



    /// <summary>
    /// currentDialogue is cleared before SetupDialogue assigns it again. If the stored node index
    /// has no node, the group's first node is used. Only NPC (dialogue) and player (playerDialogue)
    /// nodes are shown; any other type is passed straight to SetNextDialogueItem with response
    /// index 0.
    /// </summary>
    public void ShowDialogue(NPCName whom)
    {
        currentDialogue = null;

        SetupDialogue(whom);

        bool startingNPCSpeakItem = false;
        int nodeIndex = currentDialogue.node;
        currentNode = DG().GetNode(nodeIndex);
        if (currentNode == null)
            currentNode = DG().nodes[0];


        // A dialogue node is an NPC line; otherwise the branch below treats the node as a player
        // line, and that choice selects the bubble type.
        if (currentNode.type == NodeType.dialogue) { startingNPCSpeakItem = true; }

        if (currentNode.type == NodeType.dialogue || currentNode.type == NodeType.playerDialogue)
        {
            NodeBegan_S(currentNode);
            // Camera, gesture and voice are set up before the text coroutine starts; CameraFocus
            // reads currentNode, so currentNode must already be assigned.
            this.CameraFocus();
            PerformGesture(currentNode);
            PlayVoiceClip(currentNode);

            bool isPlayer = !startingNPCSpeakItem;
            NPCName npcInNode = GetNPCFromNode(currentNode);
            // Placeholders are expanded before the text reaches the bubble; npcInNode is nobody
            // for player lines.
            StartCoroutine(WriteDialogueTextForCurrentNode(ApplyReplacements(currentNode.GetRichText()), isPlayer, npcInNode));

            PlayerHeadLook(currentNode);
        }
        else
        {
            DG().SetNextDialogueItem(currentNode, 0, true);
        }
    }

    /// <summary>
    /// NPC lines resolve to the node's secondaryNPC, or to the main speaker when that is nobody;
    /// player lines resolve to nobody.
    /// </summary>
    NPCName GetNPCFromNode(DialogueNode node)
    {
        if (node.type == NodeType.dialogue)
            return GetNPCFromNPC(node.secondaryNPC);

        return NPCName.nobody;
    }

    NPCName GetNPCFromNPC(NPCName who)
    {
        if (who != NPCName.nobody)
            return who;

        return DialogueGroup.whoIsCurrentlyTalking;
    }

    /// <summary>
    /// For NPC lines, sets PlayerAnimator.npcTalking to the resolved speaker's controller, keeping
    /// the previous value if no controller is found; player lines leave it unchanged.
    /// </summary>
    public void PlayerHeadLook(DialogueNode node)
    {
        if (node.type == NodeType.dialogue)
        {
            NPCName realFace = DialogueGroup.whoIsCurrentlyTalking;
            if (node.secondaryNPC != NPCName.nobody)
                realFace = node.secondaryNPC;

            NPCController face = NPCController.Get(realFace);
            PlayerAnimator.npcTalking = face ? face : PlayerAnimator.npcTalking;
        }
    }

    /// <summary>
    /// Defaults to the player's voice at the player's position, or at the world origin when no
    /// player exists. NPC lines switch to the main speaker's voice tag, or to the secondary NPC's
    /// tag when one is set, and move the source to that NPC's head if it has a controller.
    /// </summary>
    public void PlayVoiceClip(DialogueNode node)
    {
        Vector3 soundSource = Player.instance == null ? Vector3.zero : Player.instance.transform.position;
        AudioLibrary.VoiceTag voiceTag = AudioLibrary.Get().playerVoiceTag;

        if (node.type == NodeType.dialogue)
        {
            voiceTag = StaticDat().voiceTag;
            if (NPC(node) != null)
                soundSource = NPCHeadPosition(node).position;

            if (node.secondaryNPC != NPCName.nobody)
                voiceTag = StaticNPCData.Get(node.secondaryNPC).voiceTag;


        }
        AudioManager.I().PlayByVoiceTag_3D(voiceTag,
           soundSource,
            1f);
    }

    /// <summary>
    /// NPC gestures are skipped when the speaker has no controller; player gestures go through the
    /// player's animator and require Player.instance to exist.
    /// </summary>
    public void PerformGesture(DialogueNode node)
    {
        if (node.type == NodeType.dialogue)
        {
            NPCController responder = NPCController.Get(GetNPCFromNode(node));
            if (responder != null)
                responder.PerformGesture(node.gesture, node.fx);
        }

        if (node.type == NodeType.playerDialogue)
        {
            Player.instance.PA().PerformGesture(node.gesture, node.fx);
        }
    }

    Transform NPCHeadPosition(DialogueNode node)
    {
        return GetHeadHelper(GetNPCFromNode(node));
    }

    /// <summary>
    /// Uses the same speaker rule as GetNPCFromNode but without the node-type check, so it also
    /// returns a controller for player nodes.
    /// </summary>
    public NPCController NPC(DialogueNode node)
    {
        return NPCController.Get(
            node.secondaryNPC == NPCName.nobody
            ? DialogueGroup.whoIsCurrentlyTalking
            : node.secondaryNPC);
    }

    /// <summary>
    /// Returns the origin when no node is active; player lines use the player's head, and other
    /// lines use the resolved NPC's mouth.
    /// </summary>
    private Vector3 MouthPosition()
    {
        if (currentNode == null)
            return Vector3.zero;

        if (currentNode.type == NodeType.playerDialogue)
        {
            return Player.instance.head.position;
        }
        else
        {
            return NPCController.Get(currentNode.secondaryNPC == NPCName.nobody ? whoIsCurrentlyTalking : currentNode.secondaryNPC).Mouth().position;
        }
    }

    private Transform PlayerHeadPosition()
    {
        return Player.instance.GetHeadHookForDialogue();
    }

    /// <summary>
    /// Acts only in autoZoom mode. NPC lines target the speaker's head with the dialogueC setting,
    /// and player lines target the player's head hook with dialogueB. The camera is retargeted,
    /// snapped and zoomed only when the setting name or the target changes, so consecutive lines by
    /// the same speaker leave the camera alone.
    /// </summary>
    void CameraFocus()
    {
        if (DialogueHandler.zoomDialogue != DialogueHandler.ZoomType.autoZoom)
            return;

        string focusTarget = "dialogueC";

        Transform hk;

        if (currentNode.type == NodeType.dialogue)
            hk = NPCHeadPosition(currentNode);
        else
        {
            hk = PlayerHeadPosition();
            focusTarget = "dialogueB";
        }

        if (CameraLerp.instance.cameraSetting.name != focusTarget ||
            hk != CameraLerp.instance.cameraTarget)
        {
            CameraLerp.instance.ChangeTarget(hk, false);
            CameraLerp.instance.SwitchState(focusTarget);
            CameraLerp.instance.InstantSnapToState();

            //zoom in a bit further in a second
            StartCoroutine(this.ZoomSlightlyInASec());
        }
    }

    /// <summary>
    /// After one second, clones the active camera setting and adds the library's zoom and
    /// field-of-view offsets to the clone, so the shared setting asset is not modified. The copy
    /// keeps the original name, so the name comparison in CameraFocus still matches it.
    /// </summary>
    IEnumerator ZoomSlightlyInASec()
    {
        yield return new WaitForSeconds(1f);
        CameraSetting newCamZoom = CameraLerp.instance.cameraSetting;
        newCamZoom = Instantiate(newCamZoom);
        newCamZoom.instanced = true;
        newCamZoom.name = CameraLerp.instance.cameraSetting.name;
        newCamZoom.zoom = newCamZoom.zoom + GraphicsLibrary.Get().testZoomAmount;
        newCamZoom.fieldOfView = newCamZoom.fieldOfView + GraphicsLibrary.Get().testFOVAmount;
        CameraLerp.instance.SwitchState(newCamZoom);
    }

    NPCStatus GetNPCStatus()
    {
        return NPCStatus.Get(DialogueGroup.whoIsCurrentlyTalking);
    }

    StaticNPCData StaticDat()
    {
        return StaticNPCData.Get(DialogueGroup.whoIsCurrentlyTalking);
    }

    /// <summary>
    /// Returns the group of the current status, or the library's fallback group when there is no
    /// status or the status has no group; most lookups here go through it.
    /// </summary>
    DialogueGroup DG()
    {
        if (currentDialogue == null || currentDialogue.dg == null)
            return NPCLibrary.Get().fallbackDialogue;

        return currentDialogue.dg;
    }

    /// <summary>
    /// Replacements run in order: DialogueHandler's registered replacers (such as the ooblet
    /// counts) first, then NPC and player names with or without a space, then colour tags. An
    /// unknown speaker yields an empty NPC name. For example, [COL1BEGIN]hi[COLEND] becomes
    /// &lt;color=#9981c6&gt;hi&lt;/color&gt;.
    /// </summary>
    string ApplyReplacements(string sourceText)
    {
        sourceText = DialogueHandler.I().TextReplacer(sourceText);

        StaticNPCData who = StaticNPCData.Get(DialogueGroup.whoIsCurrentlyTalking);

        sourceText = sourceText
            .Replace("[NPCNAME]", who == null ? "" : who.visualName)
            .Replace("[NPC NAME]", who == null ? "" : who.visualName)


            .Replace("[PLAYERNAME]", InventoryManager.I().playerName)
            .Replace("[PLAYER NAME]", InventoryManager.I().playerName)

            .Replace("[COL1BEGIN]", "<color=#9981c6>").Replace("[COLEND]", "</color>");

        // Controller tags are processed only when the text contains *ctrl.
        if (sourceText.Contains("*ctrl"))
        {
            sourceText = CtrlModeSpecificReplacements(sourceText);
        }

        return sourceText;
    }

    /// <summary>
    /// Static, so it needs no helper instance. It first replaces the hold/press wording, then each
    /// controller keyword with its current button sprite.
    /// </summary>
    public static string CtrlModeSpecificReplacements(string sourceText)
    {
        sourceText = sourceText
            .Replace("*ctrl_holdingOrPressing*", ControlsLibrary.HoldingOrPressing())
            .Replace("*ctrl_holdOrPress*", ControlsLibrary.HoldOrPress());

        sourceText = ControlRep(sourceText, "leftBump", ControlsLibrary.LeftBump());
        sourceText = ControlRep(sourceText, "rightBump", ControlsLibrary.RightBump());



        sourceText = ControlRep(sourceText, "grumboire", ControlsLibrary.GrumboireBtn());
        sourceText = ControlRep(sourceText, "farmingMode", ControlsLibrary.FarmingModeBtn());
        sourceText = ControlRep(sourceText, "primaryBtn", ControlsLibrary.PrimaryBtnSprite());

        sourceText = ControlRep(sourceText, "altSubmit", ControlsLibrary.AltSubmitBtn());

        sourceText = ControlRep(sourceText, "submit", ControlsLibrary.SubmitBtn());

        sourceText = ControlRep(sourceText, "cancel", ControlsLibrary.CancelBtn());
        return sourceText;
    }

    /// <summary>
    /// Builds the tag from the keyword, then replaces the dark variant separately. For example,
    /// with cancel, *ctrl_cancel* gets SpriteToRichText(sprite, false) and *ctrl_dark_cancel* gets
    /// SpriteToRichText(sprite, true); the two tags do not overlap, so their order does not matter.
    /// </summary>
    static string ControlRep(string sourceText, string controlKeyword, Sprite sprite)
    {
        string toReplace = "*ctrl_control*";
        toReplace = toReplace.Replace("control", controlKeyword);

        string firstReplacement = sourceText.Replace(toReplace, ControlsLibrary.SpriteToRichText(sprite, false));

        toReplace = toReplace.Replace("*ctrl_", "*ctrl_dark_");

        string secondReplacement = firstReplacement.Replace(toReplace, ControlsLibrary.SpriteToRichText(sprite, true));

        return secondReplacement;
    }

    /// <summary>
    /// Any zoom mode other than none uses the zoom bubbles; only NPC bubbles get response
    /// buttons.
    /// </summary>
    IEnumerator WriteDialogueTextForCurrentNode(string text, bool player, NPCName who)
    {
        // Responses and their availability are read from the node up front; only the NPC branches
        // pass them on to a bubble.
        string[] responses = currentNode.GetResponses(DG());
        bool[] responsesPossible = currentNode.GetResponsesPossible(DG());


        if (player)
        {
            if (DialogueHandler.zoomDialogue != DialogueHandler.ZoomType.none)
            { UIManager.I().GetPanel<UI_DialogueBubble_Player_Zoom>(null, 0).Write_Player(text); }
            else
            { UIManager.I().GetPanel<UI_DialogueBubble_Player>(null, 0).Write_Player(text); }
        }
        else
        {
            if (DialogueHandler.zoomDialogue != DialogueHandler.ZoomType.none)
            {
                UIManager.I().GetPanel<UI_DialogueBubble_NPC_Zoom>(null, 0).Write_NPC(text, who);
                UI_DialogueBubble_NPC_Zoom.instance.SetResponses(responses, responsesPossible);
            }
            else
            {
                UIManager.I().GetPanel<UI_DialogueBubble_NPC>(null, 0).Write_NPC(text, who);
                UI_DialogueBubble_NPC.instance.SetResponses(responses, responsesPossible);
            }
        }

        // Finishes after one frame; the bubble panel does the actual writing.
        yield return null;
    }


    /// <summary>
    /// A response ends the item only once the scrolling text is complete; presses made while it is
    /// still writing do nothing.
    /// </summary>
    public void New_Response(int index, NewScrollingText cur)
    {
        if (cur.IsComplete())
            EndDialogueItem(index);
    }

    /// <summary>
    /// Passes the current node and the chosen response index to the group, which selects the next
    /// item.
    /// </summary>
    public void EndDialogueItem(int responseIndex)
    {
        DG().SetNextDialogueItem(currentNode, responseIndex, true);
    }
}
