/*
 * Drives a machine that players feed items into. Its shared processing record is found or created
 * in RegionData by identifier. Awake binds to the record's item and slurry events to play one-shot
 * sounds. Update polls the record each frame to switch the spin and bounce animations, a looping
 * running sound and a HUD panel. The primary button starts a cutscene that places the camera and
 * player before opening the UI_NewReconstitooter panel, and cancel leaves through the static Exit.
 * The secondary button deposits the hotbar item directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewReconstitooter : MonoBehaviour, IInteractable {

    public CameraSetting camSetting;
    /// <summary>
    /// Shared record for this machine, assigned in Awake and read every frame by IsProcessing and
    /// HasSlurry, which treat null as idle and empty.
    /// </summary>
    RegionData.ReconstitooterData recon = null;
    public string identifier = "reconstitooter1";
    [Space(15)]
    public Transform top;
    public SinScaleAnimate bouncyAnimate;
    public SpinAThing spinyAnimate;
    AudioSource mProcessingSound = null;
    bool mWasProcessing = false; // To detect when processing starts/stops
    public Transform pickupHook;
    /// <summary>
    /// Set once the cutscene routine has opened the panel; while false, Update skips the cancel
    /// check, and it is cleared again on cancel.
    /// </summary>
    public bool ready;
    public Transform playerHook;
    public string sanimation = "yay";

    private void Awake()
    {
        // Machines with the same identifier resolve to one record, so a missing entry is created
        // here rather than left null, which keeps the event subscriptions below valid.
        recon = RegionData.ReconstitooterData.Get(identifier);
        if (recon == null)
        {
            recon = RegionData.ReconstitooterData.Add(identifier);
        }
        recon.OnProcessItem += OnProcessItem;
        recon.OnAddSlurry += OnAddSlurry;

        // Animations start off; Update turns them on only when it sees processing begin, because
        // mWasProcessing starts false.
        EnableAnimations(false);
    }

    void EnableAnimations(bool enable)
    {
        if (bouncyAnimate != null)
        {
            bouncyAnimate.enabled = enable;
        }
        if (spinyAnimate != null)
        {
            spinyAnimate.enabled = enable;
        }
    }

    private void OnDestroy()
    {
        // The looping sound lives on its own object created through AudioManager, so it is
        // destroyed here as well, or it would outlive the machine.
        if (mProcessingSound != null)
        {
            Destroy(mProcessingSound.gameObject);
        }
		// Unsubscribing stops the shared record, which outlives this component, from calling
		// handlers on a destroyed object.
		if (recon != null)
		{
			recon.OnProcessItem -= OnProcessItem;
			recon.OnAddSlurry -= OnAddSlurry;
		}
    }

    private void OnProcessItem()
    {
        // Logic for processing item sound is now in Update()
        AudioManager.I().PlaySequence3D(AudioLibrary.Get().reconstitootAddItemSound, GetSoundPosition());
    }

    private void OnAddSlurry()
    {
        AudioManager.I().PlaySequence3D(AudioLibrary.Get().reconstitootFinishSound, GetSoundPosition());
    }

    #region interface
    public void DetermineAction(PlayerInteraction i)
    {
        // While the town project is hidden, neither button queues an action, so interacting does
        // nothing.
        if (TownProjectState.Get(TownProjects.TownProjectTag.reconstitooterNew).Status == TownProjects.TownProjectStatus.hidden)
        {
            return;
        }
        if (i.btnPress == 0)
        {
            i.completeAction += BeginReconstitoot;
        }

        if (i.btnPress == 1)
        {
            // The direct deposit is queued only when the hotbar holds something that passes
            // CanReconstitoot; DirectDeposit checks again when the action completes.
            if (!i.hotbarItem.IsEmpty())
            {
                if (UI_NewReconstitooter.CanReconstitoot(i.hotbarItem))
                {
                    i.completeAction += DirectDeposit;
                }
            }
        }
    }

    private void DirectDeposit(PlayerInteraction i)
    {
        // The hotbar can change between queueing and completion, so emptiness is rechecked. A full
        // machine stops the deposit with an error before anything is added.
        if (i.hotbarItem.IsEmpty())
        {
            return;
        }

        bool isFull = UI_NewReconstitooter.ReconstitooterIsFull(recon);
        bool canReconstitoot = UI_NewReconstitooter.CanReconstitoot(i.hotbarItem);

        if (isFull)
        {
            UI_NewReconstitooter.ItsFullError();
            return;
        }

        if (!canReconstitoot)
        {
            UI_NewReconstitooter.CantReconstitootError();
        }

        UI_NewReconstitooter.AddToReconstitooter_S(recon, i.hotbarItem);
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    #endregion

    public string[] FetchHeaders()
    {
        return new string[]
        {
        };
    }
    public void BeginReconstitoot(PlayerInteraction i)
    {
        // An available project is offered through the task dialog instead, and its Begin runs only
        // if the player confirms there. Any other status that got past the hidden check in
        // DetermineAction goes straight to the cutscene.
        if (TownProjectState.Get(TownProjects.TownProjectTag.reconstitooterNew).Status == TownProjects.TownProjectStatus.available)
        {
            UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(TownProjects.TownProjectTag.reconstitooterNew, transform);
            UI_TinstleTaskInitiate.instance.action += TownProjectState.Get(TownProjects.TownProjectTag.reconstitooterNew).Begin;
            return;
        }

        StartCoroutine(BeginReconstitoot_Routine());
    }

    IEnumerator BeginReconstitoot_Routine()
    {
        // Order matters: the game enters cutscene state first, which also keeps the HUD closed in
        // Update. Then the camera snaps to the machine and the player is stopped and placed at
        // playerHook, before the one-second pause and the panel opening.
        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        CameraLerp.instance.ChangeTarget(transform);
        CameraLerp.instance.SwitchState(camSetting);
        CameraLerp.instance.InstantSnapToState();

        Player.instance.navMeshAgent.isStopped = true;
        Player.instance.transform.position = playerHook.position;
        Player.instance.transform.rotation = playerHook.rotation;

        yield return new WaitForSeconds(1);

        UIManager.I().GetPanel<UI_NewReconstitooter>().Init(this);
        ready = true;
    }

    /// <summary>
    /// Static so the panel can leave without a reference; it restores normal state and snaps the
    /// camera back onto the player. It does not touch ready, which the cancel branch in Update
    /// clears.
    /// </summary>
    public static void Exit()
    {
        GameManager.I().TransitionState(GameManager.GameState.normal);

        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.InstantSnapToState();
    }

    Vector3 GetSoundPosition()
    {
        return transform.position;
    }

    bool IsProcessing()
    {
        return recon != null && recon.processingItems != null && recon.processingItems.Count > 0;
    }

    bool HasSlurry()
    {
        return recon != null && recon.slurry > 0;
    }

    private void Update()
    {
        bool currentProcessingState = IsProcessing();

        // Acts only on transitions. When processing goes from false to true, the animations turn
        // on and one loop sound starts from the first clip of the running sequence; when it goes
        // from true to false, the loop object is destroyed.
        if (mWasProcessing != currentProcessingState)
        {
            mWasProcessing = currentProcessingState;
            EnableAnimations(currentProcessingState);

            if (currentProcessingState) // Just started processing
            {
                if (mProcessingSound == null)
                {
                    AudioSequence loopSound = AudioLibrary.Get().reconstitootRunningSound;
                    if (loopSound != null)
                    {
                        mProcessingSound = AudioManager.I().Play3D(loopSound.chain[0], GetSoundPosition());
                    }
                }
            }
            else // Just stopped processing
            {
                if (mProcessingSound != null)
                {
                    Destroy(mProcessingSound.gameObject);
                    mProcessingSound = null;
                }
            }
        }

        // The HUD should show while slurry remains or items are processing, but never alongside
        // the full panel, outside normal game state, or under a modal. For example, slurry 3
        // during a cutscene gives false, so an open HUD starts closing.
        bool shouldBeOpen = (HasSlurry() || currentProcessingState) && UI_NewReconstitooter.instance == null;

        if (GameManager.I().currentState != GameManager.GameState.normal || UIManager.I().modalOpen)
        {
            shouldBeOpen = false;
        }

        bool alreadyOpen = !UI_ReconstitooterHUD.ClosedOrClosing();

        // Init or BeginClose is called only when the wanted and actual states differ, so the panel
        // is not reopened every frame.
        if (shouldBeOpen != alreadyOpen)
        {
            if (shouldBeOpen)
            {
                UIManager.I().GetPanel<UI_ReconstitooterHUD>().Init(this, recon);
            }
            else
            {
                UI_ReconstitooterHUD.instance.BeginClose();
            }
        }

        if (!ready)
        {
            return;
        }

        // Cancel closes the panel if it exists, restores camera and state, and clears ready so
        // this runs once per visit.
        if (InputController.I().CancelBtn())
        {
            UI_NewReconstitooter.CloseIfInstanced();
            Exit();
            ready = false;
        }
    }

    void Reconstitoot()
    {
        AudioManager.I().PlaySequence(AudioLibrary.Get().reconstitoot);
        // Each call consumes one TrashItem from the player inventory and then awards a single
        // prize at pickupHook.
        InventoryManager.PlayerInv().ConsumeThis(FullItemLibrary.Get().GetItem("TrashItem"), 1);
        HelperMonkey.I().PopThis(transform);
        UI_ReconstitootTooltip.Boop();

        Object.FindObjectOfType<PlayerAnimator>().PlayClip(sanimation);
        Stats.Statistics.I().LogAction(Stats.ActionType.reconstitootedACan);

        // The checks are chained: the nurny roll runs only when the gummy roll fails, and the
        // token is the fallback. If the rolls succeed at their given percentages, the odds are 77%
        // gummy, 23% × 85% ≈ 19.6% nurny and 23% × 15% ≈ 3.5% token.
        if (HelperMonkey.PercentBasedChance(77))
        {
            GiveGummy();
            return;
        }

        if (HelperMonkey.PercentBasedChance(85))
        {
            GiveNurny();
            return;
        }

        GiveToken();
    }

    void GiveToken()
    {
        PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("GotsaponToken"), 1, pickupHook.position, 0.55f, SceneTag.notApplicable, false);
    }

    void GiveGummy()
    {
        PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("GummiesItem"), 1, pickupHook.position, 0.55f, SceneTag.notApplicable, false);
    }

    void GiveNurny()
    {
        PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("nurny"), 1, pickupHook.position, 0.55f, SceneTag.notApplicable, false);
    }
}
