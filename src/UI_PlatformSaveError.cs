/*
 * Shows a save or load error dialog. It holds the retry and continue callbacks and shows the
 * button groups that fit the error and the build type. A caller sets it up with either
 * SetLoadError or SetErrorType, then a button handler closes the panel and runs the stored
 * callback. The main menu and exit paths fade to black and then restart the app.
 */
using System;
using Glumberland.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_PlatformSaveError : UI_Panel, IRecordInstance {
    public static UI_PlatformSaveError instance;

    public enum SaveErrorType
    {
        Generic, OutOfQuota, OutOfSpace
    }

    [SerializeField] private GameObject m_mainMenuGroup;
    
    [SerializeField] private TextMeshProUGUI m_text;

    

    public TMP_Text littleError;

    System.Action m_retryAction;
    System.Action m_continueAction;

    private const string MSG_ERROR_GENERIC = "Oh no! A save error has occurred! You can retry, return to the main menu, or continue without saving?";
    private const string MSG_ERROR_QUOTA = "Oh no! Looks like you're out of space to keep saving! You can retry, return to the main menu and delete some saves, or continue without saving.";
    private const string MSG_ERROR_SPACE = "Oh no! Looks like your local storage is full! You can make some space and retry, return to the main menu, or continue without saving.";
    private const string MSG_ERROR_LOAD = "Uh oh! It looks like one of your save files can't be loaded right now.";

    public GameObject repairBtnGrp;
    public GameObject continueBtnGrp;
    public GameObject exitBtnGrp;
    public GameObject proceedBtnGrp;

    public GameObject pcOnly_MessageAboutSaves;
    public GameObject pcOnly_MessageAboutRepairs;

    public void RecordInstance () {
        instance = this;
    }

    /// <summary>
    /// Sets up the dialog for a load failure. The main menu group is hidden and the given cause is
    /// shown in the small text. The saves message and the exit button are left hidden on Xbox
    /// builds, while Proceed is always shown.
    /// </summary>
    public void SetLoadError (Action retryAction, Action continueAction, string cause) {
        m_text.text = MSG_ERROR_LOAD;

        m_retryAction = retryAction;
        m_continueAction = continueAction;

        m_mainMenuGroup.SetActive(false);

        littleError.text = cause;

        if (DeveloperSettings.Get().buildType != DeveloperSettings.BuildType.xbox) {
            pcOnly_MessageAboutSaves.SetActive(true);    
        }

        DisplayProceed ();

        DisplayExitGameBtn ();
    }

    public void ExitGame() {
        MetaManager.I().QuitRoutine();
    }

    public void Proceed () {
        BeginClose ();
    }

    public void DisplayRepair() {
        pcOnly_MessageAboutRepairs.SetActive(true);
        pcOnly_MessageAboutSaves.SetActive(false);
        repairBtnGrp.SetActive (true);
    }

    public void DisplayProceed() {
        proceedBtnGrp.SetActive(true);
    }

    /// <summary>
    /// Xbox builds never show the exit button.
    /// </summary>
    public void DisplayExitGameBtn() {
        if (DeveloperSettings.Get().buildType == DeveloperSettings.BuildType.xbox) {
            return;
        }

        exitBtnGrp.SetActive (true);
    }

     public void DisplayContinue() {
        continueBtnGrp.SetActive (true);
    }

    public void Repair() {
        TocRepairHandler.AskRepair();
    }

    /// <summary>
    /// All three error types show the Continue button and differ only in their message. The
    /// continue callback is cleared, so Continue just closes the panel.
    /// </summary>
    public void SetErrorType(SaveErrorType type, Action retryAction)
    {
        switch (type)
        {
            case SaveErrorType.OutOfQuota:
                m_text.text = MSG_ERROR_QUOTA;
                DisplayContinue ();
                break;
            case SaveErrorType.OutOfSpace:
                m_text.text = MSG_ERROR_SPACE;
                DisplayContinue ();
                break;
            case SaveErrorType.Generic:
            default:
                m_text.text = MSG_ERROR_GENERIC;
                DisplayContinue ();
                break;
        }

        m_retryAction = retryAction;
        m_continueAction = null;

        m_mainMenuGroup.SetActive(true);
    }

    void Update () {
        if (UIManager.I().highestModal != this) {
            return;
        }
    }

    /// <summary>
    /// The callback is copied and both fields are cleared before it runs. If the callback sets up
    /// this panel again, its new actions are not wiped afterward.
    /// </summary>
    public void Continue()
    {
        BeginClose();

        Action action = m_continueAction;

        m_retryAction = null;
        m_continueAction = null;

        action?.Invoke();
    }

    /// <summary>
    /// Works like Continue but runs the retry callback.
    /// </summary>
    public void RetrySave()
    {
        BeginClose();

        Action action = m_retryAction;

        m_retryAction = null;
        m_continueAction = null;

        action?.Invoke();
    }

    /// <summary>
    /// Starts a fade to black and restarts the app once the fade reports it is done.
    /// </summary>
    public void ExitToMainMenu () {
        FadeInFadeOut fade = FindObjectOfType<FadeInFadeOut> ();
        StartCoroutine (fade.BeginFadeToBlack (1, 0));
        fade.completeDelegate += FinishRestart;
    }

    public void FinishRestart () {
        DebugGUI.RestartApp ();
    }
}
