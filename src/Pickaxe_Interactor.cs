/*
 * Mining station. Awake publishes the component in the static instance, which Pickaxe reads for
 * dropPosition and particlePosition. Interacting starts BeginMine_Routine, which hides the world
 * pickaxe, puts a held one in the player's hand, enters a cutscene camera at playerHook, and sets
 * ready after one second. While ready, Update turns confirm presses into Pickaxe_Clink swings. It
 * allows at most one swing per second and only within half a second of a click. Cancel runs
 * ExitMiningState, which reverses each setup step.
 */
using UnityEngine;
using System.Collections;

public class Pickaxe_Interactor : MonoBehaviour, IInteractable {
    public static Pickaxe_Interactor instance;

    GameObject instancedPickaxe;
    public GameObject pickaxePrefab;

    public Transform playerHook;

    bool ready;

    public MeshRenderer worldPickaxe;

    public Transform dropPosition;
    public Transform particlePosition;

    public  void Awake () {
        // With several instances, the last one to wake becomes instance.
        instance = this;
    }

    public bool CanBeInteractedWith () {
        return true;
    }

    public void DetermineAction (PlayerInteraction i) {
        if (i.btnPress == 0) i.completeAction += BeginMine;
    }

    #region Mining Game
    void BeginMine (PlayerInteraction i)
    {
        StartCoroutine(BeginMine_Routine());
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }
    IEnumerator BeginMine_Routine ()
    {
        UIManager.I().GetPanel<UI_MiningUI>();
        PlayerAnimator.sleepinessAllowed = false;

        //deactivate the world pickaxe
        worldPickaxe.enabled = false;
        ToolJoint.Get().Cutscene_NoTool(true);

        //instantiate the held pickaxe
        instancedPickaxe = Instantiate(pickaxePrefab, Player.instance.rightHand);

        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[10]);

        GameManager.I().TransitionState(GameManager.GameState.cutscene_noFrame);
        CameraLerp.instance.ChangeTarget(transform);
        CameraLerp.instance.SwitchState(GraphicsLibrary.Get().miningCam);
        CameraLerp.instance.InstantSnapToState();

        Player.instance.navMeshAgent.isStopped = true;
        Player.instance.transform.position = playerHook.position;
        Player.instance.transform.rotation = playerHook.rotation;

        // Input is ignored for this second, since Update returns until ready is set.
        yield return new WaitForSeconds (1);
        ready = true;
    }

    void ExitMiningState()
    {
        //reactivate the world pickaxe
        PlayerAnimator.sleepinessAllowed = true;
        worldPickaxe.enabled = true;
        GameManager.I().GoToNormalState();
        CameraLerp.InstantDefault();
        ready = false;
        ToolJoint.Get().Cutscene_NoTool(false);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[0]);
        if (instancedPickaxe != null) Destroy(instancedPickaxe);
        UI_MiningUI.CloseIfInstanced();
    }

    public bool RecentlyClicked ()
    {
        // Unscaled time keeps the click window independent of timeScale.
        return Time.unscaledTime - lastClick < 0.5f;
    }

    float lastPerform;
    float lastClick;

    void Update()
    {
        if (!ready)
            return;
        if (InputController.I().ClickOrConfirm())
        {
            //make sure player has energy
            if (NotEnoughEnergy())
            {
                UIManager.I().GetPanel<UI_ErrorTip>().Init("You don't have enough energy!");
                return;
            }
            lastClick = Time.unscaledTime;
        }

        // Example: a click at t=10.0 swings at once if the last swing was at or before 9.0. The
        // next swing can happen at 11.0 only if another click came after 10.5, so each click gives
        // at most one swing.
        if (RecentlyClicked() && Time.unscaledTime >= lastPerform + 1f)
        {
            lastPerform = Time.unscaledTime;
            Player.instance.PA().PlayClip("Pickaxe_Clink");
        }

        if (InputController.I().CancelBtn())
            ExitMiningState();
    }

    bool NotEnoughEnergy()
    {
        return InventoryManager.I().currentPlayerEnergy < Pickaxe.energyCost;
    }

    #endregion
}
