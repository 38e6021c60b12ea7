/*
 * Shows a "press to start" prompt whose button name follows the current control mode, and waits
 * for the confirm button. On platforms with multiple users, confirm first runs a sign-in prompt
 * and goes on to the main menu only when a user comes back. On other platforms it goes straight to
 * the main menu. m_signingIn stops repeat presses while either path is running. m_group is only
 * assigned in SetTextForPlatform, so that has to run before the first confirm press.
 */
using Glumberland.Services;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_PlatformEngagementScreen : UI_Panel, IRecordInstance
{
    private static UI_PlatformEngagementScreen sm_instance;
    [SerializeField] TextMeshProUGUI m_text;
    private bool m_signingIn;
    private CanvasGroup m_group;

    public void RecordInstance()
    {
        sm_instance = this;
    }

    public void SetTextForPlatform()
    {
        string text = "Press *ctrl_primaryBtn* To Start";

        m_text.text = DialogueHelper.CtrlModeSpecificReplacements(text);
        m_group = this.GetComponentInChildren<CanvasGroup>();
    }
    private void Start()
    {
        // Hands every joystick Rewired reports to the service's player, so any connected pad can
        // press confirm.
        foreach (Rewired.Joystick joystick in Rewired.ReInput.controllers.Joysticks)
        {
            ServiceManager.Manager.GetRewiredPlayer().controllers.AddController<Rewired.Joystick>(joystick.id, true);
        }
    }

    private void Update()
    {
        // The text is rebuilt every frame so the button name changes as soon as the control mode
        // does.
        string text = "Press *ctrl_primaryBtn* To Start";

        m_text.text = DialogueHelper.CtrlModeSpecificReplacements(text);
        if (m_signingIn == false)
        {
            if (ServiceManager.Manager.GetRewiredPlayer().GetButtonDown("confirm"))
            {
                // The prompt is hidden while sign-in or the menu transition is under way.
                m_group.alpha = 0;
                if (ServiceManager.Service.SupportsMultipleUsers())
                {
                    m_signingIn = true;
                    ServiceManager.Manager.ShowSignInModelAndSetupUser(true, (success, user) =>
                    {
                        if (success && user != null)
                        {
                            TransitionToRealMainMenu();
                        }
                        else
                        {
                            // A failed sign-in, or one with no user, re-arms input and shows the
                            // prompt again so the player can retry.
                            m_signingIn = false;
                            m_group.alpha = 1;
                        }
                    });
                }
                else
                {
                    m_signingIn = true;
                    TransitionToRealMainMenu(); 
                }
            }
        }
    }

    private void TransitionToRealMainMenu()
    {
        // The table of contents is loaded first, if it isn't already. Only in its callback are
        // bindings refreshed, this screen closed and the main menu panels opened.
        OobSave.OobletsTOC.LoadIfNull(
            delegate
            {
                ServiceManager.Manager.UpdateControllerBindings();
                BeginClose();
                NewMMController.MainMenuPanels(ServiceManager.Service.SupportsMultipleUsers());
            }, true
        );
    }
}
