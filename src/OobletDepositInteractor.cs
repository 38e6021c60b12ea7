/*
 * Runs the wildlands gate interaction, where pressing the button either offers the next wildlands
 * level town project or opens the wildlands UI. From that UI, ChooseOobletRoutine_UI enters a
 * cutscene, lines the player's ooblets up behind them and waits while a list panel picks one.
 * Confirming starts Scan_Routine, which walks the ooblet through the gate, and Deposit then moves
 * it from the player's roster into the wildlands lists. The depositing flag ties these together by
 * holding the UI routine until the walk finishes or the player cancels. A child bounce animation
 * and particles mark an unseen wildlands challenge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OobletDepositInteractor : MonoBehaviour, IInteractable, IStandHelper
{
    /// <summary>
    /// Set in Awake to the most recently woken instance.
    /// </summary>
    public static OobletDepositInteractor instance;
    public DoorToScene gate;
    public CameraSetting tinstleTaskCam;
    bool depositing = false;
    /// <summary>
    /// Raised when the player backs out of the ooblet list, and reset at the start of each choice
    /// routine.
    /// </summary>
    public static bool playerCanceledRehome = false;
    bool tutorialing = false;

    OobletStats oobletChosen;
    public Transform oobletFrom;
    public Transform oobletTo;
    public CameraSetting cs1;

    private void Awake()
    {
        instance = this;
        // The gate comes from the scene connection to the wilds scene, replacing any inspector
        // value; Scan_Routine opens its doors.
        gate = SceneData.instance.GetSceneConnection(SceneTag.badgetownWilds).Door() as DoorToScene;

        RefreshAlertBounce();
    }

    public void RefreshAlertBounce()
    {
        WildlandsChallenge challenge = WildlandsChallenge.Get();

        // Bounce only for an existing challenge that has not been seen. When bouncing stops, the
        // animated child is reset to its rest pose so it does not stay frozen mid-bounce.
        bool bounce = challenge != null && !challenge.seen;

        var bounceScript = GetComponentInChildren<SinPositionAnimator>();

        // A SinPositionAnimator child is required here, unlike the ParticleSystem below, which is
        // checked for null.
        bounceScript.enabled = bounce;

        if (!bounce)
        {
            bounceScript.transform.localPosition = Vector3.zero;
            bounceScript.transform.localRotation = Quaternion.identity;
        }

        var ps = GetComponentInChildren<ParticleSystem>();
        if (ps != null)
        {
            if (!bounce)
            {
                ps.Stop();
                return;
            }
            ps.Play();
        }
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            i.completeAction += LaunchDeposit;
        }
    }

    private void LaunchWildlands(PlayerInteraction i)
    {
        UIManager.I().GetPanel<UI_Wildlands>().Init();
        OobletManager.I().wildlandsUIOpened = true;
    }

    void LaunchDeposit(PlayerInteraction i)
    {
        // Only the first matching rung is offered. For example, at level 4 the level 2 check fails
        // on level, so if the level 6 project is available its dialog opens. If none of the three
        // matches, including at level 10 or more, the wildlands UI opens.
        // WildlandsChallenge.Get(true) is called only with the level 2 offer.
        int level = WorldManager.I().wildlandsLevel;
        WorldManager.I().RefreshLinkedTownProjects();

        if (level < 2 && TownProjectState.Get(TownProjects.TownProjectTag.level2Wildlands).Status 
            == TownProjects.TownProjectStatus.available)
        {
            UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init
                (TownProjects.TownProjectTag.level2Wildlands, transform, tinstleTaskCam);
            UI_TinstleTaskInitiate.instance.action += TownProjectState.Get(TownProjects.TownProjectTag.level2Wildlands).Begin;
            WildlandsChallenge.Get(true);
        }
        else if (level < 6 && TownProjectState.Get(TownProjects.TownProjectTag.level6Wildlands).Status
            == TownProjects.TownProjectStatus.available)
        {
            UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init
                (TownProjects.TownProjectTag.level6Wildlands, transform, tinstleTaskCam);
            UI_TinstleTaskInitiate.instance.action += TownProjectState.Get(TownProjects.TownProjectTag.level6Wildlands).Begin;
        }
        else if (level < 10 && TownProjectState.Get(TownProjects.TownProjectTag.level10Wildlands).Status
            == TownProjects.TownProjectStatus.available)
        {
            UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init
                (TownProjects.TownProjectTag.level10Wildlands, transform, tinstleTaskCam);
            UI_TinstleTaskInitiate.instance.action += TownProjectState.Get(TownProjects.TownProjectTag.level10Wildlands).Begin;
        }
        else
        {
            LaunchWildlands(i);
        }
    }

    public string[] FetchHeaders()
    {
        return new string[] {
        };
    }

    void FreezeOutgridsOoblets()
    {
        // Null entries and those without a FollowBaby are skipped; each remaining one is taken off
        // navmesh control.
        GameObject[] ooblets = NPCController.Get(NPCName.outgrid).instancedFollowBabies;
        for (int i = 0; i < ooblets.Length; i++)
        {
            if (ooblets[i] == null)
            {
                continue;
            }
            FollowBaby fb = ooblets[i].GetComponent<FollowBaby>();
            if (fb == null)
            {
                continue;
            }
            fb.OC().DisableForBeingMovedInCode();
        }
    }

    void FreezePlayersOoblets(bool toggle)
    {
        List<PlayerOoblet> ooblets = OobletManager.I().GetCurrentFollowBabies();
        for (int i = 0; i < ooblets.Count; i++)
        {
            if(ooblets[i] == null)
            {
                continue;
            }
            FollowBaby fb = ooblets[i].FollowBaby();
            if(fb == null)
            {
                continue;
            }
            if (toggle)
            {
                fb.OC().DisableForBeingMovedInCode();
                // Freezing places ooblets in a line behind the player, 0.5 units apart: index 0
                // sits 0.5 behind and index 2 sits 1.5 behind. Unfreezing hands them back to their
                // nav agents.
                fb.transform.position = Player.instance.transform.position - Player.instance.transform.forward * (i + 1) * 0.5f;
            }
            else
            {
                fb.OC().ResumeNavMeshAgentControl();
            }
        }
    }

    #region UI

    public IEnumerator ChooseOobletRoutine_UI()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        UI_Wildlands.CloseIfNotClosed();
        FreezePlayersOoblets(true);
        depositing = true;
        playerCanceledRehome = false;
        UIManager.I().GetPanel<UI_GenericOobletList>().Init("rehome this ooblet", Wildlands_ConfirmChooseOoblet, Wildlands_Canceled, true);
        UI_GenericOobletList.instance.EnableCancelButton();
        // Polls each frame until depositing is cleared, either by Wildlands_Canceled or at the end
        // of Scan_Routine, then reopens the wildlands UI in both cases.
        while (depositing)
        {
            yield return null;
        }
        UIManager.I().GetPanel<UI_Wildlands>().Init();
    }

    void FinishedSplain()
    {
        TutorialTextLibrary.Get().End();
        tutorialing = false;
    }

    private void Wildlands_Canceled(OobletStats ooblet)
    {
        playerCanceledRehome = true;
        depositing = false;
        FreezePlayersOoblets(false);
    }

    private void Wildlands_ConfirmChooseOoblet(OobletStats playerOoblet)
    {
        // With one ooblet or fewer the choice is refused, so the player keeps at least one;
        // otherwise a confirmation dialog runs ChooseOoblet on accept.
        if(OobletManager.I().playerOoblets.Count <= 1)
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("You need to keep at least one ooblet!", -1, false, true);
            return;
        }
        oobletChosen = playerOoblet;
        UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Are you sure you want to send [oob] to the wildlands?".Replace("[oob]", oobletChosen.nickName));
        UI_ConfirmationDialog.instance.action += ChooseOoblet;
    }

    void ChooseOoblet()
    {
        // Following is switched off before the list closes so the ooblet does not path back to the
        // player as the scan starts.
        FollowBaby fb = oobletChosen.GetOobOfType<FollowBaby>();
        fb.doFollow = false;
        UI_GenericOobletList.instance.BeginClose();
        StartCoroutine(Scan_Routine(fb, oobletChosen));
    }

    bool oobletLeaving = false;
    public IEnumerator Scan_Routine(FollowBaby followBaby, OobletStats playerOoblet)
    {
        // Timeline: the ooblet snaps to oobletFrom, the camera switches, it jumps and the gate
        // opens, then a 1 s wait. It walks to oobletTo with NPC avoidance while the looping audio
        // starts, and the player waves after 0.5 s. The routine waits for arrival or
        // toot.TimedOut(10), then deposits, poofs the object, shows an alert, waits 1 s and
        // releases the other ooblets.
        OobletStats oob = followBaby.Stats();
        followBaby.doFollow = false;
        followBaby.OC().DisableForBeingMovedInCode();
        followBaby.OC().transform.position = oobletFrom.position;
        followBaby.OC().transform.rotation = oobletFrom.rotation;
        followBaby.OC().SetPropsofNavAgentToDefault();

        CameraLerp.InstantSwitch(transform, cs1);

        followBaby.OC().PlayStarjump();
        gate.OpenDoors();

        yield return new WaitForSeconds(1f);

        followBaby.OC().ResumeNavMeshAgentControl();
        DataLibrary.SetAgentAvoidance(followBaby.OC().NavAgent(), DataLibrary.AvoidanceLevel.walkingNPC, true);
        followBaby.OC().NavAgent().SetDestination(oobletTo.position);

        HelperMonkey.Timeout toot = new HelperMonkey.Timeout();

        // OobletLeavingAudio loops while this is true, so it is cleared after the walk to stop the
        // sound.
        oobletLeaving = true;
        StartCoroutine(OobletLeavingAudio(followBaby.gameObject));

        yield return new WaitForSeconds(0.5f);
        Player.instance.PA().PlayClip("wave4");

        // The timeout keeps the routine from waiting forever if the agent never strictly reaches
        // oobletTo.
        while(!followBaby.OC().ReachedTarget_Strict() && !toot.TimedOut(10))
        {
            yield return null;
        }

        oobletLeaving = false;

        Deposit(oob);

        followBaby.OC().PoofDestroy();
        UIManager.I().GetPanel<UI_BetterLittleAlert>().Go(
            "[ooblet] deposited in the Wildlands".Replace("[ooblet]", oob.nickName), 100, "", 3, 250, 0,AudioLibrary.Get().scanComplete
            );

        yield return new WaitForSeconds(1f);

        // Clearing depositing lets ChooseOobletRoutine_UI resume and reopen the wildlands panel.
        depositing = false;
        FreezePlayersOoblets(false);
    }

    #endregion

    internal static void TryRefreshBounce()
    {
        OobletDepositInteractor interactor = FindObjectOfType<OobletDepositInteractor>();
        if (interactor != null)
        {
            interactor.RefreshAlertBounce();
        }
    }

    IEnumerator OobletLeavingAudio(GameObject ooblet)
    {
        while (oobletLeaving)
        {
            // A random clip from oobletProcessing plays at the ooblet every 0.75 s. The flag is
            // checked before each play, so the loop ends within 0.75 s of it clearing.
            AudioManager.I().PlaySequence3D(AudioLibrary.Get().oobletProcessing[Random.Range(0,AudioLibrary.Get().oobletProcessing.Length)], ooblet.transform.position);
            yield return new WaitForSeconds(0.75f);
        }
    }

    void Deposit(OobletStats oob)
    {
        Stats.Statistics.I().LogAction(Stats.ActionType.depositedAnOoblet);
        // The ooblet leaves the player's roster and the lists are created on first use. Its
        // species is added to the history with duplicates removed, so each species appears at most
        // once after this call.
        OobletManager.I().playerOoblets.Remove(OobletManager.I().GetPlayerOobletByStats(oob));
        if(OobletManager.I().depositedOobletsInWildlands == null)
        {
            OobletManager.I().depositedOobletsInWildlands = new List<OobletStats>();
        }
        OobletManager.I().depositedOobletsInWildlands.Add(oob);
        oob.status = OobletStats.Status.inWildlands;
        if(OobletManager.I().wildlandsHistory == null)
        {
            OobletManager.I().wildlandsHistory = new List<OobletSpecies>();
        }
        OobletManager.I().wildlandsHistory.Add(oob.oobletType.species);
        OobletManager.I().wildlandsHistory = OobletManager.I().wildlandsHistory.ClearDuplicates();
    }

    public NumberLibrary.MinMax GetStandDistance()
    {
        // A zero range and no stand requirement place no constraint on where the player stands.
        return new NumberLibrary.MinMax(0, 0);
    }
    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        return PlayerInteraction.StandRequirement.none;
    }
}
