/*
 * Animates a fishing rod held by the player, along with its line, bobber and dangling catch. Start
 * binds to the scene's fishAnim animation, detaches the bobber from the rod and hides the line.
 * Update then keeps the bobber on the animated hook and draws a five-point sagging line to it.
 * CastOut runs the whole cast-and-catch sequence: it reads the catch from UI_Fishing, drives the
 * camera and player idles, and waits until the fishing panel leaves its catch display. OnDestroy
 * removes the detached bobber and any dangling catch, since they no longer sit under the rod.
 */
using System.Collections;
using UnityEngine;

public class FishingRod : MonoBehaviour
{
    public Transform bobber;
    public Transform rod_end;
    public float lineWidth;
    public LineRenderer lr;
    public Animation bobberAnim;
    public Transform bobberAnimHook;
    public GameObject dangleb;
    public float fishingDuration;
    public GameObject splash;
    public GameObject dangle;
    public float waitSplash = 0.4f;

    GameObject attached;

    public float[] testa;
    public float[] testb;

    private void Start()
    {
        // Looks up a scene object named fishAnim, so one must exist when the rod is spawned.
        bobberAnim = GameObject.Find("fishAnim").GetComponent<Animation>();
        bobberAnimHook = bobberAnim.transform.GetChild(0);

        ToggleLine(false);

        RenderBigBobber(false, false, 0f);
        lr.widthMultiplier = 0f;


        // Unparented so Update can move it in world space onto the animated hook without the rod's
        // transform affecting it.
        bobber.transform.parent = null;
        bobber.transform.localRotation = Quaternion.identity;
        bobber.transform.localScale = Vector3.one;
        // Five points, matching the loop in AnimateString; testa and testb therefore need at least
        // five entries each.
        lr.positionCount = 5;

        AudioManager.I().PlaySequence(AudioLibrary.Get().fishingRodPickupSound);
    }

    void RenderBigBobber(bool b, bool wait, float waitTime)
    {
        if (!wait)
        {
            // Shows or hides the renderer on the hook's first child.
            bobberAnimHook.GetChild(0).GetComponent<MeshRenderer>().enabled = b;
        }
        else
        {
            StartCoroutine(RenderBigBobber_W(waitTime, b));
        }
    }
    IEnumerator RenderBigBobber_W(float t, bool b)
    {
        yield return new WaitForSeconds(t);
        RenderBigBobber(b, false, 0f);
    }

    private void ToggleLine(bool t)
    {
        // Only sets a target width, which Update eases the line renderer towards. The hanging
        // dangleb object is shown whenever the line is off.
        lineWidth = t ? 1 : 0;
        dangleb.SetActive(!t);
    }


    public void CastOut()
    {
        Stats.Statistics.I().LogAction(Stats.ActionType.fish, 1);

        StartCoroutine(CastOut_Routine());

        // Each cast advances the game clock by 20 through FastTickForward.
        GameManager.I().FastTickForward(20);
    }

    private void OnDestroy()
    {
        if (attached) Destroy(attached);
        if (bobber) Destroy(bobber.gameObject);
    }

    GameObject AttachItem(Transform to, Vector3 offset)
    {
        CollectableItem item = UI_Fishing.instance.outputItem;
        Mesh meshAssignedToMeet = GraphicsLibrary.GetCentered(UI_Fishing.instance.outputItem.mesh);
        

        // The small tag wins over medium; anything tagged as neither is treated as large.
        int sizeCat = 0;

        if (item.IsTaggedAs(ItemTag.smallItem))
        {
            sizeCat = 0;
        }
        else if (item.IsTaggedAs(ItemTag.mediumItem))
        {
            sizeCat = 1;
        }
        else 
        {
            sizeCat = 2;
        }


        GameObject baseDangle = Instantiate(dangle);
        Transform hookToMeHere = baseDangle.transform.Find("dangleRoot/hookToMe");

        Transform heldItem = item.useReplacementTexture ? HelperMonkey.MakeMesh(meshAssignedToMeet, item.replacementTexture).transform : HelperMonkey.MakeMesh(meshAssignedToMeet).transform;//This is the actual catch

        float targetScale = 0f;
        switch (sizeCat)
        {
            case 0:
                targetScale = 0.25f;
                break;
            case 1:
                targetScale = 0.5f;
                break;
            case 2:
                targetScale = 1f;
                break;
        }

        // Scales the catch mesh by magnitude to 0.25, 0.5 or 1 for small, medium or large catches.
        GraphicsLibrary.ResizeMesh(heldItem, heldItem.GetComponent<MeshRenderer>(), RenderUIMesh.SizeAdjusterMethod.magnitude, targetScale);

        // Passing false keeps local values, so the catch sits at the hook point instead of keeping
        // its world pose.
        heldItem.SetParent(hookToMeHere, false);

        baseDangle.transform.parent = to;//Parent the dangle
        baseDangle.transform.localPosition = offset;
        baseDangle.transform.localRotation = Quaternion.identity;

        // Large catches enable the drips_0.39 child and others enable drips_0.1; that child must
        // exist under dangleRoot.
        baseDangle.transform.Find("dangleRoot/drips_" + (sizeCat == 2 ? "0.39" : "0.1")).gameObject.SetActive(true);

        return baseDangle;
    }

    IEnumerator CastOut_Routine()
    {
        AudioManager.I().PlaySequence(AudioLibrary.Get().fishingCastSound);

        // Runs in parallel, so the splash appears 1.7 seconds after the cast starts, whatever the
        // animation is doing.
        StartCoroutine(WaitSplash());

        bobberAnim.Play("CastBobber");
        ToggleLine(true);
        // The bobber mesh appears 0.1 seconds into the cast.
        RenderBigBobber(true, true, 0.1f);


        CameraLerp.instance.ChangeTarget(GameObject.Find("fishingTarget").transform, false);
        CameraLerp.instance.SwitchState(GraphicsLibrary.Get().FishingCams()[1]);



        // Waits for the cast animation to finish, then for fishingDuration, before the catch
        // animation plays.
        while (bobberAnim.isPlaying)
        {
            yield return null;
        }

        yield return new WaitForSeconds(fishingDuration);
        
        Player.instance.PA().PlayClip("FishingCatch", 1f);
        yield return new WaitForSeconds(1f);

        PullRod();

        // The first attachment hangs the catch from the bobber's end for 1.5 seconds. It is
        // destroyed before attached is reused for the held display.
        attached = AttachItem(bobberAnimHook.Find("bobb/end"), Vector3.zero);

        yield return new WaitForSeconds(1.5f);



        Destroy(attached);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[11]);
        CameraLerp.instance.ChangeTargetToPlayer();
        



        ToggleLine(false);
        RenderBigBobber(false, false, 0f);




        CameraLerp.instance.SwitchState(GraphicsLibrary.Get().FishingCams()[2]);
        CameraLerp.instance.InstantSnapToState();





        // The second attachment goes on the tool joint at a fixed offset while the catch is shown.
        attached = AttachItem(ToolJoint.Get().transform, new Vector3(-0.104f, 0.039f, -0.007f));
        UI_Fishing.ShowCatchState();




        // Blocks until UI_Fishing leaves its show state; the held catch stays until then.
        while (UI_Fishing.InShowState())
        {
            yield return null;
        }

        Destroy(attached);
        Player.instance.PA().OverrideIdleAnimation(PlayerAnimationLibrary.Get().playerIdles[10]);


    }

    public void PullRod()
    {
        AudioManager.I().PlaySequence(AudioLibrary.Get().fishingRetrieveSound);
        Instantiate(splash, bobber.position, Quaternion.identity);
        bobberAnim.Play("PullBobberBack");
    }

    IEnumerator WaitSplash()
    {
        yield return new WaitForSeconds(1.7f);
        Instantiate(splash, bobber.position, Quaternion.identity);
        AudioManager.I().PlaySequence(AudioLibrary.Get().fishingSplashSound);
    }


    // Update is called once per frame
    void Update()
    {
        bobber.position = bobberAnimHook.position;
        // Each frame closes a share of the gap equal to deltaTime times 6, so the width eases in
        // and out instead of snapping.
        lr.widthMultiplier = Mathf.Lerp(lr.widthMultiplier, lineWidth, Time.deltaTime * 6);
        AnimateString();
    }

    void AnimateString()
    {
        for (int i = 0; i < 5; i++)
        {
            // Point i sits the fraction testa[i] of the way from rod end to bobber, then drops by
            // testb[i]. For example, 0.5 and 0.3 put a point halfway along and 0.3 units below the
            // straight line.
            lr.SetPosition(i, Vector3.Lerp(rod_end.position, bobber.position, testa[i]) + (Vector3.down * testb[i]));
        }
    }

    /// <summary>
    /// Mode 0 interpolates by fraction, mode 1 moves at most v units towards b, and any other mode
    /// returns b.
    /// </summary>
    Vector3 LerpH(Vector3 a, Vector3 b, float v, int mode)
    {
        if (mode == 0)
        {
            return Vector3.Lerp(a, b, v);
        }
        else if (mode == 1)
        {
            return Vector3.MoveTowards(a, b, v);
        }
        else 
        {
            return b;
        }
    }
}
