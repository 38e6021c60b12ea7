/*
 * Pause menu panel with settings, save, quit and return-to-main-menu actions. Save-related actions
 * check NewSaveManager.SafeToSave first. When saving is unsafe, a confirmation dialog is shown and
 * the follow-up action is attached to it. Otherwise the action runs right away, through real-time
 * coroutines that work while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using OobSave;

public class UI_PauseMenu : UI_Panel, IRecordInstance {
    public static UI_PauseMenu instance;

    public AltButtonJuice2 saveBtn;

    public GameObject mainMenuGrp, saveBtnGrp, saveQuitBtnGrp;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Start()
    {
        bool editor = Application.isEditor;
        bool console = DeveloperSettings.Get().IsConsole();

        mainMenuGrp.SetActive(true);

        // Editor and console builds show a separate save button; other builds show the
        // save-and-quit group.
        if (editor || console) {
            saveBtnGrp.SetActive(true);
        }
        else
        {
            saveQuitBtnGrp.SetActive(true);
        }
    }

    void Update()
    {
        // Input is ignored unless this menu is top of the modal stack, so a dialog opened from it
        // gets the cancel press instead.
        if (UIManager.I().highestModal != this)
        {
            return;
        }

        if (InputController.I().Controller().GetButtonDown("pauseMenu") || InputController.I().Controller().GetButtonDown("cancel"))
        {
            BeginClose();
        }
    }

    public void OpenSettings()
    {
        UIManager.I().GetPanel<UI_Settings>(null, 0).Init(false);

    }

    public void Quit()
    {
        MetaManager.I().QuitRoutine();
    }

    public void SaveAndQuit()
    {
        if (!NewSaveManager.SafeToSave())
        {
            UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Are you sure you want to quit? Progress since your last save will be lost!");
            // Confirming quits without saving only if the dialog runs its action; Save would
            // refuse in this state anyway.
            UI_ConfirmationDialog.instance.action += ConfirmSaveAndQuit;
        }
        else
        {
            ConfirmSaveAndQuit();
        }

        
    }

    public void ConfirmSaveAndQuit()
    {
        StartCoroutine(SaveAndQuitRoutine()); 
    }

    IEnumerator SaveAndQuitRoutine()
    {
        Save();
        yield return new WaitForSecondsRealtime(1f);
        // After a one-second real-time wait, the routine polls every frame until the saving panel
        // reports closing or closed, and only then quits.
        while (!UI_Saving.ClosingOrClosed())
        {
            yield return null; 
        }

        Quit();
    }


    public void Restart()
    {
        if (!NewSaveManager.SafeToSave())
        {
            UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Are you sure you want to quit? Progress since your last save will be lost!");
            // Confirming from the dialog goes straight to the fade-out and restart, with no save
            // attempt.
            UI_ConfirmationDialog.instance.action += ExitToMainMenu; 
        }
        else
        {
            StartCoroutine(ExitToMainMenuRoutine()); 
        }
    }

    IEnumerator ExitToMainMenuRoutine()
    {
        BlockInteractions();
        yield return new WaitForSecondsRealtime(0.2f);
        UIManager.I().GetPanel<UI_Saving>(null, 0).Go_Generic("Saving...");
        // Autosave is turned off before the explicit save, and the menu closes only after a
        // further one-second wait.
        GameManager.I().temporaryAutosaveDisable = true;
        NewSaveManager.I().SaveGame();
        yield return new WaitForSecondsRealtime(1f);
        
        BeginClose();
        ExitToMainMenu();
    }

    public static void ExitToMainMenu()
    {
        
        FadeInFadeOut fife = FindObjectOfType<FadeInFadeOut>();
        // The restart is chained to the fade's completion delegate, so it runs after the
        // one-second fade to black.
        fife.StartCoroutine(fife.BeginFadeToBlack(1f, 0f, FadeInFadeOut.fademode.both));
        fife.completeDelegate += DebugGUI.RestartApp;
    }


    public void Save()
    {
        if (!NewSaveManager.SafeToSave()) {
            UIManager.I().GetPanel<UI_ErrorTip>(null, 0).Init("You can't save right now", -1, false, true);
            return;
        }

        UIManager.I().GetPanel<UI_Saving>(null, 0).Go();
        // The save runs when the saving panel fires its action, not immediately here.
        UI_Saving.instance.action += NewSaveManager.I().SaveGame;
    }
}
