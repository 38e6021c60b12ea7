/*
 * Runs the new-player appearance screen with three picker lists for skin tone, hair shape and hair
 * colour. Each choice is written straight to InventoryManager and shown on the in-world player.
 * With a gamepad, a choice applies as soon as an entry is highlighted, confirm and cancel step
 * through the sections, and only the current section is enlarged and interactive. With a mouse, a
 * choice applies on click and all sections stay active. The Done button stays disabled until all
 * three choices have been made.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_PlayerCreator : UI_Panel, IRecordInstance {
    public static UI_PlayerCreator instance;
    public ListBehaviourHandler hairColourLbh;
    public ListBehaviourHandler skinColourLbh;
    public ListBehaviourHandler hairShapeLbh;

    public CanvasGroup[] sections;

    public EaseType easeType;

    public Color activeColor_text;
    public Color activeColor_bg;

    public Color inactiveColor_text;
    public Color inactiveColor_bg;

    public CameraSetting cs;

    public TMP_Text[] playerName;

    public AltButtonJuice2 doneBtn;

    /// <summary>
    /// Section 0 is skin, 1 is hair shape and 2 is hair colour, matching the lastIndex fields.
    /// </summary>
    private int section;

    public void RecordInstance () {
        instance = this;
    }

    void Start () {
        // With a mouse, -1 marks "not chosen yet", so Done stays disabled. A gamepad starts every
        // choice at the first entry.
        lastIndex_hair = (UsingMouse () ? -1 : 0);
        lastIndex_hairColour = (UsingMouse () ? -1 : 0);
        lastIndex_skin = (UsingMouse () ? -1 : 0);

        doneBtn.Disable ();

        StartCoroutine (JustOpened ());

        

        string news = "hey there, " + InventoryManager.I ().playerName + "!";

        foreach (var item in playerName) {
            item.text = news;
        }

        // The rainbow text is applied to the third name label, so at least three labels are
        // needed.
        RainbowText.RenderRainbowText (GraphicsLibrary.Get ().rainbowText, playerName[2]);

        CameraLerp.instance.ChangeTargetToPlayer ();
        CameraLerp.instance.SwitchState (cs);

        hairColourLbh.renderDelegate += DrawHairColour;
        if (UsingMouse ()) {
            hairColourLbh.submitDelegate += ChangeHairColour;
        } else {
            hairColourLbh.selectDelegate += ChangeHairColour;
        }
        hairColourLbh.FillList (ItemLibrary.Get ().playerCreator_possibleHairColours.Length);

        skinColourLbh.renderDelegate += DrawSkinColour;
        if (UsingMouse ()) {
            skinColourLbh.submitDelegate += ChangeSkinColour;
        } else {
            skinColourLbh.selectDelegate += ChangeSkinColour;
        }
        skinColourLbh.FillList (ItemLibrary.Get ().playerCreator_possibleSkinColours.Length);

        hairShapeLbh.renderDelegate += DrawHair;
        if (UsingMouse ()) {
            hairShapeLbh.submitDelegate += ChangeHair;
        } else {
            hairShapeLbh.selectDelegate += ChangeHair;
        }
        hairShapeLbh.FillList (ItemLibrary.Get ().playerCreator_possibleHairs.Length);

        ActiveSection (0);

        // Gives input focus to the remembered skin entry, or to entry 0 when none has been chosen.
        UIManager.I ().SelectAButton (skinColourLbh.uiList.items[lastIndex_skin == -1 ? 0 : lastIndex_skin].transform);
    }

    /// <summary>
    /// For 0.25 s after Start, Update does nothing and skin changes are ignored.
    /// </summary>
    private IEnumerator JustOpened() {
        justOpened = true;
        yield return new WaitForSeconds (0.25f);
        justOpened = false;
    }

    int lastIndex_hair = -1;
    int lastIndex_skin = -1;
    int lastIndex_hairColour = -1;

    void MakeInteractable (CanvasGroup cg, bool toggle) {
        cg.interactable = toggle;

        var all = cg.GetComponentsInChildren<Button> ();

        foreach (var item in all) {
            item.interactable = toggle;
        }
    }

    bool justOpened = true;

    /// <summary>
    /// Returns at once in mouse mode. Otherwise every other section is shrunk to 0.7, greyed, made
    /// non-interactive and shows a dot on its remembered choice. The chosen section goes to full
    /// scale, is coloured, made interactive and has its dots hidden.
    /// </summary>
    private void ActiveSection (int index) {
        if (UsingMouse ()) { return; }
        int lastIndex = -1;
        for (int i = 0; i < sections.Length; i++) {
            if (i != index) {
                sections[i].transform.ZKlocalScaleTo (Vector3.one * 0.7f, 0.3f).setEaseType (easeType).setIsTimeScaleIndependent ().start ();
                MakeInteractable (sections[i], false);
                sections[i].GetComponent<Image> ().ZKcolorTo (inactiveColor_bg, 0.3f).setEaseType (EaseType.Linear).setIsTimeScaleIndependent ().start ();
                sections[i].transform.Find ("header").GetComponent<TMP_Text> ().color = inactiveColor_text;

                ToggleDots (i, true);
            }
        }
        sections[index].transform.ZKlocalScaleTo (Vector3.one * 1, 0.3f).setEaseType (easeType).setIsTimeScaleIndependent ().start ();
        sections[index].GetComponent<Image> ().ZKcolorTo (activeColor_bg, 0.3f).setEaseType (EaseType.Linear).setIsTimeScaleIndependent ().start ();
        sections[index].transform.Find ("header").GetComponent<TMP_Text> ().color = activeColor_text;
        MakeInteractable (sections[index], true);

        ToggleDots (index, false);

        ListBehaviourHandler lbh = sections[index].GetComponentInChildren<ListBehaviourHandler> ();

        // The remembered index comes from the section field, not the index parameter. Every caller
        // passes section itself, which is 0 when Start runs.
        lastIndex = (section == 0) ? lastIndex_skin :
            ((section == 1) ? lastIndex_hair : lastIndex_hairColour);

        lbh.TryToSelectIndex_FallBacktoClosest (lastIndex);
    }

    /// <summary>
    /// When toggle is true, only the remembered entry's dot is shown, with -1 treated as 0. When it
    /// is false, every dot is hidden. For example, lastIndex_hair 3 with toggle true shows only
    /// hair entry 3's dot.
    /// </summary>
    void ToggleDots (int section, bool toggle) {
        int prefs = (section == 0) ? lastIndex_skin : ((section == 1) ? lastIndex_hair :
            lastIndex_hairColour);
        int lastIndex = prefs;
        if (lastIndex == -1) {
            lastIndex = 0;
        }
        ListBehaviourHandler lbh = sections[section].GetComponentInChildren<ListBehaviourHandler> ();
        for (int i = 0; i < lbh.uiList.items.Length; i++) {
            bool toggleSelect = false;
            if (i == lastIndex && toggle) {
                toggleSelect = true;
            }
            lbh.uiList.items[i].transform.Find ("dot").gameObject.SetActive (toggleSelect);
        }
    }

    /// <summary>
    /// Moves forward one section and stops at the last, section 2.
    /// </summary>
    private void Confirm () {
        if (section == 2) {
            return;
        }
        section = section + 1;

        ActiveSection (section);
    }

    /// <summary>
    /// Moves back one section and stops at the first, section 0.
    /// </summary>
    private void BackStep () {
        if (section == 0) {
            return;
        }

        section = section - 1;

        ActiveSection (section);
    }

    private void DrawHair (int index, Transform root) {
        HairMeshItem item = ItemLibrary.Get ().playerCreator_possibleHairs[index];
        root.Find ("btn_root/icon").GetComponent<Image> ().sprite = item.Sprite;
    }

    /// <summary>
    /// The list index is turned into a hair colour id, and that colour pair fills the button: B for
    /// the background and A for the foreground.
    /// </summary>
    private void DrawHairColour (int index, Transform root) {
        int trueID = ItemLibrary.Get ().playerCreator_possibleHairColours[index];
        NumberLibrary.ColourPairing item = ItemLibrary.Get ().hairColours[trueID];

        root.Find ("btn_root").GetComponent<Image> ().color = item.B;
        root.Find ("btn_root/fg").GetComponent<Image> ().color = item.A;
    }

    /// <summary>
    /// Always false in mouse mode, so section stepping happens with a gamepad only.
    /// </summary>
    bool ConfirmBtn () {
        if (UsingMouse ()) {
            return false;
        }
        return InputController.I ().ClickOrConfirm ();
    }

    /// <summary>
    /// In mouse mode with Done disabled, the later checks overwrite the earlier messages, so the
    /// tip asks for skin first, then hair colour, then hair. With nothing chosen, it shows "please
    /// choose a skin tone!". Otherwise the panel closes and the outfit chooser panel is requested.
    /// </summary>
    public void Done () {
        if (UsingMouse () && doneBtn.IsDisabled ()) {
            string message = "";
            if (lastIndex_hair == -1) {
                message = "please choose a hair!";
            }
            if (lastIndex_hairColour == -1) {
                message = "please choose a hair colour!";
            }
            if (lastIndex_skin == -1) {
                message = "please choose a skin tone!";
            }
            if (message != "") {
                UIManager.I ().GetPanel<UI_ErrorTip> ().Init (message);
            }
            return;
        }
        
        BeginClose ();

        UIManager.I ().GetPanel<UI_OutfitChooser> ();
    }

    void Update () {
        if (justOpened) { return; }
        if (opening || closing) {
            return;
        }

        if (ConfirmBtn ()) {
            if (section == 2) {
                Done ();
                return;
            }
            Confirm ();
        }

        // Cancel in the first section closes this panel and requests the save file creator panel
        // instead of stepping back.
        if (InputController.I ().CancelBtn ()) {
            if (section == 0) {
                BeginClose ();
                UIManager.I ().GetPanel<UI_SaveFileCreator2> ();
                return;
            }
            BackStep ();
        }

        // The Done button is enabled only after all three choices have been made.
        if (lastIndex_hair == -1 || lastIndex_hairColour == -1 || lastIndex_skin == -1) {
            doneBtn.Disable ();
        } else {
            doneBtn.UnDisable ();
        }
    }

    /// <summary>
    /// Stores the colour id from the list and remembers the list position. For example, index 1 in
    /// {4, 7, 2} sets hairColor to 7.
    /// </summary>
    private void ChangeHairColour (int index, Transform root) {
        int trueID = ItemLibrary.Get ().playerCreator_possibleHairColours[index];

        InventoryManager.I ().hairColor = trueID;
        PlayerCreator.worldInstance.UpdateHair ();
        lastIndex_hairColour = index;

        if (UsingMouse ()) {
            ToggleDots (2, true);
        }
    }

    /// <summary>
    /// Sets the skin and also the eyebrow colour that matches it, then tells PlayerCreator both
    /// colours changed.
    /// </summary>
    private void ChangeSkinColour (int index, Transform root) {
        if (justOpened) { return; }
        int trueID = ItemLibrary.Get ().playerCreator_possibleSkinColours[index];

        InventoryManager.I ().playerSkinIndex = trueID;
        InventoryManager.I ().eyebrowColour = ItemLibrary.Get ().playerSkins[trueID].matchingEyebrow;
        PlayerCreator.SkinColorChanged ();
        PlayerCreator.EyebrowColorChanged ();
        lastIndex_skin = index;

        if (UsingMouse ()) {
            ToggleDots (0, true);
        }
    }

    private void ChangeHair (int index, Transform root) {
        HairMeshItem item = ItemLibrary.Get ().playerCreator_possibleHairs[index];

        InventoryManager.I ().hair = item;
        PlayerCreator.worldInstance.UpdateHair ();
        lastIndex_hair = index;

        if (UsingMouse ()) {
            ToggleDots (1, true);
        }
    }

    private void DrawSkinColour (int index, Transform root) {
        int trueID = ItemLibrary.Get ().playerCreator_possibleSkinColours[index];
        NumberLibrary.ColourPairing item = ItemLibrary.Get ().playerSkins[trueID].asColour;

        root.Find ("btn_root").GetComponent<Image> ().color = item.B;
        root.Find ("btn_root/fg").GetComponent<Image> ().color = item.A;
    }
}
