/*
 * Connects the game to the platform's user services. It initializes them once, keeps the signed-in
 * user and the last successfully set-up user, and reacts to sign-out, suspend and resume. It also
 * ties Rewired's player 0 to the joysticks and shows UI panels for sign-out or missing
 * controllers. Initialize must run, as a coroutine, before the other members use Service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Glumberland.Services;
using Rewired;

public class ServiceManager : MonoBehaviour
{
    public event Action<User> OnCurrentUserSignOut;

    static Services sm_service;
    static ServiceManager sm_manager;

    User m_currentUser;
    User m_lastUser;

    int m_currentUserID;
    int m_lastUserID;

    public static Services Service
    {
        get { return sm_service; }
        private set { sm_service = value; }
    }
    public static ServiceManager Manager
    {
        get { return sm_manager; }
        private set { sm_manager = value; }
    }

    /// <summary>
    /// Creates the shared Services once and registers the first caller as Manager. It then survives
    /// scene loads, hooks the service events and waits until the service's completion callback
    /// fires. On single-user platforms it adopts the launch user, and only then loads user
    /// settings.
    /// </summary>
    public IEnumerator Initialize()
    {
        if (null == Service)
            Service = new Services();

        if (null == ServiceManager.Manager)
            Manager = this;

        DontDestroyOnLoad(this);
        Service.UserSignOutEvent += OnUserSignOut;
        Service.SuspendEvent += OnGameSuspend;
        Service.ResumeEvent += OnGameResume;
        if (!Service.IsInitialized())
        {
            bool servicesInitialized = false;

            Service.Initialize(this,
                ()=>
                {
                    servicesInitialized = true;
                }
                );

            yield return new WaitUntil(()=> 
                {
                    return servicesInitialized;
                }
                
                );
        }

        if (!Service.SupportsMultipleUsers())
        {
            m_currentUser = Service.GetLaunchUser();
        }

        MetaManager.I().LoadUserSettings();
    }

    /// <summary>
    /// After resume, tries to remount the user from before suspension. On failure the current user
    /// is cleared. The main menu panel is then refreshed once the save table of contents has
    /// loaded, or the sign-out panel is shown when no menu exists.
    /// </summary>
    void OnGameResume()
    {
        Debug.Log("Resuming!");
        UI_PlatformUserInfo mainMenuPanel = FindObjectOfType<UI_PlatformUserInfo>();

        // Reset because controller ids seen before suspension may no longer apply.
        m_lastActiveRewiredControllerID = -1;

        if(m_lastUser != null && m_lastUser.IsSignedIn())
        {
            Debug.Log($"We have a user with id {m_lastUser.GetLocalID()}");
            Debug.Log("The user is still signed in, remount storage and continue.");

            SetupUser(m_lastUser, (success) =>
            {
                if(success == false)
                {
                    m_currentUser = null;
                    if(null != mainMenuPanel)
                    {
                        OobSave.OobletsTOC.LoadIfNull(() => {
                            mainMenuPanel.SetupUserDisplayInfo(m_currentUser, true);
                        });
                    }
                    else
                    {
                        UIManager.I().GetPanel<UI_PlatformUserSignOut>(null, 0);
                    }
                }
                else
                {
                    UpdateControllerBindings();
                }
            });
        }
        else
        {
            Debug.Log("The user is no longer signed in or null, show the modal.");
            UIManager.I().GetPanel<UI_PlatformUserSignOut>(null, 0);
        }
    }

    /// <summary>
    /// Keeps the local ids of both users and clears the current user, so resume has to set a user
    /// up again.
    /// </summary>
    void OnGameSuspend()
    {
        Debug.Log($"current user null? {m_currentUser == null}");
        Debug.Log($"current user null? {m_lastUser == null}");
        if (m_currentUser != null)
        {
            m_currentUserID = m_currentUser.GetLocalID();
        }
        if (m_lastUser != null)
        {
            m_lastUserID = m_lastUser.GetLocalID();
        }
        m_currentUser = null;
    }

    private void OnEnable()
    {
        if (Service != null)
        {
            Service.UserSignOutEvent += OnUserSignOut;
        }

        ReInput.ControllerDisconnectedEvent += OnControllerDisconnect;
    }
    private void OnDisable()
    {
        if (Service != null)
        {
            Service.UserSignOutEvent -= OnUserSignOut;
        }

        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnect;
    }

    /// <summary>
    /// Only the current user's sign-out matters. While the engagement screen is open, the user is
    /// cleared silently. Otherwise listeners are told with a null user and the sign-out panel is
    /// shown.
    /// </summary>
    void OnUserSignOut(User user)
    {
        if (m_currentUser != null && m_currentUser.CompareUser(user))
        {
            m_currentUser = null;

            UI_PlatformEngagementScreen uiEngagement = FindObjectOfType<UI_PlatformEngagementScreen>();
            if (null != uiEngagement)
            {
                return;
            }

            if (null != OnCurrentUserSignOut)
            {
                OnCurrentUserSignOut(null);
            }

            UIManager.I().GetPanel<UI_PlatformUserSignOut>(null, 0);
        }
    }
    public bool IsInitialized()
    {
        if (Service == null)
            return false;

        return Service.IsInitialized();
    }

    /// <summary>
    /// Drops a cached user who has since signed out, so callers never get a signed-out user.
    /// </summary>
    public User GetCurrentUser()
    {
        if (null != m_currentUser && false == m_currentUser.IsSignedIn())
        {
            m_currentUser = null;
        }

        return m_currentUser;
    }

    public User GetLastSignedInUser()
    {
        return m_lastUser;
    }

    /// <summary>
    /// On multi-user platforms the sign-in modal is shown only when no user is set or a new sign-in
    /// is forced. Panels stay paused until the modal and the user setup finish. A null user is
    /// reported with the modal's own success flag. Single-user platforms always report success with
    /// the launch user.
    /// </summary>
    public void ShowSignInModelAndSetupUser(bool forceSignIn, Action<bool, User> onSignInComplete)
    {
        if (Service.SupportsMultipleUsers())
        {
            if (m_currentUser == null || forceSignIn)
            {
                UIManager.I().TogglePauseAllPanels(true);
                Service.ShowUserSignInModal(false,
                (bool signInSuccess, User newUser) =>
                {
                    if(null == newUser)
                    {
                        UIManager.I().TogglePauseAllPanels(false);
                        onSignInComplete(signInSuccess, null);
                        return;
                    }

                    Manager.SetupUser(newUser,
                    (success) =>
                    {
                        UIManager.I().TogglePauseAllPanels(false);
                        onSignInComplete(success, newUser);
                    });
                });
            }
            else
            {
                onSignInComplete(true, m_currentUser);
            }
        }
        else
        {
            onSignInComplete(true, Service.GetLaunchUser());
        }
    }

    /// <summary>
    /// A null user fails at once. Otherwise the service activates the user. Success sets both
    /// current and last user; failure clears only the current one, so OnGameResume can still retry
    /// the last user.
    /// </summary>
    public void SetupUser(User user, Action<bool> onComplete)
    {
        Debug.Log("Setting up new user.");

        if(null == user)
        {
            Debug.Log("User is null, return failure.");
            onComplete(false);
            return;
        }

        Debug.Log($"User is {user.GetLocalID()}, return mount.");
        Service.SetActiveUser(user, (success) =>
        {
            if(success)
            {
                Debug.Log("Success on mount.");
                Debug.Log($"About to set current and last user to {user.GetLocalID()}");
                m_currentUser = user;
                m_lastUser = user;
                Debug.Log($"Is m_currentUser null? {m_currentUser == null}");
                Debug.Log($"Is m_lastUser null? {m_lastUser == null}");
            }
            else
            {
                Debug.Log("Mount failed.");
                m_currentUser = null;
            }

            onComplete(success);
        });
    }

    /// <summary>
    /// Only where the platform binds controllers to users: player 0 gets exactly the owned
    /// joysticks and tracks the last active joystick. The no-controllers panel is shown when none
    /// remain.
    /// </summary>
    public void UpdateControllerBindings()
    {
        if (Service.SupportsMultipleUsers() && Service.RequiredControllerUserBinding())
        {
            Rewired.Player rewiredPlayer = GetRewiredPlayer();
            rewiredPlayer.controllers.ClearAllControllers();
            foreach (Joystick joystick in ReInput.controllers.Joysticks)
            {
                if (IsControllerOwnedByCurrentUser(joystick))
                {
                    rewiredPlayer.controllers.AddController<Joystick>(joystick.id, true);
                }
            }

            rewiredPlayer.controllers.ClearLastActiveControllerChangedDelegates();
            rewiredPlayer.controllers.AddLastActiveControllerChangedDelegate(OnRewiredPlayerActiveControllerChanged);

            Controller activeController = rewiredPlayer.controllers.GetLastActiveController();
            if(null != activeController && activeController.type == ControllerType.Joystick)
            {
                m_lastActiveRewiredControllerID = activeController.id;//-1 for keyboard
            }


            if (rewiredPlayer.controllers.joystickCount == 0)
            {
                UIManager.I().GetPanel<UI_PlatformNoControllers>(null, 0);
            }
        }
    }

    void OnRewiredPlayerActiveControllerChanged(Rewired.Player player, Controller controller)
    {
        // Only joysticks with a non-negative id are tracked, so keyboard or mouse activity leaves
        // the stored id unchanged.
        if(null != controller &&  controller.type == ControllerType.Joystick && 0 <= controller.id)
        {
            m_lastActiveRewiredControllerID = controller.id;
        }
    }

    /// <summary>
    /// Both branches return true, so every joystick is treated as owned by the current user.
    /// </summary>
    public bool IsControllerOwnedByCurrentUser(Controller controller)
    {
        if (!Service.RequiredControllerUserBinding())
        {
            return true;
        }

        return true;
    }

    /// <summary>
    /// Id of the joystick last used by player 0; -1 means none is tracked.
    /// </summary>
    int m_lastActiveRewiredControllerID = -1;
    /// <summary>
    /// Prompts only when the tracked joystick itself disconnects. The id is reset, so the panel
    /// opens once per loss.
    /// </summary>
    void OnControllerDisconnect(ControllerStatusChangedEventArgs controllerEventArgs)
    {
        if(Service.RequiredControllerUserBinding() && -1 < m_lastActiveRewiredControllerID && controllerEventArgs.controllerType == ControllerType.Joystick &&  controllerEventArgs.controllerId == m_lastActiveRewiredControllerID)
        {
            m_lastActiveRewiredControllerID = -1;
            UIManager.I().GetPanel<UI_PlatformNoControllers>(null, 0);
        }
    }

    public Rewired.Player GetRewiredPlayer()
    {
        return ReInput.players.GetPlayer(0);
    }
}
