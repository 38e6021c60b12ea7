/*
 * Shows a shop where the player spends sparkle points (named by the zowie item) on rewards from
 * WishiesStore, and switches to the shop's music for as long as it is open. Init subscribes the
 * render, select, deselect and submit callbacks to the list handler and then calls Refresh.
 * Refresh reloads and filters the reward list and refills the list, which draws each entry through
 * DrawReward. Submitting an entry stores it in selectedRew and opens a confirmation dialog, which
 * calls DoBuyReward. DoBuyReward records the reward, grants it, takes the cost and refreshes
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Rewired.Integration.UnityUI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Badges;

public class UI_SparkleSpend : UI_Panel, IRecordInstance
{
    public static UI_SparkleSpend instance;
    /// <summary>
    /// List handler whose callbacks are wired up in Init; FillList in Refresh sets the number of
    /// entries it draws.
    /// </summary>
    public ListBehaviourHandler rewardlbh;
    /// <summary>
    /// Filtered rewards currently shown; list indexes passed to the callbacks index into this
    /// array, so it must only change through Refresh.
    /// </summary>
    public Badges.BadgeLibrary.FlatReward_Sparkles[] rewards;
    public SimpleScroller2 scroller;
    public Color lockedColor;
    public Color affordColor;
    public Color cantAffordColor;
    public NumberLibrary.ColourPairing recipe;
    public NumberLibrary.ColourPairing blueprint;
    public NumberLibrary.ColourPairing unlock;
    public NumberLibrary.ColourPairing locked;
    public NumberLibrary.ColourPairing item;
    /// <summary>
    /// Music that was playing before Init, restored when the panel closes or is destroyed.
    /// </summary>
    MusicTag oldMusic;
    public MusicTag music;
    public UI_LinearMeter meter;
    public TMP_Text xpText_total;
    public TMP_Text levelText;
    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// Reward picked in SubmitReward and read later by DoBuyReward when the confirmation dialog
    /// fires.
    /// </summary>
    Badges.BadgeLibrary.FlatReward_Sparkles selectedRew;
    public TMP_Text zowiesText;
    public RenderUIMesh zowiesIcon;
    public float fadeSpeed1;
    public float fadeSpeed2;

    public void Init()
    {
        // The current music is saved before switching so the closing handlers can transition back
        // to it.
        oldMusic = MusicManager.I().currentMusic;
        MusicManager.I().TransitionToThisMusic(music, fadeSpeed1, fadeSpeed2);
        zowiesIcon.Render(ItemLibrary.Get().zowie.GetUIMesh(), GraphicsLibrary.Get().biggerSwatch);

        RenderXP();

        // These callbacks must be subscribed before Refresh so that FillList draws each entry
        // through DrawReward.
        rewardlbh.renderDelegate += DrawReward;
        rewardlbh.selectDelegate += SelectReward;
        rewardlbh.deselectDelegate += DeselectReward;
        rewardlbh.submitDelegate += SubmitReward;

        Refresh();
    }

    void DeselectReward(int index, Transform root)
    {
        UI_FloatingItemDescriber.CloseIfInstanced();
    }
    /// <summary>
    /// Builds the floating description for the highlighted entry, placed next to the entry's
    /// AltButtonJuice2.
    /// </summary>
    void SelectReward(int index, Transform root)
    {
        Badges.BadgeLibrary.FlatReward_Sparkles spark = rewards[index];
        // The placeholder entry for level-locked rewards has no description.
        if(spark.id == "moreAvailable")
        {
            return;
        }
        CollectableItem collectableThing = spark.Item();


        // Rewards without an item, such as custom unlocks, use their text description instead, and
        // the describer is closed if that text is empty.
        if (collectableThing == null)
        {
            string desc = spark.description;
            if (string.IsNullOrEmpty(desc))
            {
                UI_FloatingItemDescriber.CloseIfInstanced();
                return;
            }


            UIManager.I().GetPanel<UI_FloatingItemDescriber>().Position(root.GetComponentInChildren<AltButtonJuice2>().transform).Mode_None().CustomDescription(desc, spark.reward.customUnlockDescription2_nonLocalized, spark.Tag());
            return;
        }

        UIManager.I().GetPanel<UI_FloatingItemDescriber>().Position(root.GetComponentInChildren<AltButtonJuice2>().transform).Mode_None().DescribeThis(collectableThing);
        UI_FloatingItemDescriber.instance.describer.RenderTag(spark.Tag());
    }
    void RenderXP()
    {
        UI_Inventory.RenderXP(meter, xpText_total, levelText);
    }
    /// <summary>
    /// Draws one list entry. The "moreAvailable" placeholder is drawn as a locked tile with no name
    /// or cost. Real rewards are coloured and drawn by reward type and show their cost.
    /// </summary>
    public void DrawReward(int index, Transform root)
    {
        root.Find("btn/unlock_sprite");
        Transform locked = root.Find("btn/locked");
        Transform itemTypeRoot = root.Find("btn/item");
        locked.gameObject.SetActive(false);
        itemTypeRoot.gameObject.SetActive(false);
        // Only the placeholder counts as locked here, because FilterOutEarnedOrHidden has already
        // removed every other reward that is not available yet.
        bool unlocked = rewards[index].id != "moreAvailable";
        RenderUIMesh msh = root.GetComponentInChildren<RenderUIMesh>(true);

        CraftingRecipe cra = unlocked ? rewards[index].reward.item as CraftingRecipe : null;
        
        root.Find("btn/itemName1").gameObject.SetActive(unlocked);
        root.Find("btn/itemName2").gameObject.SetActive(unlocked);

        string str = GetDesc(rewards[index]);
        if (unlocked)
        {
            // Each type uses its own colour pair: A colours the button and B colours the name
            // text. Recipes use the blueprint pair when the recipe is a blueprint.
            switch (rewards[index].reward.rewardType)
            {
                case Reward.RewardType.customUnlock:
                    ColorBtn(unlock.A, root, unlock.B);
                    DrawUnlock(rewards[index], msh);
                    break;
                case Reward.RewardType.item:
                    ColorBtn(item.A, root, item.B);
                    DrawItem(rewards[index].reward, itemTypeRoot, msh);
                    break;
                case Reward.RewardType.recipe:
                    if(cra.isBlueprint)
                    {
                        ColorBtn(blueprint.A, root, blueprint.B);
                    }
                    else
                    {
                        ColorBtn(recipe.A, root, recipe.B);
                    }
                    DrawRecipe(rewards[index].reward, msh);
                    break;
            }
            SetText("itemName1", root, str);
            SetText("itemName2", root, str);
        }
        else
        {
            ColorBtn(lockedColor, root, Color.black);
            DrawLocked(rewards[index].reward, locked, rewards[index].lockedUntilLevel);
        }

        int cost = rewards[index].cost;
        // Example: a cost of 30 with 25 sparkles uses cantAffordColor and stops the shimmer; with
        // 30 or more sparkles it uses affordColor and the shimmer runs.
        bool canAfford = cost <= SparkleNum();
        Transform costRoot = root.Find("btn/cost");
        costRoot.gameObject.SetActive(unlocked);
        if (unlocked)
        {
            costRoot.GetComponent<Image>().color = canAfford ? affordColor : cantAffordColor;
            costRoot.GetComponentInChildren<ButtonShimmer>().go = canAfford;
            costRoot.gameObject.GetComponentInChildren<TMP_Text>().text = cost.ToString() + " " + ItemLibrary.Get().zowie.DisplayName();
        }
    }
    /// <summary>
    /// Builds the entry's display name. For a recipe it is the output item's name followed by "
    /// blueprint" or " recipe". A null reward or any other reward type gives "err".
    /// </summary>
    private string GetDesc(BadgeLibrary.FlatReward_Sparkles flatReward_Sparkles)
    {
        if (flatReward_Sparkles.reward == null) return "err";

        switch (flatReward_Sparkles.reward.rewardType)
        {
            case Reward.RewardType.customUnlock:
                return flatReward_Sparkles.reward.customUnlockDescription2_nonLocalized;
            case Reward.RewardType.item:
                return flatReward_Sparkles.reward.item.DisplayName(false);
            case Reward.RewardType.recipe:
                CraftingRecipe cra = (CraftingRecipe)flatReward_Sparkles.reward.item;
                return cra.outItem.itm.DisplayName(false) + (cra.isBlueprint ? " blueprint" : " recipe");
        }
        return "err";
    }
    /// <summary>
    /// Shows the locked overlay with text naming the player's next level, i.e. the current
    /// PlayerLevel plus one.
    /// </summary>
    void DrawLocked(Reward reward, Transform lockedRoot, int level)
    {
        lockedRoot.gameObject.SetActive(true);
        string unlockText = "more available at level <voffset=-4><size=200%><color=#FD372F>[n]</color></size></voffset>";
        unlockText = unlockText.Replace("[n]", (InventoryManager.I().PlayerLevel + 1).ToString());
        SetText("text", lockedRoot, unlockText);
    }
    /// <summary>
    /// Custom unlocks only get an icon when overrideMesh is set; otherwise the mesh renderer is
    /// left as it is.
    /// </summary>
    void DrawUnlock(BadgeLibrary.FlatReward_Sparkles reward, RenderUIMesh msh)
    {
        if (reward.overrideMesh != null)
        {
            msh.sizeMultiplier = reward.overrideMesh_sizeMultiplier;
            msh.Render(GraphicsLibrary.GetCentered(reward.overrideMesh), GraphicsLibrary.Get().biggerSwatch);
        }
    }
    /// <summary>
    /// Sets the normal, highlighted, pressed and disabled colours to the same value, so the button
    /// keeps one colour in every state. The second colour goes only to the itemName1 text, if that
    /// child exists.
    /// </summary>
    void ColorBtn(Color color, Transform root, Color colorb)
    {
        Button btn = root.GetComponentInChildren<Button>();
        var colors = btn.colors;
        colors.normalColor = color;
        colors.highlightedColor = color;
        colors.pressedColor = color;
        colors.disabledColor = color;
        btn.colors = colors;

        Transform itmName = root.Find("btn/itemName1");
        if(itmName == null)
        {
            return;
        }
        itmName.GetComponent<TMP_Text>().color = colorb;
    }
    void DrawRecipe(Reward rew, RenderUIMesh msh)
    {
        CraftingRecipe cra = rew.item as CraftingRecipe;
        msh.sizeMultiplier = cra.outItem.itm.GetSparkleSpendMultiplier();

        msh.Render(cra.outItem.itm.GetUIMesh(), GraphicsLibrary.Get().biggerSwatch);
    }
    /// <summary>
    /// Shows the item-type badge with the quantity, e.g. a quantity of 3 reads "x3".
    /// </summary>
    void DrawItem(Reward rew, Transform itemTypeRoot, RenderUIMesh msh)
    {
        OobletsItem itmu = rew.item;
        itemTypeRoot.gameObject.SetActive(true);
        msh.sizeMultiplier = itmu.GetSparkleSpendMultiplier();
        msh.Render(itmu.GetUIMesh(), GraphicsLibrary.Get().biggerSwatch);
        SetText("amtTxt", itemTypeRoot, "x" + rew.quantity.ToString());
    }
    /// <summary>
    /// A null received list is treated as nothing received yet.
    /// </summary>
    bool IsRecieved(string id)
    {
        return BadgeManager.I().recievedSparkleRewards == null ? false : BadgeManager.I().recievedSparkleRewards.Contains(id);
    }
    /// <summary>
    /// Checks run in this order. A reward whose prerequisite has not been received is ignored
    /// without a message. A reward below its level gets an error tip, and so does a reward the
    /// player cannot afford. Otherwise a confirmation dialog opens and DoBuyReward is added to its
    /// action.
    /// </summary>
    public void SubmitReward(int index, Transform root)
    {
        selectedRew = rewards[index];

        bool isUnlocked = selectedRew.lockedBy_id == "" || IsRecieved(selectedRew.lockedBy_id);
        bool lvlUnlocked = rewards[index].LvlUnlocked();
        if (!isUnlocked)
        {
            return;
        }
        if (!lvlUnlocked)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("This isn't available yet!");
            return;
        }
        if (selectedRew.cost > SparkleNum())
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("You don't have enough [sparkles]!".Replace("[sparkles]", ItemLibrary.Get().zowie.DisplayName()));
            return;
        }
        string itmrwd = GetDesc(selectedRew);
        itmrwd = GraphicsLibrary.Get().HighlightRichText_Yellow(itmrwd);
        UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Spend [cost] [currency] on [item]?".Replace("[cost]", selectedRew.cost.ToString()).Replace("[item]", itmrwd).Replace("[currency]", ItemLibrary.Get().zowie.DisplayName()));
        UI_ConfirmationDialog.instance.action += DoBuyReward;
    }
    /// <summary>
    /// The id is added to the received list before Refresh, so a non-repeating reward disappears
    /// from the refreshed list. The cost is taken only after the reward has been granted.
    /// </summary>
    private void DoBuyReward()
    {
        if (BadgeManager.I().recievedSparkleRewards == null)
        {
            BadgeManager.I().recievedSparkleRewards = new List<string>();
        }
        BadgeManager.I().recievedSparkleRewards.Add(selectedRew.id);
        // Item and recipe rewards go through the item-get panel. Custom unlocks are applied
        // directly with their type and description.
        if (selectedRew.reward.rewardType != Reward.RewardType.customUnlock)
        {
            UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(new Reward[] { selectedRew.reward }, NPCName.nobody);
        }
        else
        {
            UI_JunkGet_Simple.UnlockCustomUnlock(selectedRew.reward.customUnlockType, selectedRew.reward.customUnlockDescription_nonLocalized);
        }
        InventoryManager.I().sparklePoints.ConsumeAmt(selectedRew.cost);
        Refresh();
    }
    /// <summary>
    /// A missing sparkle counter counts as zero, so every cost above zero is unaffordable.
    /// </summary>
    int SparkleNum()
    {
        return InventoryManager.I().sparklePoints == null ? 0 : InventoryManager.I().sparklePoints.amt;
    }
    /// <summary>
    /// Clears the UI list before replacing the rewards array, then refills the list with one entry
    /// per filtered reward, or with none if the array is null.
    /// </summary>
    void Refresh()
    {
        RenderZowies();
        rewardlbh.uiList.Reset();
        rewards = WishiesStore.Get().wishies;
        rewards = FilterOutEarnedOrHidden(rewards);
        rewardlbh.FillList(rewards == null ? 0 : rewards.Length);
    }
    void RenderZowies()
    {
        int amt = InventoryManager.I().sparklePoints == null ? 0 : InventoryManager.I().sparklePoints.amt;
        zowiesText.text = amt.ToString() + " " + ItemLibrary.Get().zowie.DisplayName();
    }

    /// <summary>
    /// Keeps rewards whose prerequisite is met and that are not yet received, or that repeat. Any
    /// of these still below their level are collapsed into a single "moreAvailable" placeholder.
    /// Example: rewards at levels 5 and 2 plus one level-locked reward give [level 2, level 5,
    /// placeholder].
    /// </summary>
    private BadgeLibrary.FlatReward_Sparkles[] FilterOutEarnedOrHidden(BadgeLibrary.FlatReward_Sparkles[] rewards)
    {
        List<BadgeLibrary.FlatReward_Sparkles> spars = new List<BadgeLibrary.FlatReward_Sparkles>();
        bool gotLevelOne = false;
        for (int i = 0; i < rewards.Length; i++)
        {
            // Check if the reward has no locking conditions or the user has completed the locking badge
            bool shouldShowFutureRewards = rewards[i].lockedBy_id == "" || IsRecieved(rewards[i].lockedBy_id);

            // If the condition is met, proceed with additional checks
            if (shouldShowFutureRewards && (!IsRecieved(rewards[i].id) || rewards[i].repeat))
            {
                // Check if the reward is unlocked by level
                if (!rewards[i].LvlUnlocked())
                {
                    // The reward itself is left out, and only one placeholder is added however
                    // many rewards are level-locked.
                    gotLevelOne = true;
                }
                else
                {
                    spars.Add(rewards[i]);
                }
            }
        }

        if (gotLevelOne)
        {
            // The lockedUntilLevel of 10000 makes the sort place the placeholder last.
            spars.Add(new BadgeLibrary.FlatReward_Sparkles());
            spars[spars.Count - 1].id = "moreAvailable";
            spars[spars.Count - 1].lockedUntilLevel = 10000;
        }
        // Sorts by lockedUntilLevel from lowest to highest.
        spars.Sort((x,y) => x.lockedUntilLevel.CompareTo(y.lockedUntilLevel));
        return spars.ToArray();
    }
    public override void OnPanelIsClosing()
    {
        base.OnPanelIsClosing();
        // Each RenderUIMesh under the panel, including inactive ones, is ended with a 0.2 argument
        // as the panel closes.
        MusicManager.I().TransitionToThisMusic(oldMusic, fadeSpeed1, fadeSpeed2);
        UI_FloatingItemDescriber.CloseIfInstanced();
        RenderUIMesh[] meshs = GetComponentsInChildren<RenderUIMesh>(true);
        for (int i = 0; i < meshs.Length; i++)
        {
            meshs[i].End(0.2f);
        }
    }
    public override void OnPanelIsDestroyed()
    {
        // Restores the music and closes the describer here as well, for when the panel is
        // destroyed.
        MusicManager.I().TransitionToThisMusic(oldMusic, fadeSpeed1, fadeSpeed2);
        UI_FloatingItemDescriber.CloseIfInstanced();
    }
    private void Update()
    {
        if (InputController.I().HotItemUp())
        {
            Refresh();
        }
        if (InputController.I().CancelBtn())
        {
            // Cancel closes the shop only while it is the top modal, so a cancel meant for a
            // dialog above it does not also close the shop.
            if (UIManager.I().highestModal == this)
            {
                BeginClose();
            }
        }
        // Hides every reward mesh while a confirmation or item-get dialog exists. Otherwise it
        // hides the meshes that the scroller reports as out of bounds (any result other than -1).
        RenderUIMesh[] uis = GetComponentsInChildren<RenderUIMesh>(true);
        for (int i = 0; i < uis.Length; i++)
        {
            bool unblock = true;
            if (UI_ConfirmationDialog.instance != null)
            {
                unblock = false;
            }
            if (UI_JunkGet_Simple.instance != null)
            {
                unblock = false;
            }
            if (unblock)
            {
                // When no dialog is open, the zowie icon and meshes under an inactive parent are
                // left as they are by this loop.
                if (uis[i] == zowiesIcon) continue; //don't unblock!

                Transform t = uis[i].transform.parent;
                if (!t.gameObject.activeInHierarchy) continue;
                RectTransform rec = uis[i].transform as RectTransform;
                if (scroller.IsOutsideBounds(rec) != -1)
                {
                    unblock = false;
                }
            }
            uis[i].gameObject.SetActive(unblock);
        }
    }
}
