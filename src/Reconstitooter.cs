/*
 * Runs a reconstitoot station. Once its town project has begun, interacting either plays the
 * introductory cutscene or, if the player holds a TrashItem, locks the player and camera into
 * station mode. In that mode, Update turns each click or confirm into one reconstitoot that
 * consumes trash and spawns a random reward, and cancel leaves the mode. The ready flag gates
 * Update. The static PickupSpawner.useSpitCurve and ToolJoint flags are set on entry and reset by
 * Exit, so entry and Exit must stay paired.
 */
using System.Collections;
using UnityEngine;

public class Reconstitooter : MonoBehaviour, IInteractable
{

    public string sanimation = "yay";

    public CameraSetting camSetting;
    public Transform pickupHook;

    public bool ready;
    /// <summary>
    /// Holds the time of the last reconstitoot; Update ignores input for 0.15 s after it.
    /// </summary>
    float lastReconstitoot;

    public Transform playerHook;



    //========= INTERACTION =======

    public void DetermineAction(PlayerInteraction i) {
        // Before the project has begun, the station ignores interaction entirely.
        if (!TownProjectState.Get(TownProjects.TownProjectTag.legacy_cleanupTrash).HasBegun()) {
            return;
        }

        if (i.btnPress == 0) {
            i.completeAction += BeginReconstitoot;   
        }      
    }

    public bool CanBeInteractedWith() {
        return true;
    }

    public string[] FetchHeaders() {
        return new string[0];
    }

    public void BeginReconstitoot(PlayerInteraction i) {
        // While the project is still active, interacting plays the cutscene and marks the project
        // as seen instead of starting the station.
        if (TownProjectState.Get(TownProjects.TownProjectTag.legacy_cleanupTrash).Status == TownProjects.TownProjectStatus.active) {
            NewCutsceneSystem.StaticGO(UnlockLibrary.Get().reconstitootCustscene);
            TownProjectState.Get(TownProjects.TownProjectTag.legacy_cleanupTrash).MarkAsSeen();
            return;
        }
        if (HasTrash()) {
            StartCoroutine(BeginReconstitoot_Routine());
        }
        else {
            UIManager.I().GetPanel<UI_InfoDialog>().ShowText("You don't have any Mystery Cans to reconstitoot", true, 700f);
        }
    }

    IEnumerator BeginReconstitoot_Routine() {
        NoToolJoint();
        GameManager.I().TransitionState(GameManager.GameState.cutscene);

        CameraLerp.instance.ChangeTarget(transform, false);
        CameraLerp.instance.SwitchState(camSetting);
        CameraLerp.instance.InstantSnapToState();
        Player.instance.navMeshAgent.isStopped = true;
        Player.instance.transform.position = playerHook.transform.position;
        Player.instance.transform.rotation = playerHook.transform.rotation;


        // Input is accepted only after a one-second settle, when ready turns true.
        yield return new WaitForSeconds(1);
        ready = true;

        PickupSpawner.useSpitCurve = true;

        UIManager.I().GetPanel<UI_ReconstitootTooltip>();
    }

    bool HasTrash() {
        return InventoryManager.PlayerInv().HasItem(FullItemLibrary.Get().GetItem("TrashItem"), 1);
    }

    //========= UPDATE =====

    private void Update() {
        if (!ready) {
            return;
        }
        // First a throttle, then a skip while a reward or info dialog is open, so presses meant
        // for those panels are not consumed here.
        if (Time.time < lastReconstitoot + 0.15f) {
            return;
        }
        if (UI_JunkGet_Simple.instance != null || UI_InfoDialog.instance != null) {
            return;
        }
        if (InputController.I().ClickOrConfirm()) {
            // The check runs on every press because each reconstitoot consumes trash. Running out
            // shows a message and keeps the mode open.
            if (!HasTrash()) {
                UIManager.I().GetPanel<UI_InfoDialog>().ShowText("You don't have any more Mystery Cans to reconstitoot!", true, 700f);
                return;
            }

            Reconstitoot();
            lastReconstitoot = Time.time;
        }

        if (InputController.I().CancelBtn()) {
            Exit();
        }
    }


    void Exit() {
        PickupSpawner.useSpitCurve = false;
        ready = false;
        GameManager.I().TransitionState(GameManager.GameState.normal);

        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.InstantSnapToState();

        YesToolJoint();

        
        if (UI_ReconstitootTooltip.instance != null) {
            UI_ReconstitootTooltip.instance.BeginClose();
        }
    }

    void YesToolJoint() {
        ToolJoint.disableToolForNow_forAnimationStuff = false;
        Player.instance.GetComponentInChildren<ToolJoint>().ShowTool();
    }

    void NoToolJoint() {
        ToolJoint.disableToolForNow_forAnimationStuff = true;
        Player.instance.GetComponentInChildren<ToolJoint>().HideTool();
    }

    //=========== DO ======

    void Reconstitoot() {

        AudioManager.I().PlaySequence(AudioLibrary.Get().reconstitoot);
        InventoryManager.PlayerInv().ConsumeThis(FullItemLibrary.Get().GetItem("TrashItem"));

        HelperMonkey.I().PopThis(transform, true, 70f);
        UI_ReconstitootTooltip.Boop();

        FindObjectOfType<PlayerAnimator>().PlayClip(sanimation, 1);



        Stats.Statistics.I().LogAction(Stats.ActionType.reconstitootedACan, 1);

        // The rolls cascade. A passing first roll gives gummies; otherwise a second roll gives the
        // nurny item, and only when both fail is a token given.
        if (HelperMonkey.PercentBasedChance(77)) {
            GiveGummy();
        }
        else if (HelperMonkey.PercentBasedChance(85)) {
            GiveNurny();
        }
        else {
            GiveToken();
        }
        
    }

    void GiveToken() {
        PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("GotsaponToken"), 1, pickupHook.position, 0.55f);
    }

    void GiveGummy() { 
        PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("GummiesItem"), 1, pickupHook.position, 0.55f);
    }

    void GiveNurny() {
        PickupSpawner.I().ItemExplosion_New(FullItemLibrary.Get().GetItem("nurny"), 1, pickupHook.position, 0.55f);
    }
}
