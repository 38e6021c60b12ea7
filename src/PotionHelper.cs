/*
 * Lets the player apply a potion from the inventory to one of the ooblets following them. A static
 * entry point creates one hidden PotionHelper object on first use. That object checks for
 * followers, stores the chosen inventory cell in a static field and opens an ooblet picker.
 * Picking an ooblet checks its size limits and asks for confirmation. Confirming adjusts
 * embiggened_state, consumes one potion and runs a cutscene that walks the ooblet to the petting
 * spot, plays the effect, then restores camera, game state and follow behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PotionHelper : MonoBehaviour
{

    /// <summary>
    /// Shared by the picker, confirmation and cutscene callbacks: set in UsePotion and read when an
    /// ooblet is chosen and confirmed.
    /// </summary>
    static InventoryCell potionBeingUsed;
    /// <summary>
    /// Set in UsePotionOnOoblet before the confirmation dialog opens, so ConfirmPotion and the
    /// cutscene coroutine know which ooblet to affect.
    /// </summary>
    static OobletStats oobletChosen;


    static PotionHelper instance = null;
    /// <summary>
    /// Creates the helper GameObject the first time and then forwards the call, so callers need no
    /// scene instance and coroutines have a MonoBehaviour to run on.
    /// </summary>
    public static void UsePotion_S(InventoryCell potion)
    {
        if (instance == null)
        {
            instance = new GameObject("PotionHelper").AddComponent<PotionHelper>();
        }

        instance.UsePotion(potion);
    }

    void UsePotion(InventoryCell potion)
    {
        // With no follower ooblets there is nothing to pick, so only an error tip is shown.
        if (!OobletManager.I().PlayerHasFollowBabies(false))
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("You don't have any ooblets following you to use this on!", -1, false, true);
            return;
        }


        potionBeingUsed = potion;

        // UsePotionOnOoblet runs when an ooblet is picked; the cancel callback does nothing.
        UIManager.I().GetPanel<UI_GenericOobletList>().Init("use potion", UsePotionOnOoblet, CancelUsePotionOnOoblet, true);

        UI_GenericOobletList.instance.ModalLayerMoveForward();
    }

    IEnumerator UsePotion_Routine()
    {
        //close the modal


        UI_Inventory.instance.CloseGrumboire();




        //turn off following behaviour if they exist: will work next time you use the hook though
        FollowBaby fb = oobletChosen.GetOobOfType<FollowBaby>();
        // Stays false when the ooblet has no FollowBaby component, and then nothing is restored
        // afterwards.
        bool origFollowState = false;

        if (fb != null)
        {
            origFollowState = fb.doFollow;
            fb.doFollow = false;
        }



        //run the coroutine for making the ooblet move to the pet area

        yield return StartCoroutine(ApplyPotionRoutine(oobletChosen.OC()));

        if (fb != null)
        {
            fb.doFollow = origFollowState;
        }

        //reopen the modal
        UIManager.I().GetPanel<UI_GrumboireModal>().OpenLast();
        yield return null;
    }


    IEnumerator ApplyPotionRoutine(OobletController oc)
    {
        // The current camera setting and target are saved first so they can be put back when the
        // cutscene ends.
        CameraSetting oldSetting = CameraLerp.instance.cameraSetting;
        Transform oldTarget = CameraLerp.instance.cameraTarget;


        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0);
        OobletManager.I().GetPettingHooks(oc);

        oc.NavAgent().isStopped = true;
        oc.NavAgent().velocity = Vector3.zero;
        oc.GoHere(OobletManager.I().PettingHelper_Oob());
        CameraLerp.instance.ChangeTarget(oc.transform);
        CameraLerp.instance.SwitchState("cutsceneZommedInCam4");
        CameraLerp.instance.InstantSnapToState();
        OobletManager.Timeout tm = new OobletManager.Timeout();
        // Waits for the ooblet to reach the petting spot, but stops waiting once TimedOut(6)
        // returns true, so a blocked path cannot stall the cutscene.
        while (!oc.ReachedTarget() && !tm.TimedOut(6))
        {

            yield return null;
        }

        yield return new WaitForSeconds(1.5f);

        //wait for them to get there, then trigger the potion thing

        oc.AnimateFaceAndThenRevert(oc.stats.oobletType.happyFace, 2);
        oc.PotionEffect();
        oobletChosen.OC().ScaleToAppropriateSize(1f);

        yield return new WaitForSeconds(2.5f);

        GameManager.I().TransitionState(GameManager.GameState.normal, 0);
        CameraLerp.instance.SwitchState(oldSetting);
        CameraLerp.instance.ChangeTarget(oldTarget);

    }



    void CancelUsePotionOnOoblet(OobletStats ooblet)
    {

    }


    void UsePotionOnOoblet(OobletStats ooblet)
    {
        // Each limit applies only to its own template: at state 3 or more the template that
        // ConfirmPotion increments is refused, and at -3 or less the one it decrements. Example:
        // state 3 with the incrementing potion shows the error and returns before oobletChosen is
        // set.
        if (ooblet.embiggened_state >= 3 && potionBeingUsed.template.referenceUUID == "d847688daf98b874eba0986319b51383")
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("Ooblet can't be any bigger!");
            return;
        }

        if (ooblet.embiggened_state <= -3 && potionBeingUsed.template.referenceUUID == "a2d27dc1461e2164aba09e54bcd09cb4")
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("Ooblet can't be any smaller!");
            return;
        }



        //ask a confirmation dialogue 
        oobletChosen = ooblet;

        UIManager.I().GetPanel<UI_ConfirmationDialog>(null, 1).Init("Are you sure you want to use [potion] on [oob]?".Replace("[oob]", oobletChosen.nickName).Replace("[potion]",GraphicsLibrary.Highlight(potionBeingUsed.template.DisplayName(false))));


        // ConfirmPotion is attached to the dialog's action, so the state change, consumption and
        // cutscene follow only from that dialog.
        UI_ConfirmationDialog.instance.action += ConfirmPotion;

    }

    void ConfirmPotion()
    {
        // One template lowers embiggened_state by one and the other raises it; any other potion
        // leaves the state as it is but is still consumed below.
        if (potionBeingUsed.template.referenceUUID == "a2d27dc1461e2164aba09e54bcd09cb4")
        {
            oobletChosen.embiggened_state--;

        }
        if (potionBeingUsed.template.referenceUUID == "d847688daf98b874eba0986319b51383")
        {
            oobletChosen.embiggened_state++;

        }
        potionBeingUsed.ConsumeOne();
        UI_GenericOobletList.instance.BeginClose();
        StartCoroutine(UsePotion_Routine());
    }
}
