/*
 * Builds the friends page of the Grumboire: a list of befriendable NPCs with met ones first, each
 * cell drawn by UI_AlmanacFriend. Selecting a cell fills a details panel with portrait, hanker
 * wish, location, club and six sticker slots. Init must run first, since it orders befriendable
 * and wires the list delegates that call back into RenderNPC and SelectNPC. Deets sets curNPC,
 * which RenderSticker reads, so the details are drawn before the sticker list renders. Update
 * closes the page or steps to neighbouring pages from input.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_AlmanacFriends : UI_Panel, IRecordInstance, IGrumboirePage
{
    public static UI_AlmanacFriends instance;
    public void RecordInstance()
    {
        instance = this;
    }
    public ListBehaviourHandler npcsLbh;
    public ListBehaviourHandler stickersLbh;
    public List<NPCName> befriendable;
    public Image portrait;
    public Image portrait_bg;
    public ContainedText npcName;
    public TMP_Text currentLocation;
    public TMP_Text clubhouse;
    public TMP_Text hankerItem;
    public Image hankerItemSprite;
    public GameObject hankerRoot;

    private NPCName curNPC;

    public GameObject deets_met;
    public GameObject deets_notMet;

    public GameObject   quest;

    public void Init()
    {
        befriendable = NPCLibrary.Get().GetBefriendableNPCs(false);
        List<NPCName> item = new List<NPCName>();

        // Two passes over the same list put met NPCs first and unmet ones after, each group
        // keeping library order; for example [A unmet, B met, C met] becomes [B, C, A].
        for (int i = 0; i < befriendable.Count; i++)
        {
            NPCName p = befriendable[i];

            NPCStatus statu = NPCStatus.Get(p);

            if (statu.met)
            {
                item.Add(p);
            }
        }
        for (int i = 0; i < befriendable.Count; i++)
        {
            NPCName p = befriendable[i];

            NPCStatus statu = NPCStatus.Get(p);

            if (!statu.met)
            {
                item.Add(p);
            }
        }

        befriendable = item;

        npcsLbh.renderDelegate += RenderNPC;
        npcsLbh.selectDelegate += SelectNPC;
        npcsLbh.FillList(befriendable.Count);
        // Selecting index 0 goes through SelectNPC, so the details panel is filled as soon as the
        // list is built.
        npcsLbh.TryToSelectIndex_FallBacktoClosest(0);
    }

    public Color colorA;
    public Color colorB;

    IEnumerator RevRoutine()
    {
        yield return null;
        ReverseGridLayoutGroup(npcsLbh.transform);
    }

    public void ReverseGridLayoutGroup(Transform t)
    {
        t.GetComponent<GridLayoutGroup>().enabled = false;

        Transform[] all = new Transform[t.childCount];
        for (int i = 0; i < all.Length; i++)
        {
            all[i] = t.GetChild(i);
        }
        for (int i = 0; i < all.Length; i++)
        {
            all[i].SetAsFirstSibling();
        }
    }
    public void SelectNPC(int index, Transform root)
    {
        // The list index maps straight into befriendable, so it relies on the list having been
        // filled from the ordering built in Init.
        NPCName p = befriendable[index];
        Deets(p);
    }

    public void Deets(NPCName npc)
    {
        // Stored for RenderSticker, which looks up the NPC through this field rather than through
        // its row index.
        curNPC = npc;

        NPCStatus statu = NPCStatus.Get(npc);

        deets_met.SetActive(statu.met);
        deets_notMet.SetActive(!statu.met);

        // Unmet NPCs only switch panels; everything below assumes a met NPC.
        if (statu.met == false) { return; }

        DrawQuest(statu);

        portrait_bg.color = StaticNPCData.Get(npc).npcColors[0];
        Sprite s = StaticNPCData.Get(npc).portrait;
        portrait.sprite = s;
        portrait.rectTransform.sizeDelta = s.rect.size;
        npcName.SetText(StaticNPCData.Get(npc).visualName);

        // Same hanker rule as the cell, minus the met check, which the early return above already
        // covers.
        bool hanker = statu.hanker != null && statu.hankerRecieved == false && SystemToggle.HankerbotIsRunning();
        hankerRoot.SetActive(hanker);

        if (hanker)
        {
            hankerItem.text = statu.hanker.DisplayName(false);
            hankerItemSprite.sprite = statu.hanker.Sprite;
        }

        var npc_scene = statu == null ? null : SceneInfo.Get(statu.currentScene);
        // Falls back to "?" when the NPC's current scene has no SceneInfo.
        string npc_scene_name = npc_scene == null ? "?" : npc_scene.sceneVisualName;

        string cr = "location:<font=\"FredokaOne-Regular SDF\"> [l]</font>"
            .Replace("[l]", npc_scene_name)
            ;

        currentLocation.text = cr;

        // The sticker list is reset and refilled on every selection and always gets six slots,
        // however many stickers the NPC holds.
        stickersLbh.Reset();
        stickersLbh.renderDelegate += RenderSticker;
        stickersLbh.FillList(6);

        // The whole sticker panel is hidden when the friendship toggle is off, though the slots
        // are still filled.
        stickersLbh.transform.parent.gameObject.SetActive(SystemToggle.Friendship());

        Clubhouse c = StaticNPCData.Get(npc).clubhouse;
        string d = "<color=#5ea2ef>Club</color>: [club]"
            .Replace("[club]", TextLibrary.ClubhouseName(c))
            ;

        // NPCs without a clubhouse show their own noClubhouseReason text instead of a club line.
        clubhouse.text = c == Clubhouse.none ? StaticNPCData.Get(npc).noClubhouseReason : d;
    }

    public void DrawQuest(NPCStatus status)
    {
        bool check = false;

        quest.SetActive(check = false);

        if (check == false) { return; }

        QuestSection.Static_RenderQuest(quest.transform, status.MostRecentQuest());

    }

    public void RenderSticker(int index, Transform root)
    {
        int[] stickeras = NPCStatus.Get(curNPC).stickers;
        // Slots below the earned count show stickers, and slot len, the next one to earn, gets the
        // meter. With 2 stickers, slots 0 and 1 show earned art, slot 2 is tinted colorA with the
        // meter, and slots 3 to 5 are tinted colorB.
        int len = stickeras == null ? 0 : stickeras.Length;
        int sticker = -1;
        // A null array or an out-of-range index leaves sticker at -1, meaning not yet earned.
        if (stickeras != null && HelperMonkey.OutOfRange(index, stickeras.Length) == false)
        {
            sticker = stickeras[index];
        }

        var spr = root.Find("sticker").GetComponent<Image>();
        var no_spr = root.Find("noSticker").GetComponent<Image>();
        var meter = root.GetComponentInChildren<UI_LinearMeter>();
        meter.gameObject.SetActive(len == index);

        if (sticker == -1)
        {
            no_spr.gameObject.SetActive(true);
            // Unearned slots preview the sticker the NPC likes at that position, so stickersILike
            // needs an entry for each unearned index up to 5.
            var sticcy = StaticNPCData.Get(curNPC).stickersILike[index];
            no_spr.sprite = NPCLibrary.Get().stickers[sticcy].Sprite;
            spr.gameObject.SetActive(false);

            if (len == index)
            {
                no_spr.color = colorA;
                // The meter gets the NPC's friendship points with 80 as the second argument, and
                // it borrows the preview sprite as its image.
                meter.HardSet(NPCStatus.Get(curNPC).friendshipPoints, 80);
                meter.meterImg.sprite = no_spr.sprite;
            }
            else
            {
                no_spr.color = colorB;
            }

            return;
        }

        spr.gameObject.SetActive(true);
        spr.sprite = NPCLibrary.Get().stickers[sticker].Sprite;
        no_spr.gameObject.SetActive(false);
    }

    public void RenderNPC(int index, Transform root)
    {
        NPCName p = befriendable[index];
        root.GetComponent<UI_AlmanacFriend>().Draw(p);
    }

    private void CloseThis() { UI_GrumboireModal.Close(); BeginClose(); }
    void Update()
    {
        // Input is ignored while closing, so CloseThis does not run again on later frames.
        if (closing) { return; }

        // Cancel or Tab closes both the Grumboire modal and this panel.
        if (InputController.I().CancelBtn() || Input.GetKeyDown(KeyCode.Tab))
        {
            CloseThis();
        }

        // HotItemUp and HotItemDown step to the next or previous Grumboire page, starting from the
        // friends page.
        if (InputController.I().HotItemUp()) 
        { 
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.friends, 1);
        }
        if (InputController.I().HotItemDown())
        {
            UI_GrumboireModal.OpenNext(this, UILibrary.GrumboirePage.friends, -1);
        }
    }

    public UILibrary.GrumboirePage PageOfGrumboire() { return UILibrary.GrumboirePage.friends; }
}
