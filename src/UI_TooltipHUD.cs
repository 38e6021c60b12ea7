/*
 * Drives the on-screen interaction prompts for whatever the player is looking at. Every frame,
 * Update calls DeterminePlayerInteractions, which rebuilds three PlayerInteraction objects and
 * their ToolTip slots only when the looked-at Interactable, the selected hotbar template or the
 * static interactableChangedRecently flag changes. It also fetches that target's header strings.
 * Update then moves the cursor panel to the target's screen position, refreshes the hold meters,
 * and rebuilds the header only when headersUpdated is set, clearing it afterwards. The string
 * "null" marks a slot with no action throughout.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI_TooltipHUD : UI_Panel, IRecordInstance {
    public void RecordInstance() {
        instance = this;
    }
    public static UI_TooltipHUD instance;
    /// <summary>
    /// The new-furniture alert follows the inventory flag, and the decor tooltip appears only on
    /// the player's farm or in the player's house.
    /// </summary>
    void Awake() {
        newFurnitureNotifcation.SetActive(InventoryManager.I().newFurnitureAlert);
        bool decr = GameManager.I().WhatSceneAreWeIn() == SceneTag.playerFarm || GameManager.I().WhatSceneAreWeIn() == SceneTag.playerHouse;
        decorTooltip.SetActive(decr);
    }
    public float paddingThing = 30f;
    const float WAIT_TO_REMOVE_OLD_TOOLTIP = 0.5f;
    public GameObject newFurnitureNotifcation;
    void Start() {
        FarmingModeText();
    }
    bool FarmingMode() {
        return SceneDataLibrary.Get().PrecisionNow();
        }

    /// <summary>
    /// A repeating interaction fills its own meter. Otherwise slot 0 shows full (1) when its
    /// interaction counts as complete and empty (0) when it does not, and slot 1 is always empty.
    /// Slot 2 has no meter here.
    /// </summary>
    void UpdateMeterIfApplicable() {
        if (interact0 != null && interact0.repeatAction) {
            interact0.SetMeterValues(tooltips[0].holdMeter);
        } else {
            tooltips[0].holdMeter.SetValues(tooltips[0].isInteractComplete ? 1f : 0f, 1f);
        }

        if (interact1 != null && interact1.repeatAction) {
            interact1.SetMeterValues(tooltips[1].holdMeter);
        } else {
            tooltips[1].holdMeter.SetValues(0f, 1f);
        }
    }

    /// <summary>
    /// Static so it can be called when the mode changes. It does nothing when no HUD exists. The
    /// label reads "exit farming mode" while precision mode is on and "enter farming mode" while it
    /// is off.
    /// </summary>
    public static void FarmingModeText() {
        if (instance == null) { return; }
        string enterOrExit = InputController.I().inPrecisionMode ? "exit" : "enter";
        instance.farmingModeTooltip.GetComponentInChildren<ContainedText>().SetText("[action] farming mode".Replace("[action]", enterOrExit));
    }
    void Update() {

        // The farming-mode hint shows only outside the house while precision applies, and the
        // edit-decor hint shows only inside the house.
        bool inHouse = GameManager.I().WhatSceneAreWeIn() == SceneTag.playerHouse;
        farmingModeTooltip.SetActive(!inHouse && FarmingMode());
        editDecorTooltip.SetActive(inHouse);

        DeterminePlayerInteractions();
        Pos();
        // Resets slots 0 and 1 to the "null" no-action marker when nothing is targeted, so hide
        // below turns true.
        if (lastLookedAtInteractable == null) {
            tooltips[0].actionString = "null";
            tooltips[1].actionString = "null";
        }

        bool hide = lastLookedAtInteractable == null || !lastLookedAtInteractable.CanBeInteractedWith() || (tooltips[0].actionString == "null" && tooltips[1].actionString == "null");
        // Any header content keeps the panel shown even when there is no action to prompt.
        if (headers.Length > 0) {
            hide = false;
        }

        if (hide && header.activeSelf) {
            header.SetActive(false);
            GetComponentInChildren<CustomGridLayoutGroup>().UpdateGrid();
        }
        UpdateMeterIfApplicable();
        // The header is rebuilt only in the frame after DeterminePlayerInteractions refreshed
        // headers. The flag is cleared first, so the rebuild runs once per refresh.
        if (!headersUpdated) { return; }
        headersUpdated = false;
        header.SetActive(headers.Length > 0);
        if (!header.activeSelf) {
            GetComponentInChildren<CustomGridLayoutGroup>().UpdateGrid();
            return;
        }
        // headers[0] selects the detail layout, headers[1] is the header text, and headers[2]
        // carries that layout's value. Any non-empty array is indexed up to [1].
        string mode = headers[0];
        ToggleHeaderDetails(mode, lastLookedAtInteractable.interactor as IInteractable);
        SetHeaderText(headers[1], headerText, (RectTransform)header.transform.Find("0_grp/GameObject"), 0);
        GetComponentInChildren<CustomGridLayoutGroup>().UpdateGrid();
    }

    /// <summary>
    /// Gives the currency icon for a currency mode: the local gummySprite for "gummies" and the
    /// matching item's sprite for each token. Any other mode gives null.
    /// </summary>
    Sprite GetCurrencySprite(string mode) {
        switch (mode) {
            case "gummies": return gummySprite;
            case "frunbunsToken": return ItemLibrary.Get().frunbunsToken.Sprite;
            case "peaksnubsToken": return ItemLibrary.Get().peaksnubsToken.Sprite;
            case "mimpinsToken": return ItemLibrary.Get().mimpinsToken.Sprite;
            case "mossproutsToken": return ItemLibrary.Get().mossproutsToken.Sprite;
        }
        return null;
    }

    /// <summary>
    /// Turns on at most one detail group: "details" shows an emoji, currency modes show the amount,
    /// and the progress modes show day text and a meter. "simple" and unknown modes show none. The
    /// currency sprite is assigned even while its group is hidden, where it is null.
    /// </summary>
    void ToggleHeaderDetails(string mode, IInteractable obj) {
        IProgressShow progresser = obj as IProgressShow;
        bool details = false;
        bool gummyMode = false;
        bool progressMode = false;
        Sprite curSprite = GetCurrencySprite(mode);
        switch (mode) {
            case "details": {
                details = true;
                (header_detailsGeneric.transform.Find("emoji").GetComponent<Image>()).sprite = GetEmoji(headers[2]);
                break;
            }
            case "gummies":
            case "frunbunsToken":
            case "peaksnubsToken":
            case "mimpinsToken":
            case "mossproutsToken": {
                gummyMode = true;
                (header_detailsGummies.transform.Find("gummies").GetComponent<TMP_Text>()).text = headers[2];
                break;
            }
            case "progressMeter_wet": {
                progressMode = true;
                // Without an IProgressShow target, the meter group is still shown but its text and
                // fill are left as they were.
                if (progresser == null) { break; }
                (header_detailProgressMeter.transform.Find("txt").GetComponent<TMP_Text>()).text = TextLibrary.Get().progressDayHelper.ToString().Replace("[d]", headers[2].ToString());
                (header_detailProgressMeter.transform.Find("meterbg/meter").GetComponent<UI_LinearMeter>()).HardSet(progresser.GetProgress());
                break;
            }
            case "progressMeter_dry": {
                progressMode = true;
                if (progresser != null) {

                    (header_detailProgressMeter.transform.Find("txt").GetComponent<TMP_Text>()).text = TextLibrary.Get().progressDayHelper2.ToString().Replace("[d]", headers[2].ToString());
                    (header_detailProgressMeter.transform.Find("meterbg/meter").GetComponent<UI_LinearMeter>()).HardSet(progresser.GetProgress());
                }
                break;
            }
            case "simple": {

                break;
            }

        }
        header_detailsGeneric.SetActive(details);
        header_detailProgressMeter.SetActive(progressMode);
        header_detailsGummies.SetActive(gummyMode);
        ((header_detailsGummies.transform.Find("gummiesSprite").GetComponent<Image>())).sprite = curSprite;

    }
    /// <summary>
    /// Linear search by sprite name that returns the first match, or null when no emoji has that
    /// name.
    /// </summary>
    Sprite GetEmoji(string emojiName) {
        for (int i = 0; i < emojis.Length; i++) {
            if(emojis[i].name == emojiName) {
                return emojis[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Forces a mesh update so the preferred width reflects the new message, then widens only the
    /// box. For example, a width of 100 with multiplier 1.2, padding 20 and extra 30 gives 170, and
    /// the box height is kept.
    /// </summary>
    void SetHeaderText(string message, TMP_Text text, RectTransform box, float additionalPadding = 0) {
        text.text = message;
        text.ForceMeshUpdate();
        float w = text.GetPreferredValues().x;
        box.sizeDelta = new Vector2(w * textWidthMultplier + textPadding + additionalPadding, box.sizeDelta.y);

    }
    void Pos() {
        if (lastLookedAtInteractable == null) { return; }
        // WorldToScreenPoint returns pixels, so dividing by the canvas scaleFactor gives canvas
        // units; e.g. x 960 at scale 2 places the cursor at 480.
        Vector3 positionInWorld = lastLookedAtInteractable.GetPositionForTooltip();
        cursorThang.anchoredPosition = ScreenPosition(positionInWorld) / GetComponent<Canvas>().scaleFactor;
    }
    Vector3 ScreenPosition(Vector3 worldPosition) {
        return Camera.main.WorldToScreenPoint(worldPosition);
    }
    /// <summary>
    /// Forces the next DeterminePlayerInteractions call to rebuild even when the target and the
    /// item are unchanged.
    /// </summary>
    public static bool interactableChangedRecently;
    public Interactable lastLookedAtInteractable;
    public CollectableItem lastSelectedHotbarItem;
    public RectTransform cursorThang;
    public GameObject decorTooltip;
    public GameObject farmingModeTooltip;
    public GameObject editDecorTooltip;
    public string[] headers;
    public GameObject header, header_detailsGeneric, header_detailsGummies, header_detailProgressMeter;

    public void DeterminePlayerInteractions() {
                
        bool refresh = false;
        // Compares the item's template, not its instance, so swapping between two stacks of the
        // same item does not rebuild the prompts.
        if (interactableChangedRecently || lastLookedAtInteractable != InputController.I().lookingAt || lastSelectedHotbarItem != CurSelectedItem()) {
            refresh = true;
        }
        if (!refresh) { return; }
        lastLookedAtInteractable = InputController.I().lookingAt;
        lastSelectedHotbarItem = CurSelectedItem();
        // All three slots share the same target and hotbar item and differ only by the action
        // index 0, 1 or 2.
        interact0 = new PlayerInteraction(lastLookedAtInteractable, InventoryManager.I().SelectedHotbarItem(), 0);
        interact1 = new PlayerInteraction(lastLookedAtInteractable, InventoryManager.I().SelectedHotbarItem(), 1);
        interact2 = new PlayerInteraction(lastLookedAtInteractable, InventoryManager.I().SelectedHotbarItem(), 2);

        SetupTooltip(tooltips[0], interact0, 0);
        SetupTooltip(tooltips[1], interact1, 1);
        SetupTooltip(tooltips[2], interact2, 2);

        // Setting headersUpdated also when there is no target makes Update hide the header on the
        // next pass.
        if (lastLookedAtInteractable == null) {
            headers = new string[0];
            headersUpdated = true;
            return;
        }
        headers = lastLookedAtInteractable.FetchHeaders();
        headersUpdated = true;
    }
    CollectableItem CurSelectedItem() {
        if (InventoryManager.I().SelectedHotbarItem() != null) {
            return InventoryManager.I().SelectedHotbarItem().template;
        }
        return null;
    }
    public ToolTip[] tooltips;
    [System.Serializable]
    public class ToolTip {

        public TMP_Text text;
        public GameObject grp, root;
        public Image btnSprite;
        public GameObject energyCircle;
        public bool energy;
        public TMP_Text energyCost;
        public UI_LinearMeter holdMeter;
        public GameObject holdIcon;
        /// <summary>
        /// True once more than WAIT_TO_REMOVE_OLD_TOOLTIP (0.5 s) has passed since the slot last
        /// showed an action, which keeps a vanished prompt on screen briefly.
        /// </summary>
        public bool CanClear() {
            return Time.time - lastActiveTime > WAIT_TO_REMOVE_OLD_TOOLTIP;
        }
        /// <summary>
        /// "null" is the no-action marker compared against throughout, and lastTarget holds the
        /// target's instance ID, or 0 for no target.
        /// </summary>
        public string actionString = "null";
        public bool isInteractComplete;
        public float lastActiveTime;
        public int lastTarget;
    }
    public Sprite gummySprite;
    public Sprite[] emojis;

    /// <summary>
    /// Builds one prompt slot from an interaction. DetermineAction must run before GetActionString.
    /// Energy is shown only when the cost is above zero and energy depletion is switched on.
    /// </summary>
    public void SetupTooltip(ToolTip tt, PlayerInteraction pi, int index) {
        //determine solo action string
        
        pi.DetermineAction();
        tt.actionString = pi.GetActionString(true);

        tt.energy = pi.energyCost > 0;
        if (!SystemToggle.Get().energyDeplete) {
            tt.energy = false;
        }
        // actionNo is true when the slot has an action. isInteractComplete is true only when there
        // is no action and the target's instance ID matches the stored one.
        bool actionNo = tt.actionString != "null";
        bool targetChanged = tt.lastTarget != (pi.target == null ? 0 : pi.target.GetInstanceID());
        tt.isInteractComplete = !actionNo && !targetChanged;
        

        // With no action on the same target, the old prompt stays until CanClear allows removal,
        // and the code returns early. Any other case refreshes the slot's active time.
        if (!actionNo && tt.isInteractComplete) {
            if (!tt.CanClear()) { return; }
        } else {
            tooltips[index].lastActiveTime = Time.time;
        }
        // lastTarget keeps the last non-null target, so losing the target alone does not count as
        // a change.
        if (pi.target != null) {
            tt.lastTarget = pi.target.GetInstanceID();
        }

        if (actionNo) {

            bool doEnergyShow = tt.energy;
            
            // The slot index chooses the button icon: 0 primary, 1 secondary, 2 tertiary.
            var sprites = new List<Sprite> { ControlsLibrary.PrimaryBtnSprite(), ControlsLibrary.SecondaryBtnSprite(), ControlsLibrary.TertiaryBtnSprite() };
            var designatedBtnSprite = sprites[index];
            tt.btnSprite.sprite = designatedBtnSprite;

            tt.energyCircle.SetActive(tt.energy);

            tt.energyCost.text = pi.GetEnergyString();
            tt.holdIcon.SetActive(false);

            // With energy shown, the group shifts to x 30, the text to x 45, and the background
            // gains 25 extra padding; without it the offsets are 0 and 20.
            tt.grp.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(doEnergyShow ? 30 : 0, 0);
            tt.text.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(doEnergyShow ? 45 : 20, 0);
            
            SetHeaderText(tt.actionString, tt.text, tt.grp.transform.Find("bg") as RectTransform, doEnergyShow? paddingThing + 25f : paddingThing);
        } else {
            tt.holdMeter.HardSet(0);
        }
        // The slot is visible only while it has an action. The grid is then relaid so hidden slots
        // leave no gap.
        tt.root.SetActive(actionNo);
        GetComponentInChildren<CustomGridLayoutGroup>().UpdateGrid();
    }
    /// <summary>
    /// Unity's boolean test also skips an instance that has been destroyed.
    /// </summary>
    public static void CloseLatest() {
        if (!instance) { return; }
        instance.BeginClose();
    }
    public TMP_Text headerText;
    public float textWidthMultplier, textPadding;
    bool headersUpdated;
    /// <summary>
    /// Static and shared, so other code can read the current three interactions;
    /// UpdateMeterIfApplicable uses slots 0 and 1.
    /// </summary>
    public static PlayerInteraction interact0, interact1, interact2;
}
