/*
 * Shows the new-ooblet reward. Go draws the ooblet's UI model into oobletHook with a random dance
 * idle. A coroutine then shows a random exclamation, pops in the name box and reveals the name,
 * the description and the gimme button. Update redraws the model every frame until the panel
 * closes. The waits are realtime and the tween ignores time scale, so the sequence runs even while
 * game time is paused. The generic modal requested in Awake is closed together with this panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;
using Random = UnityEngine.Random;

public class UI_OobletGet : UI_Panel, IRecordInstance
{
    public static UI_OobletGet instance;

    public EaseType ease1, ease2, ease3, ease4;

    public float duration1, duration2, duration3, duration4;

    public float wait1, wait2, wait3, wait4;

    public Transform creatureNameBox;

    public Button gimmeButton;

    public ContainedText oobletDescription;

    private OobletStats oob;

    public Transform oobletHook;

    /// <summary>
    /// ShowOoblet replaces the [oobletName] token with the ooblet type's visualName.
    /// </summary>
    public const string itsOobletName = "it's [oobletName]!";

    public void RecordInstance()
    {
        instance = this;
    }

    public void Awake()
    {
        // Requests a UI_GenericModal when this panel wakes. OnPanelIsClosing closes it again.
        UIManager.I().GetPanel<UI_GenericModal>(null, 5);
    }

    public ContainedText itemName;

    public void Go(OobletStats ooblet)
    {
        oob = ooblet;

        oob.UIOoblet(0, false).BeDrawn(oobletHook);
        // Range with integer arguments excludes the upper bound, so any index into danceIdles can
        // be chosen.
        oob.UIOoblet(0, false).OverrideIdle(OobletLibrary.Get().danceIdles[Random.Range(0, OobletLibrary.Get().danceIdles.Length)], 1f);

        StartCoroutine(GoRoutine());
    }

    IEnumerator GoRoutine()
    {
        string[] messageOptions = {
            "who's that?",
            "woah",
            "cute!",
            "ahhh!",
            "oh look!"
        };

        string randomMessage = messageOptions[UnityEngine.Random.Range(0, messageOptions.Length)];

        foreach (TMP_Text m in creatureNameBox.GetComponentsInChildren<TMP_Text>())
        {
            m.text = randomMessage;
        }

        yield return new WaitForSecondsRealtime(wait2);

        if(creatureNameBox != null)
        {
            creatureNameBox.transform.localScale = Vector3.zero;
            // The name box starts at scale zero and grows to 1.8 over duration2.
            creatureNameBox.transform.ZKlocalScaleTo(Vector3.one * 1.8f, duration2).setEaseType(ease2).setIsTimeScaleIndependent().start();
        }

        yield return new WaitForSecondsRealtime(wait1);

        ShowReward();
    }

    public void ShowReward()
    {
        ShowOoblet(oob);

        AudioManager.I().PlaySequence(AudioLibrary.Get().oobletGet);

        gimmeButton.gameObject.SetActive(true);
        // Selecting the button gives controller or keyboard focus to the only action on the panel.
        InputController.I().SelectThis(gimmeButton.gameObject);
    }

    public override void OnPanelIsClosing()
    {
        foreach (RenderUIMesh i in GetComponentsInChildren<RenderUIMesh>())
        {
            // Each mesh renderer gets a short 0.05 ending before the panel goes.
            i.End(.05f);
        }

        UI_GenericModal.CloseIfInstanced();
    }

    void Update()
    {
        if (closing)
            return;

        // Redrawn every frame so the UI model stays on oobletHook while it dances.
        oob.UIOoblet(0, false).BeDrawn(oobletHook);
    }

    void ShowOoblet(OobletStats item)
    {
        string t = itsOobletName.Replace("[oobletName]", item.oobletType.visualName);

        itemName.SetText(t);
        oobletDescription.SetText(item.oobletType.infoAboutOoblet2);
    }

    /// <summary>
    /// A missing instance and a closing instance both count as closed.
    /// </summary>
    public static bool ClosedOrClosing()
    {
        if (instance == null)
            return true;

        if (instance.closing)
            return true;

        return false;
    }
}
