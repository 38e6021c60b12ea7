/*
 * Presents a crafting station. Begin puts the player into a cutscene at playerHook, moves the
 * camera, and for the hotplate shows the pot, puts a spoon in the player's hand and starts a
 * looping sound. CraftAnimation_PT1 runs the particles, fills the meter over the recipe's
 * craftDuration, then pops the crafted item's mesh out and starts PT2, which shrinks and destroys
 * the item. End undoes Begin's changes. PT1 counts up from whatever craftingProgress holds, so it
 * must be below 1, normally 0, when started, or the meter loop is skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;

public class OvenMachine : MonoBehaviour
{
    public enum OvenType { hotplate, fabricuter }

    public Transform playerHook;
    public Transform pot;
    public Transform itemAppear;
    [System.NonSerialized]
    public float craftingProgress;
    public GameObject spoonPrefab;
    GameObject instancedSpoon;
    public GameObject puff;

    public ParticleSystem[] systems;

    public CameraSetting cameraSetting;

    public OvenType ovenType;
    public string preCraftAnim;
    public string endCraftAnim;
    public int idleLoop;
    public int craftingLoop;

    /// <summary>
    /// Overwrites any animation names and idle indices set in the inspector, according to ovenType.
    /// </summary>
    void Awake()
    {
        switch (ovenType)
        {
            case OvenType.hotplate: 
                preCraftAnim = "cooking_pre";
                endCraftAnim = "cooking_end";
                craftingLoop = 13;
                idleLoop = 12;
                break;
            case OvenType.fabricuter:
                preCraftAnim = "noWater";
                endCraftAnim = "noWater";
                // Index 0 is the idle that End restores.
                idleLoop = 0;
                craftingLoop = 10;
                break;
        }
    }

    AudioSource mWorkingAudioSource; // This will loop all portions of the audio that aren't the end clip.

    public IEnumerator CraftAnimation_PT1
        (Mesh msh, UI_LinearMeter mtr, Transform meterBG, Transform meter, CraftingRecipe rec) {

        for (int i = 0; i < systems.Length; i++) systems[i].Play();
        switch (ovenType) {
            case OvenType.fabricuter:
                AudioManager.I().PlaySequence(AudioLibrary.Get().fabricatorCraftingSound);
                break;
        }
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[craftingLoop]);
        Player.instance.PA().PlayClip(preCraftAnim, 1f);
        // Each frame adds deltaTime divided by craftDuration: with craftDuration 2 at 60 fps that
        // is about 0.0083 a frame, taking about two seconds. The meter is set before the
        // increment, so the last value shown is below 1.
        while (craftingProgress < 1f) {
            mtr.HardSet(craftingProgress, 1f);
            craftingProgress += Time.deltaTime * (1f / rec.craftDuration);
            yield return null;
        }
        Player.instance.PA().PlayClip(endCraftAnim, 1f);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[idleLoop]);
        // Hides the meter before the item appears in its place.
        meterBG.gameObject.SetActive(false);
        meter.gameObject.SetActive(false);
        var item = HelperMonkey.MakeMesh(msh).transform;
        var renderUIMe = item.GetComponent<MeshRenderer>();
        // Hotplate items are sized to a width of 0.25, fabricator items to 0.55.
        GraphicsLibrary.ResizeMesh(item, renderUIMe, RenderUIMesh.SizeAdjusterMethod.width, ovenType == OvenType.hotplate ? 0.25f : 0.55f);
        item.position = itemAppear.position;
        Instantiate(puff, item.position, Quaternion.identity);
        item.ZKpositionTo(item.transform.position + (Vector3.up * 0.25f), 0.45f).setEaseType(EaseType.BackOut).start();
        for (int i = 0; i < systems.Length; i++) systems[i].Stop();

        // Started as its own coroutine, so PT1 ends as soon as the item pops up and does not wait
        // for the shrink.
        StartCoroutine(CraftAnimation_PT2(item));
    }

    IEnumerator CraftAnimation_PT2 (Transform item) {
        yield return new WaitForSeconds(0.75f);
        StartCoroutine(DestroyItem(item.gameObject));
    }

    /// <summary>
    /// Destroys the item only after the scale tween finishes, so the shrink stays visible.
    /// </summary>
    IEnumerator DestroyItem (GameObject itm) {
        var tween = itm.transform.ZKlocalScaleTo(Vector3.zero, 0.5f).setEaseType(EaseType.SineOut);
        tween.start();
        while (tween.isRunning()) yield return null;
        Destroy(itm);
    }

    public void Begin()
    {
        switch (ovenType)
        {
            case OvenType.hotplate:
                pot.gameObject.SetActive(true);
                instancedSpoon = Instantiate(spoonPrefab, PropJoint.Get().rightHand);

                AudioSequence crafting = AudioLibrary.Get ().hotplateCookingSound;

                if (crafting != null)
                {
                    // Plays only the first clip of the sequence and keeps its source so End can
                    // destroy it.
                    mWorkingAudioSource = AudioManager.I ().Play2D (crafting.chain [0]); // based on what we're doing in OvenMachine, choose an audio sequence.
                }

                break;
            case OvenType.fabricuter:
                break;
        }
        
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[idleLoop]);

        CameraLerp.instance.ChangeTarget(transform);
        CameraLerp.instance.SwitchState(cameraSetting);
        // Snaps straight to the new camera state instead of easing into it.
        CameraLerp.instance.InstantSnapToState();

        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        ToolJoint.Get().Cutscene_NoTool(true);

        // The agent is stopped before the player is placed, so it does not steer the player away
        // from the hook.
        Player.instance.navMeshAgent.isStopped = true;
        Player.instance.transform.position = playerHook.position;
        Player.instance.transform.rotation = playerHook.rotation;
    }

    public void End()
    {
        switch (ovenType)
        {
            case OvenType.hotplate:
                pot.gameObject.SetActive(false);
                // Only the hotplate has pot, spoon and audio to clean up; the fabricator goes
                // straight to the shared steps.
                if (instancedSpoon != null) Destroy(instancedSpoon);

                if (mWorkingAudioSource != null) {
                    Destroy (mWorkingAudioSource.gameObject);
                    mWorkingAudioSource = null;
                }
                break;
        }

        ToolJoint.Get().Cutscene_NoTool(false);
        GameManager.I().TransitionState(GameManager.GameState.normal);
        CameraLerp.InstantDefault();
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[0]);
    }
}
