/*
 * A speech bubble that follows the speaker's head on screen, types out a line, animates the
 * speaker's face and head, and offers response buttons. Write_Player or Write_NPC closes the other
 * side's bubbles, records who is talking and starts WriteRoutine. WriteRoutine sizes the bubble to
 * the text, types it, and then shows either the confirm tooltip or the responses set earlier by
 * SetResponses. Every frame Update moves the bubble toward the mouth and, outside
 * UI_DialogueBubble_WithinModal, handles confirm input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_NewDialogueBubble : UI_Panel
{

    public RectTransform bubbleRoot;
    public Canvas canvas;
    NPCName whoIsTalking;
    bool playerTalking;
    public float width = 300f;

    public NewScrollingText scrollingText;
    /// <summary>
    /// Read by the same index as responses, so it must be at least as long.
    /// </summary>
    string[] responses;
    bool[] possibleResponses;
    public UI_List responsesList;
    public GameObject confirmTooltip;
    public ContainedText nameContainer;
    public TMP_Text[] characterName;
    public float heightPadding = 100f;

    public void Write_Player(string text)
    {
        UI_DialogueBubble_NPC.CloseIfInstanced();
        UI_DialogueBubble_NPC_Zoom.CloseIfInstanced();

        // nobody is stored for the player; MouthPosition and FaceAnimate check playerTalking
        // instead.
        whoIsTalking = NPCName.nobody;
        playerTalking = true;
        StartCoroutine(WriteRoutine(text));

        foreach (var item in characterName)
        {
            item.text = InventoryManager.I().playerName;
        }

        nameContainer.SetText(InventoryManager.I().playerName);
    }

    IEnumerator WriteRoutine(string text)
    {
        scrollingText.DestroyChildren();

        // Swaps the typographic right single quote for an ASCII apostrophe before measuring and
        // typing.
        string text_lifted = text.Replace("’", "'");


        if (confirmTooltip != null)
            confirmTooltip.SetActive(true);

        // Responses stay hidden while the line is typing.
        ResizeResponsesTo(0);

        CalculateHeight(text_lifted);
        scrollingText.BeginWrite(text_lifted);

        FaceAnimate(scrollingText);

        // Polls once per frame until the text is fully typed or skipped.
        while (!scrollingText.IsComplete())
        {
            yield return null;
        }

        if (confirmTooltip != null)
            confirmTooltip.SetActive(!MultiResponse());
        // With no responses, or a single "null" entry, the confirm tooltip shows and no buttons
        // appear.
        ResizeResponsesTo(!MultiResponse() ? 0 : responses.Length);


    }

    private void FaceAnimate(NewScrollingText t)
    {
        FaceAnimator faceAnim = null;
        Transform headBopHook = null;

        if (playerTalking)
        {
            faceAnim = Player.instance.GetComponentInChildren<FaceAnimator>();
            headBopHook = Player.instance.head.parent;
        }
        else
        {
            FaceAnimator.GetNPCTalkersForDialogue(whoIsTalking,
                this, out faceAnim, out headBopHook);
        }

        DialogueGroup.DialogueEmote emote = DialogueGroup.DialogueEmote.none;

        // Without a current dialogue node, the emote stays none.
        if (DialogueHelper.instance != null && 
            DialogueHelper.instance.currentNode != null)
        {
            emote = DialogueHelper.instance.currentNode.emote;
        }


        if (faceAnim != null)
            faceAnim.StartTalking(t, emote);
        GetHeadBopper(headBopHook).StartTalking(t, whoIsTalking);



    }

    /// <summary>
    /// Reuses the joint's HeadBopper or adds one, so repeated lines share a single component.
    /// </summary>
    private HeadBopper GetHeadBopper(Transform joint)
    {
        var result = joint.GetComponent<HeadBopper>();
        if (result == null)
        {
            result = joint.gameObject.AddComponent<HeadBopper>();

        }
            
        return result;
    }

    /// <summary>
    /// Lays out the full text before typing so that the bubble fits the final line: fixed width and
    /// preferred height plus heightPadding. For example, a preferred height of 120 with default
    /// padding gives 300 × 220.
    /// </summary>
    public void CalculateHeight(string text)
    {
        var tmp = scrollingText.GetComponent<TMP_Text>();
        tmp.text = text;
        tmp.ForceMeshUpdate();
        float preferredValue = tmp.GetPreferredValues().y;
        
        var sizeSet = new Vector2(width, preferredValue + heightPadding);
        
        GetComponentInChildren<WobbleDriver>().OverrideDims(sizeSet);
    }

    private bool MultiResponse()
    {
        if (responses == null || responses.Length == 0)
        {
            return false;
        }
        // A single "null" string counts as having no choices.
        if (responses.Length == 1 && responses[0] == "null")
        {
            return false;
        }

        return true;
    }

    private void ResizeResponsesTo(int size)
    {
        if (responsesList == null) { return; }

        responsesList.ResizeTo(size);
        
        // size must not exceed responses.Length; each button's label and enabled state come from
        // the same index.
        for (int i = 0; i < size; i++)
        {
            responsesList.items[i].GetComponentInChildren<TMP_Text>().text = responses[i];
            if (possibleResponses[i])
            {
                responsesList.items[i].GetComponentInChildren<AltButtonJuice2>().UnDisable();
            }
            else
            {
                responsesList.items[i].GetComponentInChildren<AltButtonJuice2>().Disable();
            }
        }

        // A button is selected only when at least one exists.
        if (size == 0) { return; }
        
        UIManager.I().SelectAButton(responsesList.transform);
    }

    public void SetResponses(string[] resp, bool[] poss)
    {
        responses = resp;
        possibleResponses = poss;
    }

    public virtual void Write_NPC(string text, NPCName who)
    {
        UI_DialogueBubble_Player.CloseIfInstanced();
        UI_DialogueBubble_Player_Zoom.CloseIfInstanced();

        whoIsTalking = who;
        playerTalking = false;
        StartCoroutine(WriteRoutine(text));

        DrawNPCName(who, nameContainer, characterName);
    }

    public static void DrawNPCName(NPCName who, ContainedText tc, TMP_Text[] names)
    {
        foreach (var item in names)
        {
            item.text = StaticNPCData.Get(who).visualName;
        }

        tc.SetText(StaticNPCData.Get(who).visualName);
        
        string rainStr = RainbowText.GetRainbowText(StaticNPCData.Get(who).npcColors, StaticNPCData.Get(who).visualName); 
        // names must hold two or three entries. With three, index 1 gets the fixed colour and
        // index 2 the rainbow text; otherwise indices 0 and 1 do.
        names[names.Length == 3 ? 1 : 0].color = HelperMonkey.HexToColor(0x4c4ab0);
        names[names.Length == 3 ? 2 : 1].text = rainStr;
        
    }

    /// <summary>
    /// Frame of the last response sent. ConfirmButton ignores input on that frame so that one click
    /// does not both pick a button and advance the dialogue.
    /// </summary>
    int lastResponse = 0;
    public void ResponseFromBtn(GameObject btn)
    {
        if (btn.GetComponentInChildren<AltButtonJuice2>().IsDisabled())
        {
            return;
        }

        DialogueHelper.instance.New_Response(
            responsesList.GetIndex(btn),
            scrollingText);

        lastResponse = Time.frameCount;
    }


    const float max = 150f;
    public const float speed = 2f;

    private void Update()
    {
        if (closing) { return; }
             
        FollowMouth();

        
        

        // Bubbles inside a modal only follow the mouth and leave confirm input alone.
        if (GetType() == typeof(UI_DialogueBubble_WithinModal))
        {
            return;
        }

        ConfirmButton();

    }

    private void ConfirmButton()
    {
        if (Time.frameCount == lastResponse)
        {
            return;
        }
        

        bool usedLeftClick = InputController.I().LeftClickDown();
        // In the editor, a left click does not advance while a cutscene system exists or dialogue
        // debug mode is on; the confirm button still works.
        if (Application.isEditor && NewCutsceneSystem.instance != null)
        {
            usedLeftClick = false;
        }
        if (Application.isEditor && DeveloperSettings.Get().debugMode_dialogue)
        {
            usedLeftClick = false;
        }

        // A press while typing finishes the line. Once the line is complete, a press sends
        // response 0 only when there are no multiple choices; those go through ResponseFromBtn.
        if (InputController.I().ConfirmButton(false) || usedLeftClick)
        {
            // if current text is incomplete, end/skip it
            if (scrollingText.IsComplete())
            {

                if (!MultiResponse())
                {
                    DialogueHelper.instance.New_Response(0, scrollingText);
                    lastResponse = Time.frameCount;
                }
            }
            else
            {
                scrollingText.End();
            }
        }
    }

    public virtual void FollowMouth()
    {
        Vector2 screenPos = UIManager.I().ScreenPosition(MouthPosition(), true, canvas);
        bubbleRoot.anchoredPosition = SnapLerp(bubbleRoot.anchoredPosition,
        screenPos, Time.deltaTime * speed);
    }

    /// <summary>
    /// Jumps straight to the target when it is more than 150 units away, otherwise moves fraction
    /// t; at speed 2 and 60 fps, t is about 0.033.
    /// </summary>
    public Vector2 SnapLerp(Vector2 a, Vector2 b, float t)
    {
        if ((a - b).magnitude > max)
        {
            return b;
        }
        return Vector2.Lerp(a, b, t);
    }

    /// <summary>
    /// The player always uses the head hook; for an NPC, realMouth picks the actual mouth transform
    /// instead of the head hook.
    /// </summary>
    public Vector3 MouthPosition(bool realMouth = false)
    {
        if (playerTalking)
        {
            return Player.instance.GetHeadHookForDialogue().position;
        }
        else if (realMouth)
        {

            return NPCController.Get(whoIsTalking).Mouth().position;
        }
        else
        {
            return NPCController.Get(whoIsTalking).GetHeadHookForDialogue().position;
        }
    }

    

}
