/*
 * Lets the player pick a clubhouse by moving left and right through a five-slot detail list and
 * the matching scene flags. Start fills the list, clones the rings and selects the first entry.
 * Each move calls ShowClubhouse, which points the camera at the matching flag, shows a ring there,
 * and slides that entry's details in while the others slide out. Confirm stores the club in the
 * inventory and opens a confirmation dialog that runs Done, which removes the rings, raises
 * doneAction and closes the panel. The selection index is zero-based, and the Clubhouse value is
 * one higher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Prime31.ZestKit;

public class UI_ClubhouseChooser : UI_Panel, IRecordInstance {
    public static UI_ClubhouseChooser instance;

    public void RecordInstance() {
        instance = this;
    }

    public CameraSetting cs;
    public Transform[] rings;
    public ListBehaviourHandler clubhouses;
    /// <summary>
    /// Zero-based selection; the Clubhouse value shown and stored is clubhouse + 1.
    /// </summary>
    int clubhouse = -1;
    public EaseType easeIn;
    public EaseType easeOut;

    /// <summary>
    /// One tween per list slot is kept, so a new show or hide can stop the previous one first.
    /// </summary>
    ITween<Vector2>[] positionTweens;
    ITween<float>[] alphaTweens;
    void Start() {
        positionTweens = new ITween<Vector2>[5];
        alphaTweens = new ITween<float>[5];
        clubhouses.renderDelegate += RenderClubHouseDetails;

        clubhouses.FillList(5);

        // Slots 1 to 4 get clones of the scene's ring object and slot 0 stays null, which ShowRing
        // and DestroyRings both skip.
        rings = new Transform[5];
        for (int i = 1; i < 5; i++) {
            rings[i] = Instantiate(GameObject.Find("ring")).transform;
        }

        clubhouse = 0;
        ShowClubhouse();
        CameraLerp.instance.SwitchState(cs);
    }

    public void RenderClubHouseDetails(int index, Transform root) {
        Clubhouse ch = (Clubhouse)index;
        // The list slot whose index maps to Clubhouse.none is left unrendered.
        if (ch == Clubhouse.none) {
            return;
        }

        var details = GetClubhouseDeets(ch);

        // Every text under clubhouseName gets the name, and then the colour child is recoloured as
        // rainbow text.
        foreach (var text in root.Find("top/clubhouseName").GetComponentsInChildren<TMP_Text>()) {
            text.text = details[0];
        }
        SetText("oobletName", root, details[1]);
        SetText("desc", root, details[2]);
        SetText("bonus", root, details[3]);
        SetText("ooblet", root, details[1]);
        SetText("function", root, details[4]);
        RainbowText.RenderRainbowText(GraphicsLibrary.Get().rainbowText, root.Find("top/clubhouseName/colour").GetComponent<TMP_Text>());
    }

    public delegate void DoThis();
    public event DoThis doneAction;

    /// <summary>
    /// The returned array is read as name, ooblet name, description, bonus and function at indexes
    /// 0 to 4; any other value gives null.
    /// </summary>
    public static string[] GetClubhouseDeets(Clubhouse ch) {
        switch (ch) {
            case Clubhouse.frunbuns:
                return TextLibrary.Get().frunbunsDetails;
            case Clubhouse.mimpins:
                return TextLibrary.Get().mimpinsDetails;
            case Clubhouse.mossprouts:
                return TextLibrary.Get().mossproutsDetails;
            case Clubhouse.peaksnubs:
                return TextLibrary.Get().peaksnubsDetails;
        }
        return null;
    }

    void Update() {
        // Input is ignored while the panel animates open or shut.
        if (opening || closing) {
            return;
        }

        if (RepeatInput.I().right.now) {
            if (HelperMonkey.OutOfRange(clubhouse + 1, 4)) {
                return;
            }
            clubhouse++;
            ShowClubhouse();
        }
        if (RepeatInput.I().left.now) {
            // Left stops at index 0.
            if (clubhouse <= 0) {
                return;
            }
            clubhouse--;
            ShowClubhouse();
        }

        bool instantConfirm = false;


        if (InputController.I().CancelBtn()) {
            if (instantConfirm) {
                BeginClose();
                DestroyRings();
                UIManager.I().GetPanel<UI_PlayerCreator>(null);
            }
        }
        if (InputController.I().ConfirmButton()) {
            // The club is stored before the dialog answers, so it is set even if the player backs
            // out of the dialog.
            InventoryManager.I().playerClub = (Clubhouse)(clubhouse + 1);
            if (instantConfirm) {
                DestroyRings();
                doneAction();
            } else {
                var text = UI_ClubhouseChooser.GetClubhouseDeets(InventoryManager.I().playerClub)[0];
                text = GraphicsLibrary.Get().HighlightRichText_Yellow(text);
                // The clubhouse name is highlighted in yellow before it is inserted into the
                // dialog's question, and Done is subscribed to the dialog's action event.
                UIManager.I().GetPanel<UI_ConfirmationDialog>(null).Init("Join [clubhouse]?".Replace("[clubhouse]", text), 0f);
                UI_ConfirmationDialog.instance.action += Done;
            }
        }
    }

    void Done() {
        // The rings are scene clones, so they are destroyed before the doneAction listeners run
        // and the panel closes.
        DestroyRings();
        doneAction();
        BeginClose();
    }

    void DestroyRings() {
        for (int i = 0; i < rings.Length; i++) {
            if (rings[i] != null) {
                Destroy(rings[i].gameObject);
            }
        }

    }

    void ShowClubhouse() {
        // The list is refilled each time, so every slot is re-rendered before the tweens act on
        // it.
        clubhouses.FillList(5);
        Clubhouse c = (Clubhouse)(clubhouse + 1);
        // The flag is found as the scene object named exactly as the enum value's text.
        Transform flag = GameObject.Find("" + c).transform;

        CameraLerp.instance.ChangeTarget(flag);

        StartCoroutine(ShowRing(c, flag));
        UI_ShowClubhouse(c);
    }

    void UI_ShowClubhouse(Clubhouse c) {
        int index = (int)c;

        // HIDE ALL OTHER CLUBHOUSES
        for (int i = 0; i < 5; i++) {
            if (i == index) {
                continue;
            }
            StartCoroutine(HideClubhouseDeets(i));
        }

        StartCoroutine(ShowClubhouseDeets(index));
    }

    IEnumerator HideClubhouseDeets(int index) {
        // Any tween still held for this slot is stopped first, so fast navigation never leaves two
        // tweens pulling the same item.
        if (positionTweens[index] != null) {
            positionTweens[index].stop(true);
            positionTweens[index] = null;
        }
        if (alphaTweens[index] != null) {
            alphaTweens[index].stop(true);
            alphaTweens[index] = null;
        }

        var rt = clubhouses.uiList.items[index].transform;

        alphaTweens[index] = rt.Find("bottom").GetComponent<CanvasGroup>().ZKalphaTo(0, 0.3f);
        alphaTweens[index].start();
        // Hidden entries fade their bottom out at once and slide their top up to y 816.
        positionTweens[index] = (rt.Find("top") as RectTransform).ZKanchoredPositionTo(new Vector2(0, 816), 0.3f).setEaseType(easeOut);
        positionTweens[index].start();
        yield return null;
    }

    IEnumerator ShowClubhouseDeets(int index) {
        if (positionTweens[index] != null) {
            positionTweens[index].stop(true);
            positionTweens[index] = null;
        }
        if (alphaTweens[index] != null) {
            alphaTweens[index].stop(true);
            alphaTweens[index] = null;
        }
        var rt = clubhouses.uiList.items[index].transform;

        // The chosen entry waits 0.5 s, then fades its bottom in and slides its top down to y 360,
        // giving the others time to clear first.
        alphaTweens[index] = rt.Find("bottom").GetComponent<CanvasGroup>().ZKalphaTo(1, 0.3f).setDelay(0.5f);
        alphaTweens[index].start();
        positionTweens[index] = (rt.Find("top") as RectTransform).ZKanchoredPositionTo(new Vector2(0, 360), 0.3f).setDelay(0.5f).setEaseType(easeIn);
        positionTweens[index].start();
        yield return null;
    }

    IEnumerator ShowRing(Clubhouse c, Transform flag) {
        int index = (int)c;

        // Hide every ring make we make the one we want
        for (int i = 0; i < rings.Length; i++) {
            if (rings[i] == null) {
                continue;
            }
            if (i == index) {
                continue;
            }
            rings[i].ZKlocalScaleTo(Vector3.zero, 0.3f).start();
        }

        // The chosen ring moves to the flag and grows to 1.5 while the others shrink to zero over
        // the same 0.3 s.
        rings[index].position = flag.position;
        rings[index].ZKlocalScaleTo(Vector3.one * 1.5f, 0.3f).start();

        yield return null;
    }
}
