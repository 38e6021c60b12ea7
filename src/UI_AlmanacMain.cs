/*
 * Main page of the grumboire. It shows the player's portrait and name and a list of the current
 * quests, and moves to neighbouring pages or closes the book on input. Init fills the page;
 * RenderQuest is the list's callback for each row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_AlmanacMain : UI_Panel, IRecordInstance, IGrumboirePage
{
    public static UI_AlmanacMain instance;

    public ListBehaviourHandler questsLbh;
    public GameObject noQuests;
    public RawImage portrait;
    public TMP_Text[] playerName;
    private List<QuestStatus> quests;
    public void RecordInstance()
    {
        instance = this;
    }
    public UILibrary.GrumboirePage PageOfGrumboire() { return UILibrary.GrumboirePage.main; }
    public float lastPortrait;



    /// <summary>
    /// Cancel or Tab closes both the book and this page. Hot-item up and down step one page forward
    /// or back through OpenNext, which also closes this panel. Nothing reacts while the panel is
    /// closing.
    /// </summary>
    public void Update()
    {
        if (closing) return;
        if (InputController.I().CancelBtn() || Input.GetKeyDown(KeyCode.Tab))
        {
            UI_GrumboireModal.Close();
            BeginClose();
        }
        if (InputController.I().HotItemUp())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.main, 1);
        }
        if (InputController.I().HotItemDown())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.main, -1);
        }
    }

    



    /// <summary>
    /// Yields a frame after preparing the portrait setup, and another after creating the UI player
    /// if it is missing, before rendering the portrait texture.
    /// </summary>
    private System.Collections.IEnumerator MakePortrait()
    {
        GraphicsLibrary.Get().PrepareForPortraitOfPlayer();
        yield return null;
        if (UIPlayer.instance == null)
        {
            UIPlayer.I();
            yield return null;
        }

        portrait.texture = GraphicsLibrary.Get().MakePortraitOfPlayer();
    }

    private void Start()
    {
        UIManager.I().GetPanel<UI_GrumboireModal>();
        UI_GrumboireModal.PageNumber(UILibrary.GrumboirePage.inventory);
    }

    /// <summary>
    /// The "no quests" marker is only ever switched on here and is never hidden, so it stays as the
    /// prefab set it when quests exist.
    /// </summary>
    public void Init()
    {
        // Cosmetic stuff
        StartCoroutine(MakePortrait());

        quests = QuestManager.I().quests;
        
        if(quests == null || quests.Count == 0) noQuests.SetActive(true);

        foreach (TMP_Text t in playerName)
        {
            t.text = InventoryManager.I().playerName;
        }
        // Needs at least two name labels; the rainbow effect is applied to the second one only.
        RainbowText.RenderRainbowText(GraphicsLibrary.Get().rainbowText, playerName[1]);

        //Init list of Quests
        questsLbh.renderDelegate += RenderQuest;
        // Reads the count from the cached quest list; a missing list fills no rows.
        questsLbh.FillList(quests == null ? 0 : quests.Count);
    }

    

    /// <summary>
    /// The list calls this once per row index up to the count given to FillList. It indexes the
    /// cached quest list, which must not change length while the rows render.
    /// </summary>
    public void RenderQuest(int index, Transform root)
    {
        quests[index].SetDesc();
        
        //content
        var tmp = root.Find("btn/text").GetComponent<TMP_Text>();
        tmp.text = quests[index].QuestDescription();

        //portrait and color
        ColorQuest(root.Find("btn"),quests[index]);

        if (quests[index].npc != NPCName.nobody)
        {
            var portrait = root.Find("portrait").GetComponent<Image>();
            portrait.sprite = StaticNPCData.Get(quests[index].npc).portrait;
            portrait.SetNativeSize();
        }
        else
        {
            // A quest with no NPC hides the portrait slot instead of leaving the prefab's sprite
            // showing.
            root.Find("portrait").gameObject.SetActive(false);
        }
    }


    public void ColorQuest(Transform btn, QuestStatus quest)
    {
        // The modulo wraps the quest's colour number into the palette. For example, colour 7 with
        // 5 colours picks colour 2.
        btn.GetComponent<Image>().color = QuestLibrary.Get().questColours[quest.color % QuestLibrary.Get().questColours.Length].B;
    }
}
