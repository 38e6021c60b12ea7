/*
 * Starts and ends a fishing session at a spot in the world. The main button first checks for bait.
 * A coroutine then hands the player a rod, snaps the camera and player into place and, after one
 * second, sets ready. From then on Update lets the cancel button end the session through
 * ExitFishing, except while the fishing panel is in its fishing state.
 */
using System.Collections;
using UnityEngine;

public class FishingSpot : MonoBehaviour, IInteractable
{
    public Transform playerHook;

    bool ready;

    public GameObject rodPrefab;

    GameObject instancedRod;

    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            //Prompt all kind of fishing
            i.completeAction += BeginSeaDangle;
        }
    }

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public string[] FetchHeaders()
    {
        return new string[] { };
    }

    public void BeginSeaDangle(PlayerInteraction i)
    {
        // Requires at least one inventory cell that UI_Fishing.IsBait accepts; otherwise an error
        // tip is shown and nothing starts.
        if (!PlayerHasBait())
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("You don't have any bait!", -1);
            return;
        }

        StartCoroutine(BeginFishing_Routine());

    }

    public bool PlayerHasBait()
    {
        return InventoryManager.PlayerInv().GetFilteredCells(UI_Fishing.IsBait).Count >= 1;
    }


    IEnumerator BeginFishing_Routine()
    {
        ToolJoint.Get().Cutscene_NoTool(true);

        // Spawned under the player's right hand and kept so ExitFishing can destroy it.
        instancedRod = GameObject.Instantiate(rodPrefab, Player.instance.rightHand);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[10]);

        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0f);

        CameraLerp.instance.ChangeTarget(transform, false);
        CameraLerp.instance.SwitchState(GraphicsLibrary.Get().FishingCams()[0]);
        CameraLerp.instance.InstantSnapToState();
        // The nav agent is stopped before the player is placed exactly at playerHook's position
        // and rotation.
        Player.instance.navMeshAgent.isStopped = true;
        Player.instance.transform.position = playerHook.position;
        Player.instance.transform.rotation = playerHook.rotation;

        yield return new WaitForSeconds(1f);
        UIManager.I().GetPanel<UI_Fishing>();

        // Only now can cancel end the session, so the one-second setup cannot be interrupted.
        ready = true;
    }

    void ExitFishing()
    {
        if (instancedRod != null)
        {
            Destroy(instancedRod);
            instancedRod = null;
        }
        ToolJoint.Get().Cutscene_NoTool(false);
        NewReconstitooter.Exit();
        UI_Fishing.CloseIfInstanced();

        // Clearing ready stops Update from calling ExitFishing again.
        ready = false;
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[0]);
    }

    private void Update()
    {
        if (!ready)
        {
            return;
        }

        if (UI_Fishing.instance.state != UI_Fishing.State.fishing && InputController.I().CancelBtn())
        {
            ExitFishing();
        }
    }
}
