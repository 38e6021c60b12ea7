/*
 * Runs a boat ride cutscene. BeginCutscene sets fog and intro lighting, seats the player and the
 * boatman at their hooks, starts the boat UI, sound and ocean ambience, and switches the game to
 * the cutscene state. Update then moves the boat forward at speed and keeps the cloud generator on
 * it. Jump moves the boat to jumptohere, restores normal lighting and shows the animated logo. End
 * fades the sound and, through EndRoutine, raises endAction, waits for a fully black fade, frees
 * the player and destroys this object.
 */
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;

public class NewBoatCutscene : MonoBehaviour
{
    public static NewBoatCutscene instance;

    public float speed = 1f;
    public Transform boat;
    public CameraSetting cs1;

    CloudGenerator cloudGenerator;
    bool going;

    public delegate void DoThis();
    public event DoThis endAction;
    public Transform playerHook;
    public Transform captainHook;
    public Transform jumptohere;
    public GameObject[] disableTheseAtEnd;

    public void BeginCutscene()
    {
        RenderSettings.fogDensity = .0025f;
        (LightingSystem.instance == null ? FindObjectOfType<LightingSystem>() : LightingSystem.instance).ForceLightSettings(DataLibrary.Get().introLighting);

        GameObject.Find("boatcutsceneDisableMe").SetActive(false);

        // instance is set only here, so it stays null until the cutscene begins.
        instance = this;
        cloudGenerator = FindObjectOfType<CloudGenerator>();

        PutPlayerInBoat();
        PutBoatmanInBoat();

        UIManager.I().GetPanel<UI_BoatCutscene>().Play(boat);
        going = true;

        GameManager.I().TransitionState(GameManager.GameState.cutscene, 0f);
        PlayBoatSound();
        AmbienceManager.I().PlayAmbience(AudioLibrary.AmbientAudioProperties.AmbienceFromTag(AudioLibrary.AmbienceTag.ocean));
    }
    void PlayBoatSound()
    {
        AudioSource src = boat.GetComponentInChildren<AudioSource>();
        src.volume = 0;
        src.Play();
        src.volume = 0f;
        src.ZKvolumeTo(.379f, 4).setIsTimeScaleIndependent().start();
    }
    void EndBoatSound()
    {
        AudioSource src = boat.GetComponentInChildren<AudioSource>();
        src.ZKvolumeTo(0, 4).setIsTimeScaleIndependent().start();
        AmbienceManager.I().PlayAppropriateAmbience(GameManager.I().IsNight());
    }

    void PutPlayerInBoat()
    {
        Player.instance.DisableForBeingMovedInCode();
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[15]);
        Player.instance.transform.parent = playerHook;
        Player.instance.transform.localPosition = Vector3.zero;
        Player.instance.transform.localRotation = Quaternion.identity;
    }
    void PutBoatmanInBoat()
    {
        // The boatman is spawned at captainHook and parented to it so it rides along with the
        // boat.
        WorldManager.I().InstanceNPC(NPCName.boatman, captainHook).transform.parent = captainHook;
        NPCMovementManager.HookUsingJustInteractionHook(captainHook.GetComponent<InteractionHook>(), NPCName.boatman);
    }
    void Update()
    {
        if (!going) return;

        if (cloudGenerator != null)
            cloudGenerator.transform.position = boat.transform.position;
        // Movement scales with Time.deltaTime, so the boat stops when the time scale is 0, while
        // the sound fades are time-scale independent.
        boat.transform.position += boat.transform.forward * Time.deltaTime * speed;
    }

    public void Jump()
    {
        RenderSettings.fogDensity = .001f;
        LightingSystem.instance.FetchAppropriateLightingSettings();
        LightingSystem.instance.NewCalculate();
        boat.transform.position = jumptohere.transform.position;
        boat.transform.rotation = jumptohere.transform.rotation;

        for (int i = 0; i < disableTheseAtEnd.Length; i++)
        {            
            disableTheseAtEnd[i].gameObject.SetActive(false);
        }
        speed = 3;
        UIManager.I().GetPanel<UI_AnimatedLogo>();

    }
    public void End()
    {
        StartCoroutine(EndRoutine());
        EndBoatSound();
    }

    IEnumerator EndRoutine()
    {
        // endAction fires one second after End. The player stays parented to the boat until the
        // screen is totally black, so unparenting and the return of control happen out of view.
        yield return new WaitForSeconds(1f);
        if (endAction != null)
            endAction();

        while (!FadeInFadeOut.TotallyBlack())
        {
            yield return null;
        }
        Player.instance.transform.parent = null;
        Player.instance.ResumePlayerControl();
        // Destroy takes effect at the end of the frame, so the idle override reset on the next
        // line still runs.
        Destroy(gameObject);
        Player.instance.PA().OverrideIdleAnimation((AnimationClip)null);
    }
}
