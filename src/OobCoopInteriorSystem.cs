/*
 * Sets up the ooblet coop interior scene and keeps its ooblets in step with the coop's assignment
 * list. Start copies the coop held in GameManager.currentCoop, which
 * PlacedItemInteractor.GoIntoOobCoop writes before loading this scene. GoGo then waits for the
 * player, starts the director and opens the coop UI a second later. Refresh spawns assigned
 * ooblets that have no world object through RenderOoblet, and poofs every active ooblet controller
 * whose stats are not assigned. EndOobCoop sends the player back to the farm scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TileStuff;
using UnityEngine;
using UnityEngine.AI;


public class OobCoopInteriorSystem : MonoBehaviour
{
    public AnimationClip clipForPlayer;

    /// <summary>
    /// Cached from GameManager in Start. Refresh reads its assigned list and the UI is initialised
    /// with it, so it has to be set before either of them runs.
    /// </summary>
    public TileObject_Furniture currentCoop;

    public RuntimeDirectorAssistant director;
    public Transform fromHook;
    public Transform toHook;

    public float timeA, timeB, timeC;
    public EaseType easeA, easeB, easeC;


    void Start()
    {
        currentCoop = GameManager.I().currentCoop;
        StartCoroutine(GoGo());
    }

    IEnumerator GoGo()
    {
        // Player.instance may still be null when Start runs, so the coroutine checks again each
        // frame until the player exists.
        while (Player.instance == null)
            yield return null;

        // Sets the player's scale to 1.6 on every axis, which replaces whatever scale it had
        // rather than multiplying it.
        Player.instance.transform.localScale = Vector3.one * 1.6f;
        director.Go();
        yield return new WaitForSeconds(1f);
        UI_OobCoopUI ui = UIManager.I().GetPanel<UI_OobCoopUI>();
        ui.Init(currentCoop);
    }

    

    /// <summary>
    /// Spawns one ooblet at a random point inside the coop herd's trigger radii, with a random yaw
    /// between 0 and 360 degrees, and then switches its controller to WorkOoblet behaviour. The
    /// temporary GameObject d only carries the pose that is handed to SpawnOoblet.
    /// </summary>
    public void RenderOoblet(OobletStats oob)
    {
        GameObject d = new GameObject();
        d.transform.position = HelperMonkey.GetRandomPositionInsideRadii(OobletLibrary.Get().coopHerd.triggerRadii);
        d.transform.rotation = Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f);

        GameObject xd = oob.oobletType.SpawnOoblet(oob, d.transform.position, d.transform.rotation);

        OobletController oc = xd.GetComponent<OobletController>();
        oc.BecomeOobletOfType<WorkOoblet>();
    }

    IEnumerator FixPlayer()
    {
        
        while (Player.instance == null)
            yield return null;

        Player.instance.GetComponent<PlayerAnimator>().OverrideIdleAnimation(clipForPlayer);
        Player.instance.transform.localScale = Vector3.one * 1.806182f;

        NavMeshAgent nma = Player.instance.GetComponentInChildren<NavMeshAgent>();
        nma.enabled = false;

        Player.instance.transform.Find("allPieces/Hips/Spine/Spine1/Spine2/Neck").gameObject.AddComponent<OffsetCharacterJoint>().rotOffset.x = -61.09f;
        Player.instance.transform.Find("allPieces/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm").gameObject.AddComponent<OffsetCharacterJoint>().rotOffset = new Vector3(-19.55f, 0f, 18.6f);
        Player.instance.transform.Find("allPieces/Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm").gameObject.AddComponent<OffsetCharacterJoint>().rotOffset = new Vector3(-61.9f, 0f, -43.3f);
        Player.instance.transform.Find("allPieces/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm").gameObject.AddComponent<OffsetCharacterJoint>().rotOffset = new Vector3(-19.55f, 0f, -31.86f);
        Player.instance.transform.Find("allPieces/Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm").gameObject.AddComponent<OffsetCharacterJoint>().rotOffset = new Vector3(-61.9f, 0f, 26.08f);

        GameObject.Find("LeftUpLeg").transform.localScale = Vector3.zero;
        GameObject.Find("RightUpLeg").transform.localScale = Vector3.zero;

        StartCoroutine(AnimateEntry());
        
        while (true)
        {
            nma.enabled = false;
            Player.instance.transform.position = transform.position;
            Player.instance.transform.rotation = transform.rotation;
            Player.instance.transform.localScale = transform.localScale;
            yield return null;
        }
    }

    /// <summary>
    /// Sets a scene transition to the player farm with TravelMode.fromOobCoop and then starts
    /// loading. It uses the same two-step pattern that GoIntoOobCoop uses on entry.
    /// </summary>
    public void EndOobCoop()
    {
        GameManager.I().sceneTransition = new SceneTransition(SceneTag.playerFarm, 0.4f, 0.4f, SceneTransition.TravelMode.fromOobCoop);
        GameManager.I().BeginLoadScene();
    }

    IEnumerator AnimateEntry()
    {
        yield return new WaitForSeconds(1f);
        transform.localScale = fromHook.localScale;

        transform.position = fromHook.position;
        transform.rotation = fromHook.rotation;

        var scaleTween = transform.ZKlocalScaleTo(toHook.localScale, timeA).setEaseType(easeA);
        scaleTween.start();
        var positionTween = transform.ZKpositionTo(toHook.position, timeB).setEaseType(easeB);
        positionTween.start();
        var rotationTween = transform.ZKrotationTo(toHook.rotation, timeC).setEaseType(easeC);
        rotationTween.start();

        while (scaleTween.isRunning() || positionTween.isRunning() || rotationTween.isRunning())
        {
            yield return null;
        }

        UI_OobCoopUI ui = UIManager.I().GetPanel<UI_OobCoopUI>();
        ui.Init(currentCoop);
    }

    /// <summary>
    /// Reconciles the scene with the coop's assignment in two phases: it first spawns missing
    /// ooblets, then removes extra ones.
    /// </summary>
    public void Refresh()
    {
        List<OobletStats> assigned = HelperMonkey.ArrayToList<OobletStats>(currentCoop.oobcoop_assignedOoblets);
        for (int i = 0; i < OobletManager.I().playerOoblets.Count; i++)
        {
            OobletStats oob = OobletManager.I().playerOoblets[i].stats;
            // An ooblet is spawned only when its status is oobcoop_new, it is in this coop's
            // assigned list, and its oobletInWorld is null. The last check skips ooblets that
            // already have a world object.
            if (oob.status == OobletStats.Status.oobcoop_new)
            {
                if(assigned.Contains(oob))
                {
                    if (oob.oobletInWorld == null)
                    {
                        RenderOoblet(oob);
                    }
                }
            }
        }

        // Controllers are gathered first and destroyed in a second pass. Any controller whose
        // stats are not in the assigned list is removed, whatever its status. An assigned ooblet
        // whose status is not oobcoop_new is kept if it is present, but it is never spawned here.
        List<OobletController> toDispose = new List<OobletController>();
        var oobs = FindObjectsOfType<OobletController>();
        foreach (var item in oobs)
        {
            if (!assigned.Contains(item.stats))
            {
                toDispose.Add(item);
            }
        }

        foreach (var item in toDispose)
        {
            item.PoofDestroy();
        }
    }

}
