/*
 * Shows the signed-in platform user's name and profile picture, and lets the player pick a
 * different user through the platform sign-in modal. Listeners are told about a user change
 * through the static UserSwapEvent. The picture arrives later through a callback, so it stays
 * hidden until a texture comes in.
 */
using System;
using Glumberland.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_PlatformUserInfo : UI_Panel, IRecordInstance {
    [SerializeField] private TextMeshProUGUI m_username;
    [SerializeField] private Image m_profilePicture;
    [SerializeField] private GameObject m_profilePanel;

    public static UI_PlatformUserInfo instance;
    public static event Action<User> UserSwapEvent;

    void Start () {
        User user = ServiceManager.Manager.GetCurrentUser ();
        SetupUserDisplayInfo (user);
    }

    /// <summary>
    /// The picture is hidden first so a stale image doesn't show while a new one loads. If there is
    /// no user, or the user is not signed in, the profile panel is hidden. The event fires here
    /// only when a caller asks for it.
    /// </summary>
    public void SetupUserDisplayInfo(User user, bool forceUserSwapEvent = false) {
        m_profilePicture.enabled = false;

        if (null != user && user.IsSignedIn() )
        {
            m_username.text = user.GetDisplayName();

            user.GetPhoto (OnGetUserProfilePicture);

            m_profilePanel.SetActive (true);
        }
        else
        {
            m_profilePanel.SetActive (false);
        }

        if (forceUserSwapEvent) {
            UserSwapEvent?.Invoke (user);    
        }
    }
    
    private void OnGetUserProfilePicture (Texture2D texture) {
        if (null != texture)
        {
            m_profilePicture.sprite = Sprite.Create (texture, new Rect(0, 0, texture.width, texture.height), new Vector2 (texture.width/2, texture.height/2));
            m_profilePicture.enabled = true;
        }
        else
        {
            m_profilePicture.enabled = false;
        }
    }

    public void ShowPlatformUserModal () {
        UIManager.I().TogglePauseAllPanels(true);

        // All panels are paused while the modal is up. On success with a user, the save table of
        // contents is loaded if needed before the display is updated, the event is raised and
        // panels are unpaused. On failure the display is cleared and panels are unpaused.
        ServiceManager.Manager.ShowSignInModelAndSetupUser (forceSignIn: true, (success, user) => {
            if (success) {
                if (null != user) {
                    OobSave.OobletsTOC.LoadIfNull(() => {
                        SetupUserDisplayInfo(user);
                        UserSwapEvent?.Invoke(user);

                        UIManager.I().TogglePauseAllPanels(false);
                    });
                }
            } else {
                SetupUserDisplayInfo (null);
                UIManager.I().TogglePauseAllPanels(false);
            }
        });
    }

    public void RecordInstance () {
        instance = this;
    }
}
