/*
 * Scatters collectable pickups outward from a point and builds the pickup objects.
 * ItemExplosion_New either hands the whole group to another scene's region log or starts one
 * staggered coroutine per item. Each coroutine creates a kinematic pickup through CreatePickup and
 * flies it along an arc made from two helper transforms, tweened separately for height and for
 * horizontal travel. The degreesOverride field applies only to the next explosion and is then
 * cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;

public class PickupSpawner : MonoBehaviour
{
    /// <summary>
    /// If none is assigned, I() creates it as a bare object so the coroutines always have a host.
    /// </summary>
    public static PickupSpawner instance;

    /// <summary>
    /// Fixed launch angles in degrees for the next explosion only. Pickup i uses entry i modulo the
    /// length, and an empty array falls back to even spacing.
    /// </summary>
    [System.NonSerialized]
    public float[] degreesOverride;

    public float timeBetween = 0.1f;

    public static bool useSpitCurve;

    public static PickupSpawner I()
    {
        if (instance == null)
        {
            instance = new GameObject().AddComponent<PickupSpawner>();
            instance.name = "blobspawner";
        }

        return instance;
    }

    public void ItemExplosion_New(CollectableItem itm, int amt, 
        Vector3 position, 
        float pickupTimer = 0.55f, 
        SceneTag scene = SceneTag.notApplicable, 
        bool droppedFromPlayer = false,
        float overrideDistance = 1,
        bool distanceBasedTrigger = true)
    {
        // Pickups meant for another scene are not spawned here; they are stored as a background
        // group in that scene's region log.
        if (scene != SceneTag.notApplicable)
        {
            if(scene != GameManager.I().WhatSceneAreWeIn())
            {
                RegionLog.Get(scene).BackgroundExplosion(new RegionData.BackgroundPickupGroup(itm, position, amt));
                return;
            }
        }

        float waitLoop = 0;
        // Angles are spread evenly from 90 degrees. With amt 4 the step is 90, giving 90, 180, 270
        // and 360, and the pickups start after 0.1, 0.2, 0.3 and 0.4 seconds. An amt of zero or
        // less starts nothing.
        float anglePerDesiredPickup = 360f / amt;

        for (int i = 0; i < amt; i++)
        {
            waitLoop += 1;
            float desiredDegrees = 90 + (i * anglePerDesiredPickup); //angle per pickup
            if (degreesOverride != null)
            {
                if (degreesOverride.Length > 0)
                    desiredDegrees = degreesOverride[i % degreesOverride.Length];
            }

            StartCoroutine(ItemExplosion_single_new(itm, waitLoop * 0.1f, position, desiredDegrees, pickupTimer, droppedFromPlayer, overrideDistance, distanceBasedTrigger));
        }

        degreesOverride = null;

        timeBetween = 0.1f;
    }

    IEnumerator ItemExplosion_single_new(CollectableItem itm, float wait, Vector3 position, float degrees, float pickupTimer, bool droppedFromPlayer = false, float overrideDistance = 1, bool distanceBasedTrigger = true)
    {
        float time = 0.5f;

        // Two throwaway helpers let height and horizontal motion use different easing. Each frame
        // the pickup takes x and z from one helper and y from the other.
        Transform yHelper = new GameObject().transform;
        Transform xzHelper = new GameObject().transform;

        yield return new WaitForSeconds(wait);
        
        NewPhysicsPickup p = CreatePickup(itm, position + (Vector3.up * 0.2f), Quaternion.Euler(HelperMonkey.GetRandomVector3OfMagnitude(180)), pickupTimer);
        p.distanceBasedTrigger = distanceBasedTrigger;

        if(droppedFromPlayer)
        {
            p.dontLog = true;
        }

        p.GetComponent<Rigidbody>().isKinematic = true;

        yHelper.position = p.transform.position;
        xzHelper.position = p.transform.position;

        // The pickup rises one unit over 0.5 seconds. The loop below runs only while this tween
        // runs, so this tween sets the flight time.
        ITween<Vector3> tween = yHelper.ZKpositionTo(yHelper.position + Vector3.up, time).setAnimationCurve(useSpitCurve ? NumberLibrary.Get().spitCurve : NumberLibrary.Get().testCurveA);
        tween.start();

        // Rotating the right vector about Y gives the ground direction. At 90 degrees this is (0,
        // 0, -1) in Unity's frame, scaled by overrideDistance.
        Vector3 movementDir = Quaternion.Euler(0, degrees, 0) * (Vector3.right);

        xzHelper.ZKpositionTo(xzHelper.position + (movementDir * overrideDistance), time).setEaseType(Prime31.ZestKit.EaseType.SineOut).start();

        Vector3 finalPos = Vector3.zero;
        while (tween.isRunning())
        {
            finalPos = xzHelper.position;
            finalPos.y = yHelper.position.y;

            if (p != null) 
            {
                p.transform.position = finalPos;
            }

            yield return null;
        }

    
        // A pickup can be destroyed mid-flight, so the helpers are removed and the coroutine ends
        // without touching it.
        if(p == null) //fucking chained pickups
        {
            Destroy(yHelper.gameObject);
            Destroy(xzHelper.gameObject);
            yield break;
        }
        

        finalPos = xzHelper.position;
        finalPos.y = yHelper.position.y;
        p.transform.position = finalPos;

        Destroy(yHelper.gameObject);
        Destroy(xzHelper.gameObject);
    }

    const float mass = 2;
    const float dra = 0.5f;
    const float angularDrag = 0.5f;
    /// <summary>
    /// Builds a pickup from the item's mesh. For scene loads it first moves to a surface found
    /// below, when one is found. A NurnyItem gets a random variation. The object is then scaled and
    /// given a sphere collider, a rigidbody and the bouncy material, and NewPhysicsPickup is
    /// initialised with time. When drop is false the body stays kinematic and noDrop is set.
    /// </summary>
    public static NewPhysicsPickup CreatePickup(CollectableItem itm, Vector3 pos, Quaternion rotation, float time = 3, bool drop = false, bool sceneLoad = false)
    {
        Vector3 finalPos = pos;

        if (sceneLoad)
        {
            Vector3 finalFinalPos = Vector3.zero;

            if(HelperMonkey.I().FindDownwardPositionOnPath(finalPos, 50, out finalFinalPos, 20))
                finalPos = finalFinalPos;
        }

        int itemVariation = 0;
        if (itm is NurnyItem)
        {
            itemVariation = (itm as NurnyItem).GetRandomVariation();
        }

        GameObject newObj = HelperMonkey.I().DrawItemMesh(itm, itemVariation, true);

        float biggestBoundsSize = newObj.GetComponent<MeshRenderer>().bounds.size.magnitude;

        // Size is normalised by the diagonal of the drawn bounds. A mesh with diagonal 2 gets
        // scale 0.325, so its diagonal becomes about 0.65.
        newObj.transform.localScale = Vector3.one * (1f / biggestBoundsSize) * 0.65f;

        newObj.transform.position = finalPos;
        newObj.transform.rotation = rotation;

        newObj.AddComponent<SphereCollider>();

        Rigidbody rb = CreateRigidbody(newObj);

        rb.isKinematic = !drop;

        newObj.GetComponent<Collider>().material = DataLibrary.Get().bounceyMaterial;



        NewPhysicsPickup phy = newObj.AddComponent<NewPhysicsPickup>();

        phy.item = itm;
        phy.rb = rb;
        phy.itemVariation = itemVariation;
        phy.noDrop = !drop;

        phy.Init(time);

        return phy;
    }

    /// <summary>
    /// Restores a saved pickup. It always stays kinematic, and LoadedFrom receives the saved record
    /// after the standard setup.
    /// </summary>
    public static NewPhysicsPickup CreatePickup(RegionLog.PhysicsPickupData dat, bool fromSceneLoad)
    {
        NewPhysicsPickup phy = CreatePickup(dat.item, dat.position, Quaternion.Euler(dat.rotation), 0.5f, false, fromSceneLoad);
        phy.rb.isKinematic = true;


        phy.LoadedFrom(dat);


        return phy;
    }

    static Rigidbody CreateRigidbody(GameObject onObj)
    {
        Rigidbody rb = onObj.AddComponent<Rigidbody>();
        rb.mass = mass;
        rb.drag = dra;
        rb.angularDrag = angularDrag;
        rb.useGravity = true;

        return rb;
    }
}
