/*
 * Starts the main menu when onAwake is set and quickStart is not. It picks and loads background
 * visuals, switches to menu music and, after a two-second logo fade-in, opens the menu panels. On
 * platforms reporting multiple users, an engagement screen is shown if no user is signed in. With
 * a user, or on single-user platforms, the save table of contents is loaded before MainMenuPanels
 * runs.
 */
using System;
using System.Collections;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewMMController : MonoBehaviour
{
    public bool quickStart;
    public StartingScenario quickStart_ss;    public string quickStart_fromSave;
    public bool onAwake;
    public enum MMVisuals
    {
        none = 0,
        random = 1,
        badgetownSteps = 2,
        tuds = 3,
        legsyDancing = 4
    }
    public MMVisuals mmVisuals;

    public CameraSetting[] cameraSettings;

    private void Awake()
    {
        // The ZestKit settings come before the onAwake check, so they apply even when the menu
        // routine doesn't start.
        ZestKit.removeAllTweensOnLevelLoad = false;
        ZestKit.enableBabysitter = true;

        if (!onAwake)
            return;
        if (!quickStart)
        {
            StartCoroutine(LoadMMVisuals());
            MusicManager.I().TransitionToThisMusic(AudioLibrary.Get().GetAmbienceFor("NewMainMenu").RandomMusicBecauseSceneChanged(), .1f, 0f);
            StartCoroutine(MainMenuRoutine());
        }

    }

    IEnumerator LoadMMVisuals()
    {
        if(mmVisuals==MMVisuals.random)
        {
            // The int upper bound of Random.Range is exclusive, so with five names this picks 2 to
            // 4, never none or random.
            mmVisuals = (MMVisuals)UnityEngine.Random.Range(2, Enum.GetNames(typeof(MMVisuals)).Length);
        }

        if (mmVisuals == MMVisuals.badgetownSteps || mmVisuals == MMVisuals.tuds || mmVisuals == MMVisuals.legsyDancing)
        {
            // The three scene-backed visuals load bt_ForMM additively, keeping the menu scene
            // loaded.
            SceneManager.LoadScene("bt_ForMM", LoadSceneMode.Additive);
        }

        // Waits until a CameraLerp exists before framing the camera.
        while (CameraLerp.instance == null)
        {
            yield return null;
        }

        Transform camTarget = null;
        CameraSetting cs = null;
        switch (mmVisuals)
        {
            case MMVisuals.tuds:
                cs = cameraSettings[0];
                camTarget = transform.Find("camTarget_tuds").transform;
            break;
            case MMVisuals.legsyDancing:
                cs = cameraSettings[0];
                camTarget = transform.Find("camTarget_legsy").transform;
                break;
            case MMVisuals.badgetownSteps:
                cs = cameraSettings[1];
                camTarget = transform.Find("camTarget_tumbleBuddies").transform;
                break;
            
        }
        // Visuals with no case, such as none, leave camTarget null and reuse the current camera
        // setting.
        CameraLerp.InstantSwitch(camTarget, cs == null ? CameraLerp.instance.cameraSetting : cs);
    }




    IEnumerator MainMenuRoutine()
    {
        StartCoroutine(FadeInFadeOut.I().BeginFadeToNotBlack(.5f, 0f, FadeInFadeOut.fademode.circle));
        UIManager.I().GetPanel<UI_AnimatedLogo>();

        // A realtime wait, so a zero time scale doesn't stall the menu.
        yield return new WaitForSecondsRealtime(2f);

        if (ServiceManager.Service.SupportsMultipleUsers())
            MainMenuRoutine_XboxOrOther();
        else
            MainMenuRoutine_Desktop();
    }
    void MainMenuRoutine_Desktop()
    {
        OobSave.OobletsTOC.LoadIfNull(() =>
        {
            MainMenuPanels(false);
            CameraLerp.instance.InstantSnapToState();
        });
    }
    void MainMenuRoutine_XboxOrOther()
    {
        if (ServiceManager.Manager.GetCurrentUser() == null)
        {
            UIManager.I().GetPanel<UI_PlatformEngagementScreen>().SetTextForPlatform();
        }
        else
        {
            OobSave.OobletsTOC.LoadIfNull(() =>
            {
                MainMenuPanels(true);
                CameraLerp.instance.InstantSnapToState();
            });
        }
    }

    /// <summary>
    /// Opens the user info panel only for multiple users, then the menu and news, the EULA only if
    /// never agreed, and experimental info when developer settings enable it.
    /// </summary>
    public static void MainMenuPanels(bool multiUser)
    {
        if (multiUser)
        {
            UIManager.I().GetPanel<UI_PlatformUserInfo>();
        }
        UIManager.I().GetPanel<UI_NewMainMenu>();

        UIManager.I().GetPanel<UI_DevNews>();
        UI_Eula.OpenIfNeverAgreed();

        if (DeveloperSettings.Get().Experimental())
        {
            UIManager.I().GetPanel<UI_ExperimentalInfo>();
        }
    }
}
