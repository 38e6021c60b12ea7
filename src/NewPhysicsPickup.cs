/*
 * A physics pickup that is recorded in the current scene's RegionLog and pulled toward the
 * player's hand once triggered. When it reaches the hand, it is turned into an inventory item.
 * Init must run first: it sets rb and starts the delay before proximityReady is set, and until
 * then nothing triggers. Update keeps the logged position and rotation in sync each frame and runs
 * the trigger checks. FixedUpdate then applies the pull force or freezes the body.
 */
using System.Collections;
using UnityEngine;

public class NewPhysicsPickup : MonoBehaviour
{
    public CollectableItem item;
    public int itemVariation;
    bool bePickedUp;
    bool proximityReady;
    public bool noDrop = true;

    RegionLog.PhysicsPickupData loggedData;
    public bool dontLog;
    private void Update()
    {
        // The record is created on the first Update unless LoadedFrom already supplied one, so a
        // restored pickup reuses its entry rather than logging a second one.
        if (loggedData == null)
        {
            loggedData = RegionLog.Get(GameManager.I().WhatSceneAreWeIn(), true).LogPhysicsPickup(this);
        }
        loggedData.position = transform.position;
        loggedData.rotation = transform.eulerAngles;

        Update_ProximityPickup();
    }

    public void Init(float timeTilReady)
    {
        rb = GetComponent<Rigidbody>();
        StartCoroutine(BeReady(timeTilReady));
    }

    IEnumerator BeReady(float t)
    {
        yield return new WaitForSeconds(t);
        proximityReady = true;
    }

    [System.NonSerialized]
    public bool distanceBasedTrigger = true;
    public void LoadedFrom(RegionLog.PhysicsPickupData dat)
    {
        loggedData = dat;
    }

    void Update_ProximityPickup()
    {
        if (!proximityReady)
        {
            return;
        }


        // When the inventory cannot take the item, the trigger is cleared every frame, so a pickup
        // already being pulled stops and, with noDrop, freezes in place.
        if (item != null && !item.doesntGoInInventory && !InventoryManager.PlayerInv().CanAcceptItem(item, 1))
        {
            bePickedUp = false; //CANT PICK UP
            return;
        }

        // With distance triggering off, the pull starts as soon as the pickup is ready, at any
        // distance.
        if (!bePickedUp && !distanceBasedTrigger)
        {
            bePickedUp = true;
        }

        // The pull starts within 2 units of the player's body, and the item is taken only within 1
        // unit of the hand while no modal is open.
        if (!bePickedUp && Vector3.Distance(transform.position, Player.instance.transform.position) < 2f)
        {
            bePickedUp = true;
        }

        if (bePickedUp && Vector3.Distance(transform.position, Player.instance.hand.position) < 1.0f)
        {
            if (!UIManager.I().modalOpen)
            {
                ConsumeItem();
            }
        }
    }

    void ConsumeItem()
    {
        // Destroy takes effect at the end of the frame, so the logging and inventory steps below
        // still run.
        Destroy(gameObject);
        if (loggedData != null)
        {
            RegionLog.Get(GameManager.I().WhatSceneAreWeIn(), false).ConsumePhysicsPickup(loggedData);
        }

        // The variation comes from the logged record, not from the itemVariation field.
        InventoryManager.PlayerInventoryGetItem(item, true, loggedData.itemVariationIfApplicable, 1);
        if (!dontLog)
        {
            Stats.Statistics.I().LogForageable_CurRegion(1, item);
        }
    }

    public Rigidbody rb;
    private void FixedUpdate()
    {
        if (bePickedUp)
        {
            rb.isKinematic = false;
            Vector3 pullpos = Player.instance.hand.position - transform.position;
            // The force grows with distance: a hand 2 units away gives twice pickupSuctionForce
            // along that direction.
            rb.AddForce(pullpos * NumberLibrary.Get().pickupSuctionForce);
        }
        else if (noDrop)
        {
            // With noDrop off, the body keeps its last kinematic state instead.
            rb.isKinematic = true;
        }
    }
}
