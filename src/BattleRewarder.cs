/*
 * After a battle, this component stages the seed reward with the primary wild ooblet. Go starts
 * FullRoutine, which stores the arena centre, the ooblet and its controller in fields that every
 * later routine reads, walks the ooblet to the centre, then asks the player whether to take a
 * seed. Confirming runs JustGetSeed_Routine and then NextPart, which spawns the seed mesh and
 * shows the item panel. The treabie-feed path runs FeedChosenTreabie_Routine and, on success, also
 * reaches NextPart. The going flag stays true until NextPart finishes or a cancel is confirmed,
 * and callers poll it through Going().
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;

public class BattleRewarder : MonoBehaviour
{
    /// <summary>
    /// Lazily filled by I() and reused while the object lives.
    /// </summary>
    public static BattleRewarder instance;

    /// <summary>
    /// Set by Go and cleared only at the end of NextPart or in ConfirmCancelledTreabie.
    /// </summary>
    private bool going;
    /// <summary>
    /// centre, oob and oc are assigned in FullRoutine, so the feed and seed methods depend on Go
    /// having run first.
    /// </summary>
    private Transform centre;
    private BattleableOoblet oob;
    private OobletController oc;

    public static int attempts = 0;

    /// <summary>
    /// Reuses a BattleRewarder already in the scene, otherwise creates one on a new GameObject.
    /// After End destroys it, Unity's null check fails and the next call builds a fresh one.
    /// </summary>
    public static BattleRewarder I()
    {
        if (!instance)
            instance = FindObjectOfType<BattleRewarder>();

        if (!instance)
        {
            instance = new GameObject().AddComponent<BattleRewarder>();
            instance.gameObject.name = "BattleRewarder";
        }

        return instance;
    }

    public void Go()
    {
        going = true;

        // The coroutine runs on this component, so destroying its GameObject in End also stops it.
        StartCoroutine(FullRoutine());
    }


    IEnumerator FullRoutine()
    {
        // Every later position, for the ooblet, the player, the spawned meshes and the camera, is
        // taken from this child transform.
        centre = BattleHandler.I().GetArena().Find("battleArena_centre");
        oob = BattleHandler.I().BD().GetPrimaryWildOoblet();
        oc = oob.oob.oobletInWorld.GetComponent<OobletController>();

        // Waits for the ooblet to arrive, so the question only appears once the ooblet stands at
        // the centre.
        yield return StartCoroutine(GoToCenter());

        UIManager.I().GetPanel<UI_ConfirmationDialog>().Init("Get seed from [ooblet]?".Replace("[ooblet]", oob.oob.oobletType.visualName), -290);
        // Confirm leads to the seed cutscene; cancel ends the reward with no seed.
        UI_ConfirmationDialog.instance.action += JustGetSeed;
        UI_ConfirmationDialog.instance.cancelAction += ConfirmCancelledTreabie;
    }

    IEnumerator GoToCenter()
    {
        oc.GoHere(centre, false);
        // The camera snaps straight to the Battle_getSeed state instead of easing, while the
        // ooblet is still walking.
        CameraLerp.instance.ChangeTarget(centre, false);
        CameraLerp.instance.SwitchState("Battle_getSeed");
        CameraLerp.instance.InstantSnapToState();
        oc.OverrideIdle(OobletLibrary.Get().shiver, 1);

        // Polled once per frame until the controller reports arrival.
        while (!oc.ReachedTarget())
            yield return null; 
    }

    public bool Going()
    {
        return going;
    }

    /// <summary>
    /// Sets up a loop: yes finishes the reward, while no reopens the treabie feed panel through
    /// CancelledCancelledTreabie.
    /// </summary>
    public void CancelledTreabieFeed()
    {
        UIManager.I().GetPanel<UI_ConfirmationDialog>().Init("Are you done here?", 0);

        UI_ConfirmationDialog.instance.action += ConfirmCancelledTreabie;
        UI_ConfirmationDialog.instance.cancelAction += CancelledCancelledTreabie;
    }

    public void ConfirmCancelledTreabie()
    {
        // Declining the seed ends the feed step as well, so the intro goes on either way.
        Stats.Statistics.I().LogAction(Stats.ActionType.fedOoblet);
        going = false;
    }

    public void CancelledCancelledTreabie()
    {
        UIManager.I().GetPanel<UI_TreabieFeedy>().Init(oc.stats);
    }

    public void FeedChosenTreabie(CollectableItem item)
    {
        StartCoroutine(FeedChosenTreabie_Routine(item));
    }

    public void JustGetSeed()
    {
        // Petting for the seed took the treabie feed's place, and counts as the feed.
        Stats.Statistics.I().LogAction(Stats.ActionType.fedOoblet);
        StartCoroutine(JustGetSeed_Routine());
    }

    /// <summary>
    /// Returns true for every item, so FeedChosenTreabie_Routine takes its success branch.
    /// </summary>
    public bool SeedSucceed(CollectableItem treabie)
    {
        return true;
    }

    IEnumerator FeedChosenTreabie_Routine(CollectableItem item)
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[0]);

        // One unit forward and one unit right in the centre's own axes. For a centre at the origin
        // facing +z, the target is (1, 0, 1).
        Vector3 target = centre.position + centre.forward + centre.right;
        Player.instance.SetPathTargetWithFixedOrientation(target, centre.position);


        while (!Player.instance.ReachedTarget())
            yield return null;

        yield return new WaitForSeconds(0.5f);

        Player.instance.PA().PlayClip("pettingOoblet");

        // Zoom(2) here is paired with Zoom(-2) after the wait below, so the camera returns to its
        // prior zoom.
        CameraLerp.instance.Zoom(2);

        yield return new WaitForSeconds(0.5f);

        // No spin and no auto-destroy, so this routine keeps the object and destroys it itself. A
        // replacement texture is passed only when the item asks for one.
        GameObject poop = PoopMesh(item.mesh, centre, false, false, item.useReplacementTexture ? item.GetTexture() : null);

        yield return new WaitForSeconds(2);

        CameraLerp.instance.Zoom(-2);

        if (SeedSucceed(item))
        {
            // The replacer is registered before JustSpeak, and it fills the [replaceMeBattle] key
            // with the ooblet's species name.
            DialogueHandler.I().AddStringReplacer("[replaceMeBattle]", "Good job little [oobletName], you did great!".Replace("[oobletName]", oc.stats.oobletType.visualName));
            DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, NPCLibrary.Get().postBattleReward_player, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);

            oc.PlayStarjump();
            oc.OverrideIdle(OobletLibrary.Get().danceIdles[0], 1);

            yield return new WaitForSeconds(0.5f);

            //poop vaporise
            Destroy(poop);

            // Waits for the player to close the dialogue before the seed appears.
            while (GameManager.I().currentState == GameManager.GameState.dialogue)
                yield return null;

            StartCoroutine(NextPart());
        }
        else
        {
            DialogueHandler.I().AddStringReplacer("[replaceMeBattle]", "That didn't do the trick... Maybe I should try a different treabie?");
            DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, NPCLibrary.Get().postBattleReward_player, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);

            oc.PlayStarjump();

            while (GameManager.I().currentState == GameManager.GameState.dialogue)
                yield return null;

            //poop vanish
            Destroy(poop);

            // On failure, the feed panel reopens so another treabie can be picked.
            UIManager.I().GetPanel<UI_TreabieFeedy>().Init(oc.stats);

        }



    }




    /// <summary>
    /// Same staging as the feed routine without a treabie mesh. The two waits keep the camera
    /// zoomed in for 2.5 s in total.
    /// </summary>
    IEnumerator JustGetSeed_Routine()
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[0]);

        Vector3 target = centre.position + centre.forward + centre.right;
        Player.instance.SetPathTargetWithFixedOrientation(target, centre.position);


        while (!Player.instance.ReachedTarget())
            yield return null;

        yield return new WaitForSeconds(0.5f);

        Player.instance.PA().PlayClip("pettingOoblet");

        CameraLerp.instance.Zoom(2);

        yield return new WaitForSeconds(0.5f);

        yield return new WaitForSeconds(2);

        CameraLerp.instance.Zoom(-2);

        DialogueHandler.I().AddStringReplacer("[replaceMeBattle]", "Good job little [oobletName], you did great!".Replace("[oobletName]", oc.stats.oobletType.visualName));
        DialogueHandler.I().JustSpeak(NPCName.playersOwnThoughts, NPCLibrary.Get().postBattleReward_player, DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);

        oc.PlayStarjump();
        oc.OverrideIdle(OobletLibrary.Get().danceIdles[0], 1);

        yield return new WaitForSeconds(0.5f);

        while (GameManager.I().currentState == GameManager.GameState.dialogue)
            yield return null;

        StartCoroutine(NextPart());

    }

    /// <summary>
    /// Runs the seed drop and sets going back to false when the item panel has closed.
    /// </summary>
    IEnumerator NextPart()
    {
        CameraLerp.instance.ChangeTarget(centre, false);
        CameraLerp.instance.SwitchState("Battle_getSeed2");
        CameraLerp.instance.InstantSnapToState();

        yield return new WaitForSeconds(0.75f);

        oc.PlayStarjump();


        AudioLibrary.Get().sadOoblet.Play();
        yield return new WaitForSeconds(1f);

        CollectableItem seed = oc.stats.GetSeed_PostBattle();
        // Uses the defaults, spin and auto-destroy, so the returned object is not needed.
        PoopMesh(seed.mesh, centre, true);

        AudioLibrary.Get().raspberry.Play();


        yield return new WaitForSeconds(1f);

        UIManager.I().GetPanel<UI_JunkGet_Simple>().Go(seed);

        // UI_JunkGet_Simple.instance becoming null marks the panel as gone, and only then does the
        // reward count as finished.
        while (UI_JunkGet_Simple.instance != null)
            yield return null;

        going = false;
    }


    public void End()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Builds a mesh 0.4 units in front of the centre and 0.05 units up, turned 180 degrees about
    /// y, and fits it to a 0.45 bound. It then pops the mesh in from zero scale over 0.5 s with a
    /// BackOut ease and spawns a poof at its position.
    /// </summary>
    GameObject PoopMesh(Mesh seedMesh, Transform centre, bool spin = true, bool autoDestroy = true, Texture2D texture = null)
    {
        Transform seedM = null;

        if (texture == null)
            seedM = HelperMonkey.MakeMesh(seedMesh).transform;
        else
            seedM = HelperMonkey.MakeMesh(seedMesh, texture).transform;

        seedM.transform.position = centre.position + centre.forward * 0.4f + (Vector3.up * 0.05f);
        seedM.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));

        HelperMonkey.I().MaxBoundsMesh(seedM.gameObject, 0.45f);

        // Captured after MaxBoundsMesh, so the tween grows back to the fitted size rather than the
        // mesh's raw size.
        Vector3 restScale = seedM.localScale;
        seedM.localScale = Vector3.zero;

        seedM.transform.ZKlocalScaleTo(restScale, 0.5f).setEaseType(Prime31.ZestKit.EaseType.BackOut).start();

        if (spin)
        {
            SpinAThing spin1 = seedM.gameObject.AddComponent<SpinAThing>();
            // Spins at speed 200 around both the x and y axes.
            spin1.speed = 200;
            spin1.x = spin1.y = true;
        }

        Instantiate(GraphicsLibrary.Get().getPoof, seedM.transform.position, Quaternion.identity);

        // With autoDestroy, BattleSeedDestroyer owns the object's lifetime; otherwise the caller
        // must destroy it.
        if (autoDestroy)
            seedM.gameObject.AddComponent<BattleSeedDestroyer>().BattleSeedDestroy();

        return seedM.gameObject;
    }
}
