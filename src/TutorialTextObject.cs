/*
 * Describes one tutorial message and shows or closes it in one of two ways. When npcSayingIt is
 * set, the message is spoken by that NPC in the modal dialogue bubble; otherwise it goes through
 * the tutorialised text panel. Showing it also makes it TutorialTextLibrary.current.
 */
using UnityEngine;

[System.Serializable]
public class TutorialTextObject
{
    [TextArea(3, 20)]
    public string[] texts;
    public Vector2 position;
    public Vector2 size;
    public bool usesArrow;
    public Vector2[] arrowPos_l;
    public int[] arrowRot_l;
    public SpecialBehaviour specialBehaviour = SpecialBehaviour.none;
    public enum SpecialBehaviour
    {
        none,
        showCards,
        showBeats
    }
    public UI_TutorializedText.TutorializedTextType type;

    public NPCName npcSayingIt;

    public void ShowIfNotShowing()
    {
        TutorialTextLibrary.current = this;
        if (npcSayingIt != NPCName.nobody)
        {
            // The panel is fetched first so its static instance exists before the bubble's
            // bottomLeft anchor is looked up.
            UIManager.I().GetPanel<UI_DialogueBubble_WithinModal>();
            Transform at = UI_DialogueBubble_WithinModal.instance.transform.Find("bottomLeft");
            UINPC.Get(npcSayingIt, at);
            // The NPC path writes only the first entry of texts.
            UIManager.I().GetPanel<UI_DialogueBubble_WithinModal>().Write_NPC(texts[0], npcSayingIt);
            UI_DialogueBubble_WithinModal.instance.customHk = UINPC.Gat(npcSayingIt).mouth;
            return;
        }
        UI_TutorializedText.ShowIfNotShowing(this);
    }

    public void End()
    {
        if (npcSayingIt == NPCName.nobody)
        {
            UI_TutorializedText.End();
            return;
        }
        UINPC.End(npcSayingIt);
        UI_DialogueBubble_WithinModal.instance.BeginClose();
    }
}
