/*
 * Collects a short string from the player, either through on-screen key buttons that append
 * characters to a list or, when the control scheme is not 0, through a text input field filtered
 * to letters, '?', '!', '-' and space. Init must run first: it chooses the mode, seeds the
 * character list, turns caps back to automatic and starts a half-second cursor blink. Key buttons,
 * gamepad buttons and the trigger all go through PressKey_A. Done passes the result to the action
 * subscribers, and the cancel subscribers get an empty string when the panel is closed with the
 * cancel button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class UI_NewOnScreenKeyboard : UI_Panel, IRecordInstance
{
    public static UI_NewOnScreenKeyboard instance;
    List<char> selectedKeys;
    bool capsLock = true;
    /// <summary>
    /// While true, the next typed character turns caps off, so by default only the first letter is
    /// capitalised; pressing shift clears this flag.
    /// </summary>
    bool capsLockAuto = true;
    bool cursor = false;
    public GameObject[] controllerGrps;
    public GameObject keyboardGrp;
    bool allowClose;
    public delegate void DoThis(string passedQwerty);
    public event DoThis action;
    public event DoThis cancel;
    bool keyboardMode;
    public TMP_InputField inputField;
    /// <summary>
    /// Whitelist used by CorrectString in keyboard mode; any other character typed into the input
    /// field is dropped on the next frame.
    /// </summary>
    const string appropriateKeys_forkbm = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ?!- ";
    public TMP_Text outputText;

    public void RecordInstance()
    {
        instance = this;
    }

    #region qwerty keyboard

    public void PressKey_A(string key)
    {
        // Case is applied before the special words are checked, so those comparisons use the raw
        // key name.
        string newKey = capsLock ? key.ToUpper() : key.ToLower();
        if(key == "backspace") { Backspace(); return; }
        else
        if (key == "shift") { capsLockAuto = false; capsLock = !capsLock; RefreshKeys(); return; }
        else
        if (key == "space")
        {
            if (TooLong()) { UIManager.I().GetPanel<UI_ErrorTip>().Init("Too long!"); return; }
            selectedKeys.Add(" ".ToCharArray()[0]);
        }
        else
        {
            if (TooLong()) { UIManager.I().GetPanel<UI_ErrorTip>().Init("Too long!"); return; }
            // Only the first character of the key string is stored.
            selectedKeys.Add(newKey.ToCharArray()[0]);
        }
        // Auto-capitalisation: typing 'b' then 'o' right after Init gives 'Bo'; shift and
        // backspace return earlier and leave the auto flag alone.
        if (capsLockAuto && capsLock){capsLockAuto = false; capsLock = false; }
        RenderOutput();
        RefreshKeys();
    }
    bool TooLong()
    {
        // Limit of 15 characters: a 16th key press is refused with an error tip, while a longer
        // initialString is kept as given.
        return selectedKeys.Count >= 15;
    }
    void Backspace()
    {
        if (selectedKeys.Count == 0) return;
        selectedKeys.RemoveAt(selectedKeys.Count - 1);
        RenderOutput();
    }

    void RefreshKeys()
    {
        TMP_Text[] texts = GetComponentsInChildren<TMP_Text>();
        foreach(TMP_Text t in texts)
        {
            // Only labels on objects named 'rune' are recased; characters already stored keep the
            // case they were typed in.
            if (t.gameObject.name == "rune")
            {
                t.text = capsLock ? t.text.ToUpper() : t.text.ToLower();
            }
        }
    }
    #endregion

    public void Init(string initialString, bool allowPlayerToClose)
    {
        keyboardMode = MetaManager.I().ControlScheme() != 0;
        allowClose = allowPlayerToClose;
        keyboardGrp.SetActive(keyboardMode);
        for (int i = 0; i < controllerGrps.Length; i++) controllerGrps[i].SetActive(!keyboardMode);
        selectedKeys = HelperMonkey.ArrayToList<char>(initialString.ToCharArray());
        inputField.text = initialString;
        capsLockAuto = true;
        capsLock = true;
        RefreshKeys();
        RenderOutput();
        StartCoroutine(CursorTick());
    }

    void Update()
    {
        if (closing) return;
        // Cancel closes the panel and sends an empty string to the cancel subscribers; the rest of
        // the frame still checks the gamepad buttons.
        if (allowClose && InputController.I().CancelBtn()) { BeginClose(); if (cancel != null) cancel(""); }
        if (InputController.I().Gamepad_X_Btn()) PressKey_A("backspace");
        if (InputController.I().Gamepad_Y_Btn()) PressKey_A("space");
        if (InputController.I().LeftTrigger()) PressKey_A("shift");
        if (keyboardMode) CorrectString();
    }

    void CorrectString() //pare the input field down to the actual keys
    {
        string str = inputField.text;
        char[] chrs = str.ToCharArray();
        str = "";
        for (int i = 0; i < chrs.Length; i++)
        {
            if (appropriateKeys_forkbm.Contains(chrs[i].ToString())) str += chrs[i].ToString();
        }
        inputField.text = str;
    }

    IEnumerator CursorTick()
    {
        RenderOutput();
        while (true)
        {
            // A real-time wait keeps the cursor blinking even when Time.timeScale is zero.
            yield return new WaitForSecondsRealtime(0.5f);
            cursor = !cursor;
            RenderOutput();
        }
    }

    void RenderOutput()
    {
        // Creates the list if RenderOutput runs before Init has set it.
        if (selectedKeys == null) selectedKeys = new List<char>();
        string printTo = new string(selectedKeys.ToArray());
        outputText.text = printTo + (cursor ? "_" : "");
    }


    public void Done()
    {
        CorrectString();
        string toPass = keyboardMode ? inputField.text : new string(selectedKeys.ToArray());
        // Results of zero or one character are rejected, e.g. 'A' shows 'Too short!' and nothing
        // is sent.
        if (toPass.Length <= 1) { UIManager.I().GetPanel<UI_ErrorTip>().Init("Too short!"); return; }
        if (action != null) action(toPass);
        if (allowClose) BeginClose();
    }
}
