/*
 * Shows a modal message in one of three layouts: plain text, text with a sprite, or text with a
 * rendered mesh. Each Go_ method activates its layout group, copies the title into every title
 * text of that group, sets the message, and starts a one-second realtime delay. Confirm, cancel
 * and Done only close the panel after that delay, so input in the first second is ignored. On
 * closing, every child mesh renderer is ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_InformationText : UI_Panel, IRecordInstance
{
    public static UI_InformationText instance;

    public void RecordInstance()
    {
        instance = this;
    }

    /// <summary>
    /// Each layout keeps several title texts, and all of them receive the same title string.
    /// </summary>
    public TMP_Text[] simple_title;
    public TMP_Text[] mesh_title;
    public TMP_Text[] graphic_title;

    public TMP_Text mesh_message;
    public TMP_Text simple_message;
    public TMP_Text graphic_message;
    public Image graphic_sprite;

    public RenderUIMesh msh;

    public GameObject simpleGrp;
    public GameObject meshGrp;
    public GameObject graphicGrp;

    /// <summary>
    /// Set only by Ready and never reset here, so the one-second delay applies once per panel
    /// instance.
    /// </summary>
    bool ready = false;

    public void Go_Simple(string title, string message)
    {
        simpleGrp.SetActive(true);

        foreach (var i in simple_title)
        {
            i.text = title;
        }
        simple_message.text = message;

        StartCoroutine(Ready());
    }

    public void Go_Graphic(string title, string message, Sprite graphic)
    {
        graphicGrp.SetActive(true);

        foreach (var i in graphic_title)
        {
            i.text = title;
        }
        graphic_message.text = message;
        graphic_sprite.sprite = graphic;

        StartCoroutine(Ready());
    }

    public void Go_Mesh(string title, string message, Mesh mesh)
    {
        meshGrp.SetActive(true);

        foreach (var i in mesh_title)
        {
            i.text = title;
        }
        mesh_message.text = message;
        msh.Render(mesh, GraphicsLibrary.Get().biggerSwatch);

        StartCoroutine(Ready());
    }

    IEnumerator Ready()
    {
        // Realtime wait, so the delay still runs when the game's time scale is zero.
        yield return new WaitForSecondsRealtime(1f);
        ready = true;
    }

    public override void OnPanelIsClosing()
    {
        foreach (var i in GetComponentsInChildren<RenderUIMesh>())
        {
            i.End(0.05f);
        }
    }

    public void Update()
    {
        // Once closing has begun, further input is ignored so that BeginClose is not triggered a
        // second time.
        if(closing == true)
        {
            return;
        }

        if (!ready)
        {
            return;
        }

        if (InputController.I().CancelBtn() || InputController.I().ConfirmButton())
        {
            BeginClose();
        }
    }

    /// <summary>
    /// A missing instance counts as closed.
    /// </summary>
    public static bool ClosingOrClosed()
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

    public void Done()
    {
        if (!ready)
        {
            return;
        }

        BeginClose();
    }
}
