/*
 * Represents one pickup recorded in a region's log: a loose item, a fallen branch, a rock or
 * trash. The static Spawn makes an object from its StaticPickupData, at its stored pose or at a
 * growth hook, and the instance Spawn builds a scaled mesh and an Interactable pointing back here.
 * DetermineAction wires the player's interaction by pickup type. Items and trash are collected in
 * one action, while branches and rocks take three taps, and their final tap scatters five items.
 * Collecting removes the data from the current region's log and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static RegionLog;

public class StaticPickup : MonoBehaviour, IInteractable, IRepeatActionHelper
{
    /// <summary>
    /// This is assigned in the instance Spawn, and Unity's serializer skips it. It supplies the
    /// pickup type and is the entry removed from the region log on consume.
    /// </summary>
    [System.NonSerialized] RegionLog.StaticPickupData pickupData;

    /// <summary>
    /// The mesh child moved into the player's hand while shaking. It is found lazily as child 0.
    /// </summary>
    Transform branch;

    #region Interactable Behaviour
    /// <summary>
    /// These are the tap counters for IRepeatActionHelper. Update hands this object to
    /// RepeatActionLerpHelper every frame.
    /// </summary>
    public int timesTapped { get; set; }

    public int tapRequirement { get; set; }

    public float lastTap { get; set; }

    public float timesTapped_lerp { get; set; }
    #endregion

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }

    public void Display()
    {
        GetComponent<MeshRenderer>().enabled = true;
    }

    public static void Spawn(StaticPickupData p, SceneInfo si)
    {
        // A hooked pickup ignores its stored pose and takes the hook's position with a random yaw.
        // The int Random.Range gives a whole degree from 0 to 359.
        Vector3 pos = p.pos;
        Quaternion rot = Quaternion.Euler(p.rot);
        if (p.useHook)
        {
            pos = si.growthHooks[p.hook].position;
            rot = Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0));
        }
        GameObject inst = new GameObject("StaticPickup");
        StaticPickup tp = inst.AddComponent<StaticPickup>();

        p.DebugSet(tp);

        tp.Spawn(p, pos, rot);
    }

    public static void SparkleItem(GameObject go, OobletsItem item)
    {
        bool disablePointLight = false;
        // This one item keeps its sparkles but has their point light switched off.
        if (item.referenceUUID == "37591f8f8ce3ee0478be7184ce2ffc26") { disablePointLight = true; }

        GameObject sparkleSound_inst = Instantiate(AudioLibrary.Get().sparkleSound);
        GameObject go_sparkles_inst = Instantiate(DataLibrary.Get().sparklePrefab);
        DisablePointLightIfApplicable(disablePointLight, go_sparkles_inst);
        go_sparkles_inst.transform.position = go.transform.position;
        // Both effects are parented to the mesh, so they follow it and are destroyed along with
        // it.
        go_sparkles_inst.transform.parent = go.transform;
        
        sparkleSound_inst.transform.position = go.transform.position;
        sparkleSound_inst.transform.parent = go.transform;
    }



    /// <summary>
    /// pickupData must be assigned before GetMesh, because GetMesh reads the stored item for
    /// justItem pickups.
    /// </summary>
    void Spawn(StaticPickupData p, Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;

        bool sparkle = false;

        pickupData = p;

        Mesh mesh = GetMesh(pickupData.pickupType);

        
        // Any pickup type not listed in this switch keeps size 0.
        float size = 0;
        switch (p.pickupType)
        {
            case StaticPickupData.PickupType.justItem:
                if(p.item.IsTaggedAs(ItemTag.preciousOrRare)){sparkle = true;}
                size = p.item.worldSizeMultiplier;
                break;
            
            case StaticPickupData.PickupType.fallenBranch:
            case StaticPickupData.PickupType.nurnyRock:
                size = 1.5f;
                break;

            case StaticPickupData.PickupType.trash:
                size = 0.7f;
                break;
        }


        GameObject mg = HelperMonkey.MakeMesh(mesh);
        mg.transform.SetParent(this.transform, false);

        // This scales the mesh so its bounds diagonal equals size. For example, a bounds magnitude
        // of 3 with size 1.5 gives a scale of 0.5 and a diagonal of 1.5.
        float localMagnitude = mg.GetComponent<MeshRenderer>().bounds.size.magnitude;
        mg.transform.localScale = Vector3.one * (1f / localMagnitude) * 1f * size;

        if (sparkle)
        {
            SparkleItem(mg, pickupData.item);
        }

        // The interactor is assigned before Init runs, and then the layer is reset to 0.
        Interactable i = gameObject.AddComponent<Interactable>();
        i.interactor = this;
        i.Init();
        gameObject.layer = 0;
    }

    private static void DisablePointLightIfApplicable(bool noPointLight, GameObject sparkles)
    {
        if (noPointLight)
        {
            // Children are searched too. A sparkle prefab with no Light is left as it is.
            Light light = sparkles.GetComponentInChildren<Light>();
            if (light != null)
            {
                light.enabled = false;
            }
        }
    }

    public static void SmashRockSoundAndEffects(bool finalTap, Transform tr)
    {
        // The rock visuals and the shared repeat-action sound play on every tap. Only the
        // follow-up clip differs: rockB on the final tap, rockA otherwise.
        PropJoint.Get().RenderThis(GraphicsLibrary.Get().rock, GraphicsLibrary.Get().rockTime, GraphicsLibrary.Get().rockScale, true);
        Instantiate(GraphicsLibrary.Get().groundPuff_forRock, tr.position + Vector3.up * .5f, Quaternion.identity);

        AudioManager.I().PlaySequence(AudioLibrary.Get().repeatActionSound);

        if (finalTap)
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().rockB);
        }
        else
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().rockA);
        }
    }

    internal static void SnapBranchSoundAndEffects(bool finalTap, Transform tr)
    {
        // Reuses the rock ground puff, placed at the pickup's base without the half-unit lift that
        // rocks get.
        Transform effectsParent = Instantiate(GraphicsLibrary.Get().groundPuff_forRock, tr.position, Quaternion.identity).transform;

        AudioManager.I().PlaySequence(AudioLibrary.Get().repeatActionSound);

        if (finalTap)
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().snapBranchB);
        }
        else
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().snapBranchA);
        }
    }

    /// <summary>
    /// Branches, rocks and trash pick a random variant on each call. The int Random.Range excludes
    /// its max, so the index covers the whole array. Any type besides the three named ones gets a
    /// trash mesh.
    /// </summary>
    public Mesh GetMesh(StaticPickupData.PickupType pickUpType)
    {
        switch (pickUpType)
        {
            case StaticPickupData.PickupType.fallenBranch:
                return ItemLibrary.Get().fallenTreeBranches[Random.Range(0, ItemLibrary.Get().fallenTreeBranches.Length)];
            case StaticPickupData.PickupType.nurnyRock:
                return ItemLibrary.Get().rocks[Random.Range(0, ItemLibrary.Get().rocks.Length)].mesh;
            case StaticPickupData.PickupType.justItem:
                return pickupData.item.GetWildMesh();
            default:
                return ItemLibrary.Get().trashMeshes[Random.Range(0, ItemLibrary.Get().trashMeshes.Length)];
        }
    }

    public void Update()
    {
        RepeatActionLerpHelper.Lerp(this);
    }

    public void DetermineAction(PlayerInteraction i)
    {
        // When pickups are disabled or the button is not 0, no callback is wired and the
        // interaction does nothing here.
        if (SystemToggle.Get().pickupStuff == false) { return; }

        if (i.btnPress != 0) { return; }


        switch (pickupData.pickupType)
        {
            case StaticPickupData.PickupType.justItem:
                // The pickup is only offered if one unit fits. Otherwise completion just shows the
                // full-pockets line.
                if (InventoryManager.PlayerInv().CanAcceptItem(Item(), 1))
                {
                    i.animationTag = "plant";
                    i.completeAction += ConsumeItemByPlayer;
                    i.SetDelay(.4f);
                    i.energyCost = JobLibrary.Get().energyCost_harvest;
                }
                else
                {
                    i.completeAction += CantGet;
                }
                break;
            case StaticPickupData.PickupType.fallenBranch:
                // The completion handlers for branches and rocks are empty. The reward comes from
                // the tap handler on the final tap.
                i.completeAction += GivePlanklets;
                i.tapAction += GivePlanklets_Tap;
                SetupAction_Branch(i);
                break;
            case StaticPickupData.PickupType.nurnyRock:
                i.completeAction += GiveRocks;
                i.tapAction += GiveNurnies_Tap;
                // Passing true selects the quicker rock animation tag.
                SetupAction_Rock(i, true);
                break;

            case StaticPickupData.PickupType.trash:
                DetermineAction_Trash(i);
                break;
        }
    }

    /// <summary>
    /// Returns true once the hold has finished or been cancelled, which is when the shake coroutine
    /// stops.
    /// </summary>
    private bool NoInteraction(PlayerInteraction i)
    {
        if (i.interactionComplete || i.holdWasCancelled)
        {
            return true;
        }
        return false;

    }

    /// <summary>
    /// Puts the branch back under this object with zero local offset and rotation.
    /// </summary>
    private void CancelShake()
    {
        branch.parent = this.transform;
        branch.localEulerAngles = Vector3.zero;
        branch.localPosition = Vector3.zero;
    }

    /// <summary>
    /// This coroutine is started by TestA. After 1.2 seconds of scaled time, if the hold is still
    /// going, the branch moves to the player's hand. It stays there until the interaction completes
    /// or is cancelled, then returns.
    /// </summary>
    IEnumerator ShakeyJakey_R(PlayerInteraction i)
    {
        if (branch == null) { branch = transform.GetChild(0); }
        yield return new WaitForSeconds(1.2f);

        if (NoInteraction(i)) { CancelShake(); yield break; }

        branch.parent = Player.instance.hand;
        branch.localPosition = Vector3.zero;
        branch.localEulerAngles = Vector3.zero;

        while (!i.interactionComplete && !i.holdWasCancelled)
        {
            yield return null;
        }
        CancelShake();
        yield break;
    }

    public void TestA(PlayerInteraction i)
    {
        StartCoroutine(ShakeyJakey_R(i));
    }

    public static void SetupAction_Branch(PlayerInteraction i)
    {
        // Three taps finish the action. The branch and rock setups share the snap-branch energy
        // cost.
        i.GetRepeatActionHelper().tapRequirement = 3;
        i.repeatAction = true;
        i.animationTag = PlayerAnimationLibrary.Get().snapBranch;
        i.energyCost = JobLibrary.Get().energyCost_snapBranch;
    }

    public static void SetupAction_Rock(PlayerInteraction i, bool quicker = false)
    {
        i.GetRepeatActionHelper().tapRequirement = 3;
        i.repeatAction = true;
        i.animationTag = quicker ? "rocksmsh2" : "rocksmsh";
        i.energyCost = JobLibrary.Get().energyCost_snapBranch;
    }

    public void DetermineAction_Trash(PlayerInteraction i)
    {
        // Before the cleanup project is at least active and seen, trash wires no callback at all.
        if (!TownProjectState.Get(TownProjects.TownProjectTag.legacy_cleanupTrash).IsActiveSeenOrMore()) { return; }
        if (InventoryManager.PlayerInv().CanAcceptItem(Item(), 1) == false)   // no room
        {
            i.completeAction += CantGet;
        }
        else
        {
            i.animationTag = PlayerAnimationLibrary.Get().pickupTrashAnimation;
            i.SetDelay(.4f);
            i.completeAction += CollectTrash;
            i.energyCost = JobLibrary.Get().energyCost_harvest;
        }
    }

    public void CollectTrash(PlayerInteraction i)
    {
        // Gives exactly one TrashItem, whatever WildQuantity would say.
        InventoryManager.PlayerInventoryGetItem(FullItemLibrary.Get().GetItem("TrashItem"), true, 0, 1);
        AudioLibrary.Get().harvest.PlayRandom();
        Stats.Statistics.I().LogAction(Stats.ActionType.cleanedUpTrash, 1);
        ConsumeItem();
    }


    /// <summary>
    /// Maps the pickup type to what the player receives, and returns null for any type not listed.
    /// </summary>
    public CollectableItem Item()
    {
        switch (pickupData.pickupType)
        {
            case StaticPickupData.PickupType.fallenBranch:
                return FullItemLibrary.Get().GetItem("planklet");
            case StaticPickupData.PickupType.nurnyRock:
                return ItemLibrary.Get().nurny as CollectableItem;
            case StaticPickupData.PickupType.justItem:
                return pickupData.item;
            case StaticPickupData.PickupType.trash:
                return FullItemLibrary.Get().GetItem("TrashItem");
        }

        return null;
    }


    public void ConsumeItemByPlayer(PlayerInteraction i = null)
    {
        AudioLibrary.Get().harvest.PlayRandom();
        // Adds the item's WildQuantity, then removes this pickup. The forage statistic is logged
        // only for loose items.
        InventoryManager.PlayerInventoryGetItem(Item(), true, 0, Item().WildQuantity());
        ConsumeItem();

        if (pickupData.pickupType == StaticPickupData.PickupType.justItem)
        {
            Stats.Statistics.I().LogForageable_CurRegion(1, Item());
        }
    }



    public void GiveRocks(PlayerInteraction i = null)
    {

    }

    public void GivePlanklets(PlayerInteraction i = null)
    {

    }

    /// <summary>
    /// This runs on every tap, with finalTap set on the last one. The reward is deferred through
    /// FinalTapWait rather than given at once.
    /// </summary>
    public void GivePlanklets_Tap(PlayerInteraction i, bool finalTap)
    {
        SnapBranchSoundAndEffects(finalTap, this.transform);

        if (finalTap)
        {
            InputController.I().FinalTapWait(GivePlanklets_FinalTap, this);
        }
    }

    public void GiveNurnies_Tap(PlayerInteraction i, bool finalTap)
    {
        SmashRockSoundAndEffects(finalTap, this.transform);

        if (finalTap)
        {
            InputController.I().FinalTapWait(GiveNurnies_FinalTap, this);
        }
    }

    void GivePlanklets_FinalTap()
    {
        ConsumeItem();
        // Destroy only takes effect at the end of the frame, so transform can still be read here
        // after ConsumeItem.
        PickupSpawner.I().ItemExplosion_New(Item(), 5, transform.position + Vector3.up * .5f, .55f, SceneTag.notApplicable);
    }

    void GiveNurnies_FinalTap()
    {
        ConsumeItem();
        PickupSpawner.I().ItemExplosion_New(Item(), 5, transform.position + Vector3.up * .5f, .55f, SceneTag.notApplicable);
    }

    public static void CantGet(PlayerInteraction i = null)
    {
        DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts, "My pockets are already filled to the tippiest of tops!", DialogueHandler.ZoomType.none, DialogueHandler.TravelMode.playerStay);
    }


    /// <summary>
    /// Removes the record from the current scene's region log, then destroys the object. A branch
    /// in the player's hand is no longer a child, so it is destroyed separately.
    /// </summary>
    public void ConsumeItem()
    {
        RegionLog.Get(GameManager.I().WhatSceneAreWeIn()).staticPickups.Remove(pickupData);
        Destroy(this.gameObject);

        if (branch != null)
        {
            Destroy(branch.gameObject);
        }
    }

    /// <summary>
    /// Destroys the object without touching the region log, unlike ConsumeItem.
    /// </summary>
    public void EndSelf()
    {
        Destroy(this.gameObject);
    }
}
