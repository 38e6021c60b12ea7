/*
 * Runs the pre-game flow as a small state machine and ends by fading to black and loading the
 * gameLoader scene. EnterState closes the current state's panel through ExitState, records the new
 * state and then runs its entry action, which may chain straight into another state. Awake asks
 * for readyToPlay, so the fade and load start at once. The terms-and-conditions path shows its
 * panel only when no agreement is stored in PlayerPrefs. Agreed or Decline, called from that
 * panel, move it on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static NumberLibrary;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using TMPro;
using Prime31.ZestKit;

public class AlphaTesterVerify : UI_Panel, IRecordInstance
{
    /// <summary>
    /// Set by RecordInstance, not by Awake, so it stays null until that method has been called.
    /// </summary>
    public static AlphaTesterVerify instance;
    
    public CanvasGroup cvs;
    public const int verificationMode = 0;

    public GameObject auth_patreon, termsAndCond;
    public enum State
    {
        awake,
        auth,
        enterKey,
        termsAndConditions,
        readyToPlay,
    }
    public TMP_InputField input;
    public State currentState;
    const bool disableTermsAndConditions = true;
    /// <summary>
    /// Prefix shared by every key name that ExistingAuthKey builds.
    /// </summary>
    public const string closedAlphaKeyKey = "Ooblets_key_";

    public void RecordInstance()
    {
        instance = this;
    }

	public void Awake()
	{
        // Keeps ZestKit tweens alive across scene loads instead of clearing them when gameLoader
        // loads.
        ZestKit.removeAllTweensOnLevelLoad = false;
        ZestKit.enableBabysitter = true;
        UIManager.I().GetPanel<UI_Version>(null,0).Go("force");
        // currentState starts at awake unless it is set in the inspector, so this runs the
        // readyToPlay entry and begins loading. If the field is already readyToPlay, EnterState
        // returns early and nothing loads.
        EnterState(State.readyToPlay);
	}

	void ExitState(State state)
    {
        switch (state)
        {
            default:
                break;
            case State.enterKey:
                auth_patreon.SetActive(false);
                break;
            case State.termsAndConditions:
                termsAndCond.SetActive(false);
                break;
        }
    }

    void EnterState(State state)
    {
        // Re-entering the current state does nothing, so the readyToPlay coroutine cannot be
        // started twice this way.
        if (state == currentState) { return; }
        ExitState(currentState);
        currentState = state;

        switch (currentState)
        {
            default:
                break;
            case State.auth:
                // auth has no panel of its own and hands straight on. The nested call runs
                // ExitState(auth), which has nothing to close.
                EnterState(State.readyToPlay);
                break;
            case State.enterKey:
                auth_patreon.SetActive(true);
                break;
            case State.termsAndConditions:
                if (!AlreadyAgreed())
                {
                    termsAndCond.SetActive(true);
                    GetComponentInChildren<Scroller>().CalculateRows(100, 1, 48);
                }
                else
                {
                    EnterState(State.readyToPlay);
                }
                break;
            case State.readyToPlay:
                StartCoroutine(Go_Routine());
                break;
        }
    }

    public void Go()
    {
        UnityEngine.Debug.LogError("this button shouldnt exist");
    }

    /// <summary>
    /// Builds the key name for the build's preview auth type, for example prefix + version +
    /// "_externalPreview_" + branch. Both legacy types and any unlisted value return the same
    /// marker string, and none returns its own marker.
    /// </summary>
    public static string ExistingAuthKey()
    {
        switch (DeveloperSettings.Get().authType)
        {
            default:
            case DeveloperSettings.AuthType.legacy_steamID: case DeveloperSettings.AuthType.legacy_partnerMicrosoft:
                return "err_legacy";
            case DeveloperSettings.AuthType.partner_internal:
                return closedAlphaKeyKey
                    + DeveloperSettings.Get().VersionString(false, false)
                    + "_internalPreview_"
                    + DeveloperSettings.Get().buildBranch;
            case DeveloperSettings.AuthType.preview_external:
                return closedAlphaKeyKey
                    + DeveloperSettings.Get().VersionString(false, false)
                    + "_externalPreview_"
                    + DeveloperSettings.Get().buildBranch;
            case DeveloperSettings.AuthType.none:
                return "err_noAuthNeeded";
        }
    }

    public void Agreed()
    {
        StartCoroutine(AgreedRoutine());
    }

    /// <summary>
    /// Interaction stays off while the server call runs, so the panel can't be used again
    /// meanwhile. The local agreement flag is written only after that coroutine finishes.
    /// </summary>
    IEnumerator AgreedRoutine()
    {
        cvs.interactable = false;
        yield return StartCoroutine(MetaManager.I().TellServer_Agreed());
        PlayerPrefs.SetInt("Ooblets_tAndC_agree", 1);
        EnterState(State.readyToPlay);
    }

    bool AlreadyAgreed()
    {
        return PlayerPrefs.GetInt("Ooblets_tAndC_agree",0) == 1;
    }

    public void Decline()
    {
        cvs.interactable = false;
        ServiceManager.Service.Quit();
    }


    /// <summary>
    /// Snaps the fade to clear so the fade to black starts from zero, then polls each frame until
    /// the screen is fully black. It waits one more frame before the blocking LoadScene.
    /// </summary>
    IEnumerator Go_Routine()
    {
        FadeInFadeOut.I().ForceToValue(0);
        StartCoroutine(FadeInFadeOut.I().BeginFadeToBlack(1, 0, FadeInFadeOut.fademode.alpha));
        while (!FadeInFadeOut.TotallyBlack())
        {
            yield return null;
        }
        yield return null;
        SceneManager.LoadScene("gameLoader");
    }
}
