/*
 * Places a discoverable object in the world, keyed by a tag that looks up both its saved item data
 * and its discovery definition. Awake hides the object if it should no longer be present, spawns a
 * spinning mesh for resources and adds a sparkle while the item is unseen and active. An
 * interaction runs OpenDiscovery, which grants the reward only on the first visit while active and
 * then branches by type: a lore panel with a camera close-up, a resource pickup, a container that
 * opens, or a spoken thought. After the lore panel closes, EndDiscovery restores the camera and
 * the player, and items that no longer belong in the world shrink away.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Prime31.ZestKit;

public class DiscoveryItem_Interactable : MonoBehaviour , IInteractable,IStandHelper
{
    /// <summary>
    /// The value gameObject is replaced by the object's name in Awake; the result keys both data
    /// lookups.
    /// </summary>
    public string tag;
    public bool randomizeRotation;

    RegionData.DiscoveryItem_Data discoveryItem;
    RegionData.DiscoveryObject discoveryObject;

    public Transform container_closed;
    public Transform container_open;

    GameObject sp;
    /// <summary>
    /// One helper transform shared by every instance and reused to mark a mesh centre for the
    /// camera.
    /// </summary>
    static Transform reusableHk;


    void Awake()
    {
        HideOpenTransform();

        if(tag == "gameObject") 
        { 
            tag = gameObject.name;
        }

         if(randomizeRotation)
         {
             // Random yaw between 0 and 180 degrees.
             transform.localEulerAngles = new Vector3(0,Random.Range(0,180),0);
         }

        discoveryItem = RegionData.DiscoveryItem_Data.Get(tag);

        discoveryObject = RegionData.DiscoveryObject.Get(tag);

        


        // Seen one-off items, inactive items and resources without a resource item are switched
        // off here and skip the setup below.
        if(!ShouldBeInWorld())
        {
            gameObject.SetActive(false);
            return;
        }

        if(discoveryObject.discoveryType == RegionData.DiscoveryObject.DiscoveryType.resource)
        {
            var res = discoveryItem.Resource();

            GameObject newI = null;

            // Clubhouse tokens use their first wild mesh; other resources use the item's regular
            // mesh.
            if(res.IsTaggedAs(ItemTag.clubhouseToken))
            {
                newI = HelperMonkey.MakeMesh(res.wildMeshes[0]);
            }
            else
            {
                newI = HelperMonkey.MakeItemMesh(discoveryItem.Resource());
            }

            var size = res.worldSizeMultiplier;
  
            newI.transform.position = transform.position;
            newI.transform.parent = transform;
            // The mesh is lifted by half the size multiplier, the same height that ResizeMesh
            // gives it next.
            newI.transform.position += Vector3.up * size * 0.5f;


            GraphicsLibrary.ResizeMesh(newI.transform,newI.GetComponent<MeshRenderer>(),RenderUIMesh.SizeAdjusterMethod.height, size);


            newI.AddComponent<SpinAThing>().speed = 300;
        }
        

        if(!discoveryItem.seen)
        {
            // Sparkles mark unseen items that are currently active; resources get the C prefab,
            // other types the B prefab.
            if(!InactiveDate())
            {
                var prefab = DataLibrary.Get().sparklePrefabB;

                if(discoveryObject.discoveryType == RegionData.DiscoveryObject.DiscoveryType.resource)
                {
                    prefab = DataLibrary.Get().sparklePrefabC;
                }

                sp = Instantiate(prefab);
                sp.transform.position = transform.position;
                sp.transform.parent = transform;
            }
        }
 
    }

    public NumberLibrary.MinMax GetStandDistance() {
        // Stand distance is fixed at 1; only resources ask the player to keep to it.
        return new NumberLibrary.MinMax(1,1);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement() {
        switch (discoveryObject.discoveryType) {
           case RegionData.DiscoveryObject.DiscoveryType.discovery : 
               return PlayerInteraction.StandRequirement.none;


           case RegionData.DiscoveryObject.DiscoveryType.resource : 
               return PlayerInteraction.StandRequirement.specifyDistance;
           default :
               return PlayerInteraction.StandRequirement.none;
        }
    }

    public void DetermineAction(PlayerInteraction i)
    {
 
        // New input is blocked while a container is still animating, and whenever the pickupStuff
        // toggle is off.
        if(openingContainer) { return; }

        if(!SystemToggle.Get().pickupStuff) { return ;}

        switch (discoveryObject.discoveryType)
        {
            case RegionData.DiscoveryObject.DiscoveryType.discovery : 

                if(i.btnPress == 0)
                {
                    i.completeAction += OpenDiscovery;
                }

                break;

            case RegionData.DiscoveryObject.DiscoveryType.resource : 
                // Each type queues OpenDiscovery on the primary press; resources also set the
                // plant animation.
                if(i.btnPress == 0)
                {
                    i.completeAction += OpenDiscovery;
                    i.animationTag = "plant";
                }

                break;

            case RegionData.DiscoveryObject.DiscoveryType.container : 

                if(i.btnPress == 0)
                {
                    i.completeAction += OpenDiscovery;
                }

                break;

            case RegionData.DiscoveryObject.DiscoveryType.comment : 

                if(i.btnPress == 0)
                {
                    i.completeAction += OpenDiscovery;
                }

                break;
        }

    }

    void OpenDiscovery(PlayerInteraction i)
    {
        if(this.tag == "arah6")//printy press (newhaven)
        {
            var status = PrintyPressTownProject();

            // A status equal to the enum's default value stops here and opens nothing.
            if(status == default(TownProjects.TownProjectStatus))
            {
                return;
            }

            // An available project opens the task prompt, whose action starts the project through
            // BeginPrintyPressTP; any other status falls through to the normal discovery.
            if(status == TownProjects.TownProjectStatus.available)
            {
                UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(TownProjects.TownProjectTag.printyPress,transform);
                UI_TinstleTaskInitiate.instance.action += BeginPrintyPressTP;
                return;
            }

            OpenDiscovery();
            return;
        }

        OpenDiscovery();
    }

    void BeginPrintyPressTP()
    {
        TownProjectState.Get(TownProjects.TownProjectTag.printyPress).Begin();
    }

    TownProjects.TownProjectStatus PrintyPressTownProject()
    {
        return TownProjectState.Get(TownProjects.TownProjectTag.printyPress).Status;
    }

    void OpenDiscovery()
    {
        // The reward is given only on the first visit while the item is active; later visits
        // replay the type's behaviour without a reward.
        bool giveItem = !discoveryItem.seen;

        if(InactiveDate()) { giveItem = false; }

        if(giveItem) 
        {
            // Marked seen before the switch, so CollectResource and EndDiscovery treat the item as
            // seen when they call ShouldBeInWorld.
            discoveryItem.seen = true;
            Stats.Statistics.I().LogAction(Stats.ActionType.discovery);
        }
        
        if(sp) { NewAutoDestroy.Particles(sp,0f); }

        switch (discoveryObject.discoveryType)
        {
            case RegionData.DiscoveryObject.DiscoveryType.discovery : 
                    OpenDiscovery_Normal();
                break;

            case RegionData.DiscoveryObject.DiscoveryType.resource : 
                    if(giveItem) { CollectResource(); }
                break;

            case RegionData.DiscoveryObject.DiscoveryType.container : 
                    OpenContainer(giveItem);
                break;

            case RegionData.DiscoveryObject.DiscoveryType.comment : 
                    // A comment speaks only its first text, as the player's own thought.
                    DialogueHandler.I().JustSpeak_String(NPCName.playersOwnThoughts,discoveryObject.texts[0],DialogueHandler.ZoomType.none);
                break;

        }

        // The sound and the notice to other discoveries happen only when a reward was given.
        if(giveItem)
        {
            AudioManager.I().PlaySequence(AudioLibrary.Get().discovery);
            TriggerOthers();  
        }

    }

    void OpenContainer(bool doGiveItem)
    {
        Debug.Log("yeah "+ doGiveItem);
        StartCoroutine(OpenContainer_R(doGiveItem));
    }

    bool openingContainer;

    IEnumerator OpenContainer_R(bool doGiveItem)
    {
        // The closed container tweens to the open pose over 0.3 s, the item is handed out at 0.75
        // s, then it tweens back to the pose captured here. openingContainer stays set throughout,
        // so DetermineAction ignores input until both return tweens finish.
        openingContainer = true;
        var origPos = container_closed.localPosition;
        var origRot = container_closed.localRotation;



        container_closed.ZKlocalRotationTo(container_open.localRotation,0.3f).start();
        container_closed.ZKlocalPositionTo(container_open.localPosition ,0.3f).start();


        yield return new WaitForSeconds(0.75f);

        // With doGiveItem false the container still opens and closes but gives nothing.
        if(doGiveItem) { InventoryManager.PlayerInventoryGetItem(discoveryItem.Resource(),true);}


        

        var rot = container_closed.ZKlocalRotationTo(origRot,0.3f);
        rot.start();
        var pos = container_closed.ZKlocalPositionTo(origPos ,0.3f);
        pos.start();
        while(rot.isRunning() || pos.isRunning())
        {
            yield return null;
        }

        openingContainer = false;

    }

    void OpenDiscovery_Normal()
    {
        // The camera centres on the mesh and snaps straight to the reading state, and the player
        // is hidden while the lore panel is up.
        UIManager.I().GetPanel<UI_LoreItem>().Init(discoveryItem.GetDiscoveryObject(),FindMesh());

        CameraLerp.instance.ChangeTarget(CenterOfMesh(transform) ,false);
        CameraLerp.instance.SwitchState("readingASign2");
        CameraLerp.instance.InstantSnapToState();
        Player.BeInvisible();

        GameManager.I().TransitionState(GameManager.GameState.dialogue,0);

        // Normal play is restored once the panel is gone.
        StartCoroutine(EndDiscovery());

    }

    Transform CenterOfMesh(Transform src)
    {

        var m = FindMesh();

        // With no mesh, the object's own transform is used as the camera target.
        if(m == null) { return src; }

        if(reusableHk == null)
        {
            // Created once and kept for later calls from any instance.
            reusableHk = new GameObject().transform;
        }

        reusableHk.position = m.bounds.center;

        return reusableHk;

    }

    MeshRenderer FindMesh()
    {
        // The object's own renderer is tried first, then its children.
        var m = transform.GetComponent<MeshRenderer>();

        if(m == null)
        {
            m = transform.GetComponentInChildren<MeshRenderer>();
        }

        return m;

    }


    void CollectResource()
    {
        InventoryManager.PlayerInventoryGetItem(discoveryItem.Resource(),true);

        // Permanent items stay; others are now seen, fail ShouldBeInWorld and shrink to nothing
        // over 0.3 s.
        if(ShouldBeInWorld()) { return;}

        transform.ZKlocalScaleTo(Vector3.zero,0.3f).start();

    }



    void TriggerOthers()
    {
        // Every discovery in the library is told that this tag was seen, then the object's own
        // Repeat runs.
        for (int i = 0; i < DiscoveryLibrary.Get().discoveries.Length; i++)
        {
            DiscoveryLibrary.Get().discoveries[i].OtherItemSeen(tag);
        }
        discoveryObject.Repeat();

    }

    IEnumerator EndDiscovery()
    {
        // Waits until the info dialog is closing or closed and no lore panel instance remains.
        while(!UI_InfoDialog.ClosingOrClosed() || UI_LoreItem.instance != null)
        {


            yield return null;
        }


        Player.BeVisible();

        // The camera goes back to the player and its default state, with Zoom(1) before the
        // instant snap and Zoom(-1) after it.
        CameraLerp.instance.ChangeTargetToPlayer();
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.Zoom(1);
        CameraLerp.instance.InstantSnapToState();
        CameraLerp.instance.Zoom(-1);
        GameManager.I().TransitionState(GameManager.GameState.normal,0);
        // Items still valid stay; others shrink away after the close-up.
        if(ShouldBeInWorld()) { yield break; }

        transform.ZKlocalScaleTo(Vector3.zero,0.3f).start();
    }


    bool ShouldBeInWorld()
    {
        // Missing data logs an error and keeps the object out of the world.
        if(discoveryItem == null) { Debug.LogError("err"); return false; }
        if(discoveryItem.GetDiscoveryObject() == null) { Debug.LogError("err"); return false; }

        if(discoveryItem.GetDiscoveryObject().discoveryType == RegionData.DiscoveryObject.DiscoveryType.resource)
        {
            if(discoveryItem.Resource() == null) { return false; }
        }

        // Permanent items and containers stay whatever their seen state or date; everything else
        // depends on CanBeDiscovered.
        if(discoveryItem.GetDiscoveryObject().permanent) { return true; }

        if(discoveryItem.GetDiscoveryObject().discoveryType == RegionData.DiscoveryObject.DiscoveryType.container) { return true; }

        return CanBeDiscovered();
    }

    public bool CanBeDiscovered()
    {
        if(discoveryItem == null) { return false; }


        // Non-permanent items are gone once seen.
        if(!discoveryItem.GetDiscoveryObject().permanent && discoveryItem.seen) { return false; }
        // A date-gated item whose time has passed is promoted to active, and the new state is
        // written back to discoveryItem.
        if(discoveryItem.state == RegionData.DiscoveryItem_Data.ActiveState.activeIfDate && discoveryItem.activeTime.HasPassed())
        {
            discoveryItem.state = RegionData.DiscoveryItem_Data.ActiveState.active;
        }

        // Any other state, including a date not yet reached, keeps the item hidden.
        if(discoveryItem.state != RegionData.DiscoveryItem_Data.ActiveState.active) { return false; }
        
        return true;
        
    }

    public bool InactiveDate()
    {
    
        // This applies the same date promotion as CanBeDiscovered and returns true while the item
        // is in any state other than active.
        if(discoveryItem.state == RegionData.DiscoveryItem_Data.ActiveState.activeIfDate && discoveryItem.activeTime.HasPassed())
        {
            discoveryItem.state = RegionData.DiscoveryItem_Data.ActiveState.active;
        }

        return discoveryItem.state != RegionData.DiscoveryItem_Data.ActiveState.active;
        

    }



    public bool CanBeInteractedWith()
    {

        if(discoveryItem == null) { return false; }
        if(discoveryItem.GetDiscoveryObject() == null) { return false; }
        // Read-once items stop taking interaction after being seen, even if they stay in the
        // world.
        if(discoveryItem.GetDiscoveryObject().readOnlyOnce && discoveryItem.seen) { return false; }

        return ShouldBeInWorld();
    }

    public string[] FetchHeaders() {
        return new string[0];
    }

    void HideOpenTransform()
    {
        // The open pose only serves as a tween target, so its object is hidden.
        if(container_open != null) { container_open.gameObject.SetActive(false); }
    }

}
