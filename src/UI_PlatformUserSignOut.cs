/*
 * Asks the player to sign back in after being signed out, or to go to the main menu, which
 * restarts the app after a fade.
 */
using Glumberland.Services;
using UnityEngine;
using UnityEngine.UI;

public class UI_PlatformUserSignOut : UI_Panel, IRecordInstance {
    public static UI_PlatformUserSignOut instance;

    [SerializeField] private Button m_mainMenu;
    [SerializeField] private Button m_signIn;

    private bool m_signingIn;

    public void RecordInstance () {
        instance = this;
    }

    void Update () {
        if (UIManager.I().highestModal != this) {
            return;
        }
    }

    /// <summary>
    /// The modal's own success flag is not used. Sign-in is only accepted when the chosen user
    /// matches the last signed-in user. The panel closes only if setting up that user succeeds, and
    /// panels are unpaused on both branches.
    /// </summary>
    public void SignIn () {
        UIManager.I().TogglePauseAllPanels(true);

        ServiceManager.Service.ShowUserSignInModal(false, (modalSuccess, user) => {
            if (ServiceManager.Manager.GetLastSignedInUser().CompareUser(user)) {
                ServiceManager.Manager.SetupUser(user, setupSuccess => {
                    if (setupSuccess) {
                        BeginClose();
                    }

                    UIManager.I().TogglePauseAllPanels(false);
                });
            } else {
                UIManager.I().TogglePauseAllPanels(false);
            }
        });
    }

    /// <summary>
    /// Fades to black, then restarts the app once the fade completes.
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
