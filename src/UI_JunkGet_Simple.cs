/*
 * Shows a sequence of rewards one page at a time and grants each one when the player confirms. Go
 * filters the incoming rewards, sets custom unlocks aside for OnPanelIsClosing, and starts
 * GoRoutine. GoRoutine animates the panel and then calls ShowReward for the first entry.
 * ShowReward dispatches on the reward type to a display method, which fills the header,
 * description, name and quantity labels and renders meshes taken from GetUIMesh. GetItems runs
 * GetItemsRoutine, which grants the shown reward, advances showingIndex, and shows the next reward
 * or begins closing; the granting flag blocks presses during its wait.
 */
using Prime31.ZestKit;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_JunkGet_Simple : UI_Panel, IRecordInstance
{
    public static UI_JunkGet_Simple instance;
    public Transform circle;
    public EaseType ease1;
    public EaseType ease2;
    public EaseType ease3;
    public EaseType ease4;
    public float duration1;
    public float duration2;
    public float duration3;
    public float duration4;
    public float wait1;
    public float wait2;
    public float wait3;
    public float wait4;
    public Transform creatureNameBox;
    /// <summary>
    /// Holds the non-null rewards other than custom unlocks, in the order given to Go; showingIndex
    /// points at the one on screen.
    /// </summary>
    Reward[] items;
    public Transform meshHook;
    int showingIndex;
    int numberOfItems;
    public ContainedText descriptionOfItem;
    public NPCName associatedNpc;
    public TMP_Text[] headerTexts;
    /// <summary>
    /// When set, GetUIMesh removes each mesh's NewNewTest component and turns on RenderUIMesh
    /// spinning instead.
    /// </summary>
    bool spin;
    bool granting;
    public void RecordInstance()
    {
        instance = this;
    }

    public void Awake()
    {
        // Requests the generic modal panel from UIManager, then recolors it through
        // UI_GenericModal.instance, which must be set by that request.
        UIManager.I().GetPanel<UI_GenericModal>(null, 0);
        UI_GenericModal.instance.RandomizeColor();
    }

    public void ForegroundForGrumboire()
    {
        //generic modal behind;
        var genericModal = UI_GenericModal.instance.transform;
        // Sorting order 150 for the generic modal and 160 for this canvas draws this panel above
        // it.
        genericModal.GetComponent<Canvas>().sortingOrder = 150;

        GetComponent<Canvas>().sortingOrder = 160;

        // Each layer gets a more negative local z (-1900, -2000, -2100), in this order: generic
        // modal, this modal, this panel.
        genericModal.Find("modal").localPosition = new Vector3(0, 0, -19 * 100f);
        transform.Find("modal").localPosition = new Vector3(0, 0, -20 * 100f);
        transform.Find("panel").localPosition = new Vector3(0, 0, -21 * 100f);
    }

    public void Go(string itemName)
    {
        // The item overloads all funnel into the Reward[] overload through Reward.Convert.
        Go(new OobletsItem[] { FullItemLibrary.Get().GetItem(itemName) });
    }

    public void Go(OobletsItem item)
    {
        Go(new OobletsItem[] { item });
    }

    public void Go(OobletsItem[] contents)
    {
        Go(Reward.Convert(contents));
    }

    List<Reward> customUnlocks;
    /// <summary>
    /// UnlockCustomUnlock replaces the "[msg]" token with the unlock's message to build the alert
    /// text.
    /// </summary>
    public const string unlockPrefix = "Unlock: [msg]";
    public GameObject recipePrefab;
    public GameObject blueprintPrefab;
    public void Go(Reward[] reward, NPCName npc = NPCName.nobody, bool spinOrFlap = false)
    {
        List<Reward> newList = new List<Reward>();
        customUnlocks = new List<Reward>();
        foreach (var r in reward)
        {
            // Null entries are dropped, and custom unlocks go to customUnlocks rather than
            // becoming pages.
            if (r == null)
            {
                continue;
            }

            if (r.rewardType == Reward.RewardType.customUnlock)
            {
                customUnlocks.Add(r);
            }
            else
            {
                newList.Add(r);
            }
        }

        // If only nulls or custom unlocks were passed, the panel closes at once with no pages.
        if (newList.Count == 0)
        {
            BeginInstantClose();
            return;
        }

        // The quantity label stays hidden until a display method shows it for a quantity of 2 or
        // more.
        quantity_text.transform.parent.gameObject.SetActive(false);

        spin = spinOrFlap;
        associatedNpc = npc;
        showingIndex = 0;
        // Reset so the first confirm press on the new list is accepted.
        granting = false;
        items = newList.ToArray();
        numberOfItems = items.Length;
        StartCoroutine(GoRoutine());
    }

    IEnumerator GoRoutine()
    {
        // The name box starts at zero scale so it grows in after wait2.
        creatureNameBox.transform.localScale = Vector3.zero;
        circle.ZKlocalScaleTo(Vector3.one * 1.551072f, duration3).setEaseType(ease3).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(wait2);
        creatureNameBox.transform.ZKlocalScaleTo(new Vector3(1, 1, 1) * 1.5f, duration2).setEaseType(ease2).setIsTimeScaleIndependent().start();
        yield return new WaitForSecondsRealtime(wait1);
        // items is non-empty here, because Go returns early when no pages remain.
        ShowReward(items[showingIndex]);
    }

    public void ShowReward(Reward reward)
    {
        // A type not listed here changes nothing on screen, but the sound below still plays.
        switch (reward.rewardType)
        {
            case Reward.RewardType.item:
                ShowInventoryItem(reward);
                break;

            case Reward.RewardType.money:
            case Reward.RewardType.moneyAsPercentOfSomething:
                ShowMoney(reward);
                break;

            case Reward.RewardType.sticker:
                ShowStickers(reward, this.associatedNpc);
                break;

            case Reward.RewardType.badge:
                ShowBadge(reward);
                break;

            case Reward.RewardType.recipe:
                ShowRecipe(reward);
                break;
        }

        AudioManager.I().PlaySequence(AudioLibrary.Get().junkGet);
    }

    public override void OnPanelIsClosing()
    {

        // Deferred custom unlocks are applied when the panel closes, in the order they were
        // received.
        if (customUnlocks != null)
        {
            for (int i = 0; i < customUnlocks.Count; i++)
            {
                UnlockCustomUnlock(customUnlocks[i].customUnlockType, customUnlocks[i].customUnlockDescription_nonLocalized);
            }
        }

        var renders = GetComponentsInChildren<RenderUIMesh>();
        foreach (var r in renders)
        {
            r.End();
        }

        // Also closes the generic modal requested in Awake.
        UI_GenericModal.CloseIfInstanced();
    }

    /// <summary>
    /// Applies an unlock's effect to world, shop or player state, then queues an alert built from
    /// unlockPrefix; it is static, so it works without a panel instance.
    /// </summary>
    public static void UnlockCustomUnlock(Reward.CustomUnlock unlock, string msg)
    {
        string alertMessage = msg;

        switch (unlock)
        {
            // Both values set quest board tier 2; each quest board tier change is followed by
            // QuestBoardQuest.NewDay.
            case Reward.CustomUnlock.questboardLevel2:
            case Reward.CustomUnlock.plennysLevel3:
                WorldManager.I().questBoardTier = 2;
                QuestBoardQuest.NewDay();
                break;

            case Reward.CustomUnlock.plennysLevel4:
                WorldManager.I().questBoardTier = 3;
                QuestBoardQuest.NewDay();
                break;            

            case Reward.CustomUnlock.plennysLevel2:
                WorldManager.I().questBoardTier = 1;
                QuestBoardQuest.NewDay();
                break;

            case Reward.CustomUnlock.reconstitooterLvl2:
                WorldManager.I().reconstitooterLvl = 2;
                break;
            case Reward.CustomUnlock.reconstitooterLvl3:
                WorldManager.I().reconstitooterLvl = 3;
                break;

            case Reward.CustomUnlock.wildOobletsUnlockA:
                WorldManager.I().UnlockTier(OobletTier.badgetown_unlockA);
                break;
            case Reward.CustomUnlock.wildOobletsUnlockB:
                WorldManager.I().UnlockTier(OobletTier.badgetown_unlockB);
                break;
            case Reward.CustomUnlock.wildOobletsUnlockC:
                WorldManager.I().UnlockTier(OobletTier.badgetown_unlockC);
                break;
            case Reward.CustomUnlock.wildOobletsUnlockD:
                WorldManager.I().UnlockTier(OobletTier.badgetown_unlockD);
                break;
            case Reward.CustomUnlock.wildOobletsUnlockE:
                WorldManager.I().UnlockTier(OobletTier.badgetown_unlockE);
                break;

            case Reward.CustomUnlock.moreSeedsI:
                ShopManager.I().meedsSeedsTier = 1;
                // The seed shop restocks immediately only when the player is not in the seed shop
                // scene.
                if (GameManager.I().WhatSceneAreWeIn() != SceneTag.seedShop)
                {
                    ShopManager.I().seedShop.TryReplenish();
                }
                break;


            case Reward.CustomUnlock.moreClothingI:
                ShopManager.I().clothingShopTier = 1;
                break;
            case Reward.CustomUnlock.moreClothingII:
                ShopManager.I().clothingShopTier = 2;
                break;
            case Reward.CustomUnlock.moreClothingIII:
                ShopManager.I().clothingShopTier = 3;
                break;
            case Reward.CustomUnlock.moreHairI:
                ShopManager.I().hairShopTier = 1;
                break;
            case Reward.CustomUnlock.moreHairII:
                ShopManager.I().hairShopTier = 2;
                break;
            case Reward.CustomUnlock.moreHairIII:
                ShopManager.I().hairShopTier = 3;
                break;
            case Reward.CustomUnlock.moreDecorI:
                ShopManager.I().decorTier = 1;
                break;
            case Reward.CustomUnlock.moreDecorII:
                ShopManager.I().decorTier = 2;
                break;
            case Reward.CustomUnlock.moreFurnitureI:
                ShopManager.I().furnitureShopTier = 1;
                break;
            case Reward.CustomUnlock.moreFurnitureII:
                ShopManager.I().furnitureShopTier = 2;
                break;
            case Reward.CustomUnlock.moreFurnitureIII:
                ShopManager.I().furnitureShopTier = 3;
                break;

            case Reward.CustomUnlock.biggerFarm:
                WorldItemManager.I().UpgradeFarmToSize_1();
                break;

            case Reward.CustomUnlock.biggerhotbar:
                InventoryManager.I().playerCharacterProperties.hotbarSizeModifier = 5;
                break;

            case Reward.CustomUnlock.moreEnergy:
                // Sets energy to a fixed 156 rather than adding to it.
                InventoryManager.I().playerCharacterProperties.energy = Mathf.RoundToInt(156f);
                break;

            case Reward.CustomUnlock.fasterRun:
                InventoryManager.I().playerCharacterProperties.walkSpeedModifier1 = true;
                break;

            case Reward.CustomUnlock.fasterRun2:
                InventoryManager.I().playerCharacterProperties.walkSpeedModifier2 = true;
                break;

            // An unknown unlock logs an error, and its alert shows "error!" in place of msg.
            default:
                alertMessage = "error!";
                Debug.LogError("no unlock defined for: " + unlock.ToString());
                break;
        }


        UI_QueuedAlert.NewAlert_B(unlockPrefix.Replace("[msg]", alertMessage));
    }

    public void ShowBadge(Reward reward)
    {
        HeaderText("A badge?");

        descriptionOfItem.gameObject.SetActive(true);

        // The badge tag is carried in the reward's quantity field and cast to Badges.BadgeTag.
        Badges.BadgeTag tag = (Badges.BadgeTag)reward.quantity;
        descriptionOfItem.SetText(Badges.BadgeObject.Get(tag).ProgressString());

        itemName_text.gameObject.SetActive(true);
        itemName_text.SetText(Badges.BadgeObject.Get(tag).badgeName);

        var m = GetUIMesh(1)[0];
        m.sizeMultiplier = 2;
        // Badge box mesh 0 is drawn through the UI mesh; mesh 1 is built below as a child on layer
        // 5 (Unity's UI layer) and eases from 130° about x to its rest rotation over 1.5 s.
        m.Render(GraphicsLibrary.Get().badgeBoxMeshes[0], GraphicsLibrary.Get().biggerSwatch);
        // These NewNewTest values are the same ones ShowRecipe uses.
        NewNewTest test = m.GetComponent<NewNewTest>();
        test.x = false;
        test.yMultiplier = 24;
        test.zMultiplier = 10;
        test.offset = new Vector3(-50, 0, 0);
        test.ySpeed = 5;

        var devc = HelperMonkey.MakeMesh(GraphicsLibrary.Get().badgeBoxMeshes[1]);
        devc.layer = 5;
        devc.transform.SetParent(m.GetRendereredMesh().transform, false);
        devc.transform.localRotation = Quaternion.Euler(130, 0, 0);
        devc.transform.ZKlocalRotationTo(Quaternion.identity, 1.5f).setEaseType(EaseType.BackOut).setIsTimeScaleIndependent().start();


        // The badge sprite is added as a new Image under the mesh, at native size, tilted 90°
        // about x and placed at (0, 12, -148).
        var imme = new GameObject().AddComponent<Image>();
        imme.transform.SetParent(m.transform, false);
        imme.sprite = Badges.BadgeObject.Get(tag).graphic;
        imme.SetNativeSize();
        RectTransform t = imme.transform as RectTransform;
        t.localEulerAngles = new Vector3(90, 0, 0);
        t.anchoredPosition3D = new Vector3(0, 12, -148);

    }

    public void ShowRecipe(Reward reward)
    {
        // The reward's item must be a CraftingRecipe; the as cast gives null otherwise.
        CraftingRecipe recipe = reward.item as CraftingRecipe;

        descriptionOfItem.gameObject.SetActive(true);
        descriptionOfItem.SetText(recipe.outItem.itm.GetDescription());

        HeaderText(recipe.isBlueprint? "Nice! A blueprint!" : "Nice! A recipe!");

        itemName_text.gameObject.SetActive(false);

        var m = GetUIMesh(1)[0];
        m.sizeMultiplier = 4;
        m.Render(recipe.isBlueprint ? GraphicsLibrary.Get().blueprintCardMesh : GraphicsLibrary.Get().recipeCardMesh, GraphicsLibrary.Get().unlitSwatch);
        NewNewTest test = m.GetComponent<NewNewTest>();
        test.x = false;
        test.yMultiplier = 24;
        test.zMultiplier = 10;
        test.offset = new Vector3(-50, 0, 0);
        test.ySpeed = 5;

        // The blueprint or recipe card prefab is parented to the rendered mesh, and its two
        // sprites and name label are filled from the recipe's output item.
        var c = GameObject.Instantiate(recipe.isBlueprint ? blueprintPrefab : recipePrefab, m.GetRendereredMesh().transform).transform;
        c.Find("sprite1").GetComponent<Image>().sprite = recipe.outItem.itm.Sprite;
        c.Find("sprite2").GetComponent<Image>().sprite = recipe.outItem.itm.Sprite;
        c.Find("itemName").GetComponent<TMP_Text>().text = recipe.outItem.itm.DisplayName();
    }

    public void ShowStickers(Reward reward, NPCName whose)
    {
        // One item per unit of quantity; with no NPC, each one is the "hyperglob" item.
        OobletsItem[] gis = new OobletsItem[reward.quantity];
        for (int i = 0; i < reward.quantity; i++)
        {
            if (whose == NPCName.nobody)
            {
                gis[i] = FullItemLibrary.Get().GetItem("hyperglob");
            }
            else
            {
                // Stickers are earned here as they are shown: each iteration asks the NPC for its
                // next sticker index and marks it earned, and GetItem has no sticker case.
                int nextStickerIndex = NPCStatus.Get(whose).NextSticker();
                gis[i] = NPCLibrary.Get().stickers[nextStickerIndex];
                NPCStatus.Get(whose).EarnSticker(nextStickerIndex);
            }
        }

        // GetUIMesh returns exactly reward.quantity meshes, so they pair one to one with gis.
        var meshes = GetUIMesh(reward.quantity);
        for (int i = 0; i < meshes.Length; i++)
        {
            var m = meshes[i];
            var g = gis[i];
            m.sizeMultiplier = 2 * g.GetJunkGetSizeMultiplier();
            if (g.useReplacementTexture)
            {
                m.Render(g.GetMesh(), null, g.GetTexture());
            }
            else
            {
                m.Render(g.GetMesh(), GraphicsLibrary.Get().justForGummies);
            }
            
        }

        itemName_text.gameObject.SetActive(false);
    }

    void ShowInventoryItem(Reward reward)
    {
        // A reward with no item leaves the page unchanged.
        if (reward.item == null)
        {
            return;
        }
        ShowInventoryItem(reward.item, reward.quantity);
    }

    /// <summary>
    /// Writes all four header copies, so headerTexts needs at least four entries.
    /// </summary>
    void HeaderText( string t)
    {
        headerTexts[0].text = t;
        headerTexts[1].text = t;
        headerTexts[2].text = t;
        headerTexts[3].text = t;
    }

    void ShowInventoryItem(OobletsItem item, int quantity)
    {
        descriptionOfItem.gameObject.SetActive(true);

        HeaderText("ok cool.");
        descriptionOfItem.SetText(item.GetDescription());

        var m = GetUIMesh(1)[0];
        item.RenderUIMesh(m);


        itemName_text.gameObject.SetActive(true);
        itemName_text.SetText(item.DisplayName());

        // Shown only for 2 or more: quantity 1 hides the label, while 3 shows "x3".
        quantity_text.transform.parent.gameObject.SetActive(quantity >= 2);
        quantity_text.text = "x" + quantity.ToString();
    }
    public ContainedText itemName_text;
    public TMP_Text quantity_text;
    public UI_List uiMeshes;
    /// <summary>
    /// Recycles uiMeshes to hold exactly quantity entries and returns their RenderUIMesh components
    /// in list order.
    /// </summary>
    RenderUIMesh[] GetUIMesh(int quantity)
    {
        uiMeshes.Reset();
        uiMeshes.ResizeTo(quantity);

        RenderUIMesh[] allRenders = new RenderUIMesh[quantity];
        for (int i = 0; i < quantity; i++)
        {
            allRenders[i] = uiMeshes.items[i].GetComponent<RenderUIMesh>();

            if (spin)
            {
                var x = allRenders[i].GetComponentInChildren<NewNewTest>();
                if (x)
                {
                    // With NewNewTest removed, the spin flag alone drives the motion.
                    Destroy(x);
                }
                allRenders[i].spin = true;
            }
        }

        return allRenders;
    }

    void ShowMoney(Reward reward)
    {
        descriptionOfItem.gameObject.SetActive(false);

        HeaderText("Gummies!");
        GetUIMesh(1)[0].Render(GraphicsLibrary.Get().gummiesMesh, GraphicsLibrary.Get().justForGummies);
        itemName_text.gameObject.SetActive(false);

        // The gummies mesh is the same for any amount; only the label shows the number, and only
        // for 2 or more.
        quantity_text.transform.parent.gameObject.SetActive(reward.quantity >= 2);
        quantity_text.text = "x" + reward.quantity.ToString();
    }

    /// <summary>
    /// Ignored while opening, closing or granting, so a confirm press cannot grant a reward twice
    /// or grant one before it is shown.
    /// </summary>
    public void GetItems()
    {
        if (opening || closing || granting)
        {
            return;
        }
        StartCoroutine(GetItemsRoutine());
    }

    /// <summary>
    /// Only the money, item and recipe types grant anything here, and an item is added only when it
    /// is a CollectableItem.
    /// </summary>
    void GetItem(Reward reward)
    {
        if (reward.rewardType == Reward.RewardType.money)
        {
            InventoryManager.I().RecieveMoney(reward.quantity);
        }

        if (reward.rewardType == Reward.RewardType.item)
        {
            if (reward.item is CollectableItem)
                InventoryManager.PlayerInv().Add(reward.item as CollectableItem, reward.quantity);
        }

        if (reward.rewardType == Reward.RewardType.recipe)
        {
            (reward.item as CraftingRecipe).Unlock();
        }
    }

    IEnumerator GetItemsRoutine()
    {
        // If showingIndex is out of range for items, the panel closes instead of granting.
        if (HelperMonkey.OutOfRange(showingIndex, items.Length))
        {
            BeginClose();
            yield break;
        }
        // granting stays set through the 0.3 s realtime wait, so GetItems ignores presses until it
        // ends.
        granting = true;
        GetItem(items[showingIndex]);
        showingIndex++;
        yield return new WaitForSecondsRealtime(0.3f);
        granting = false;

        // With 2 rewards, the first press grants index 0 and shows index 1; the second grants
        // index 1, reaches 2 and begins closing.
        if (showingIndex >= numberOfItems)
        {
            BeginClose();
            yield break;
        }
        else
        {
            ShowReward(items[showingIndex]);
        }
    }

    /// <summary>
    /// True when no panel has recorded itself or the recorded one is closing.
    /// </summary>
    public static bool ClosedOrClosing()
    {
        if (instance == null)
        {
            return true;
        }

        if (instance.closing)
        {
            return true;
        }

        return false;
    }
}
