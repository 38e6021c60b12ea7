/*
 * Runs the salon chair sequence. A primary-button interaction queues one of three launchers, and
 * each of them starts the Sit coroutine. Sit enters cutscene state, seats the player with the
 * salon animator, opens the hair chooser or the colour chooser and waits for it to close. If the
 * static didChangeHair flag was set in the meantime, AnimatePoopRoutine plays the new-hair
 * animation first. The player's animator, position, game state and camera are then restored.
 */
using UnityEngine;
using Prime31.ZestKit;
using System.Collections;
using System.Collections.Generic;

public class HairLauncher : MonoBehaviour, IInteractable
{

    public Transform sitHook;
    public Transform cameraHook;

    /// <summary>
    /// Sit clears this when it starts and reads it after the chooser closes to decide whether the
    /// hair animation plays.
    /// </summary>
    public static bool didChangeHair;

    public Transform standHook;

    public bool facialHair;
    public bool colour;
    public void DetermineAction(PlayerInteraction i)
    {
        // Only the primary button queues an action, and facialHair wins over colour when both are
        // set.
        if (i.btnPress == (int)PlayerInteraction.ButtonPress.primary)
        {
            if (facialHair)
            {
                i.completeAction += LaunchFacialHairUI;
            }
            else if (colour)
            {
                i.completeAction += LaunchColourUI;
            }
            else
            {
                i.completeAction += LaunchHairUI;
            }
        }
    }
    public void LaunchFacialHairUI(PlayerInteraction i)
    {
        StartCoroutine(Sit());
    }
    public void LaunchColourUI(PlayerInteraction i)
    {
        StartCoroutine(Sit());
    }
    public void LaunchHairUI(PlayerInteraction i)
    {
        StartCoroutine(Sit());
    }
    public bool CanBeInteractedWith()
    {
        return true;
    }
    public string[] FetchHeaders()
    {
        return new string[0];
    }
    IEnumerator Sit()
    {
        didChangeHair = false;
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        CameraLerp.instance.ChangeTarget(cameraHook);
        CameraLerp.instance.SwitchState("hairPoops2");
        CameraLerp.instance.InstantSnapToState();
        // Kept so the player's own controller can be put back after the chooser closes.
        RuntimeAnimatorController originalAnimator = Player.instance.animator.runtimeAnimatorController;

        Player.instance.DisableForBeingMovedInCode();
        Player.instance.transform.position = sitHook.position;
        Player.instance.transform.rotation = sitHook.transform.rotation;
        Player.instance.animator.runtimeAnimatorController = DataLibrary.Get().salonAnimator;

        yield return new WaitForSeconds(0.5f);
        CameraLerp.instance.cameraSetting.zoom--;
        yield return new WaitForSeconds(0.7f);


        if (!colour)
        {
            UIManager.I().GetPanel<UI_HairChooser_New>().Init(facialHair);

            // The chooser's static instance serves as the closed signal: the loop yields once per
            // frame until it becomes null.
            while (UI_HairChooser_New.instance != null)
            {
                yield return null;
            }
        }
        else
        {
            UIManager.I().GetPanel<UI_HairColourChooser>().Init();
            while (UI_HairColourChooser.instance != null)
            {
                yield return null;
            }
        }

        if (didChangeHair)
        {
            yield return StartCoroutine(AnimatePoopRoutine());
        }

        // Restores the animator saved before seating, then returns control and moves the player to
        // the stand hook rather than leaving them on the seat.
        Player.instance.animator.runtimeAnimatorController = originalAnimator;
        Player.instance.ResumePlayerControl();
        Player.instance.transform.position = standHook.position;
        GameManager.I().TransitionState(GameManager.GameState.normal);
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.InstantSnapToState();
    }
    IEnumerator AnimatePoopRoutine()
    {
        AudioManager.I().PlaySequence(AudioLibrary.Get().hairSquirtNoise);
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        PlayerCreator.worldInstance.GoBald();
        CameraLerp.instance.ChangeTarget(Player.instance.head);
        CameraLerp.instance.SwitchState("hairPoops");
        CameraLerp.instance.MatchButDontFollow(180);

        yield return new WaitForSeconds(0.25f);
        MeshFilter mf = HelperMonkey.MakeMesh_CustomMaterial(ItemLibrary.Get().hairPoops[0], GraphicsLibrary.Get().reColourableMaterial).GetComponent<MeshFilter>();

        try
        {
            Material mat = GraphicsLibrary.Get().reColourableMaterial;
            if (mat == null)
            {
                throw new System.Exception("No material");
            }
            // The index is the facial hair colour on a facial hair chair and the hair colour
            // otherwise. Any failure here, including a missing material, is only logged, so the
            // animation still continues.
            NumberLibrary.ColourPairing col = ItemLibrary.Get().hairColours[(!facialHair) ? InventoryManager.I().hairColor : InventoryManager.I().facialHairColour];
            mat.color = col.A;
        }
        catch(System.Exception e)
        {
            Debug.LogError("Failed to color chair! \n"+e);
        }
        mf.transform.SetParent(Player.instance.head.Find("poopHook"), false);

        GameObject can = Instantiate(GraphicsLibrary.Get().hairSprayerPrefab, Player.instance.head.Find("poopHook"));
        ParticleSystem[] sys = can.GetComponentsInChildren<ParticleSystem>();

        // Each mesh stays for poopWait seconds, so the sequence lasts hairPoops.Length times
        // poopWait; for example, 6 meshes at 0.1 s take 0.6 s.
        for (int i = 0; i < ItemLibrary.Get().hairPoops.Length; i++)
        {
            mf.sharedMesh = ItemLibrary.Get().hairPoops[i];

            yield return new WaitForSeconds(GraphicsLibrary.Get().poopWait);
        }
        can.GetComponent<SpinAThing>().speed = 0;
        yield return new WaitForSeconds(0.5f);
        can.transform.ZKlocalPositionTo(can.transform.localPosition + Vector3.up, 0.3f).start();

        for (int i = 0; i < sys.Length; i++)
        {
            sys[i].Stop();
        }

        Instantiate(GraphicsLibrary.Get().splat, Player.instance.head.Find("poopHook"));

        CameraLerp.instance.Shake(GraphicsLibrary.Get().poopShake, GraphicsLibrary.Get().poopShake);

        yield return new WaitForSeconds(0.1f);
        CameraLerp.instance.cameraSetting.twist = -5;
        PlayerCreator.worldInstance.WearHair();

        Transform v = facialHair ? PlayerCreator.worldInstance.facialHair.transform : PlayerCreator.worldInstance.hair.transform;
        Vector3 targetScale = v.transform.localScale;

        v.transform.localScale = Vector3.zero;
        v.transform.ZKlocalScaleTo(targetScale, 0.2f).setEaseType(EaseType.BackOut).start();
        mf.transform.ZKlocalScaleTo(Vector3.zero, 0.2f).setEaseType(EaseType.SineIn).start();
        yield return new WaitForSeconds(0.25f);

        Destroy(mf.gameObject);
        Destroy(can);
        // When this routine ends, Sit resumes and does its own restore of the camera, the state
        // and the player.
        yield return new WaitForSeconds(1.5f);
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTargetToPlayer();
        GameManager.I().TransitionState(GameManager.GameState.normal);
    }
}
