/*
 * Keeps one persistent set of shop inventories, refills them, and builds the 3D display objects
 * for each item on sale when a shop scene loads. I() finds or creates the single instance, and a
 * newly created one clones each inventory from its ShopLibrary template and persists across scene
 * loads. NewDay replenishes every inventory. SceneLoaded maps the scene tag to one or two
 * inventories and calls LoadShop, which passes each of today's items to CreateSellable.
 * CreateSellable finds a PurchaseHook slot, builds a mesh through the Create* builder for the
 * item's display type, and attaches PurchaseableItem and Interactable components to it.
 */
using Badges;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Implements SaveableClass, so persistence goes through Save and the savedIndex and isSaved
/// properties in the saving region at the end of the class.
/// </summary>
public class ShopManager : MonoBehaviour, SaveableClass
{
    /// <summary>
    /// Cached singleton. I() fills it lazily, while Static_DebugGUI reads it directly and so never
    /// creates one.
    /// </summary>
    public static ShopManager instance;

    /// <summary>
    /// Live per-shop inventories. Each one stays null until InitializeShopsIfMissing clones it from
    /// its ShopLibrary template, and after that it is replaced only if it becomes null again.
    /// </summary>
    public ShopInventory frunbunsShop;
    public ShopInventory peaksnubsShop;
    public ShopInventory mimpinsShop;
    public ShopInventory seedShop;
    public ShopInventory clothingShop;
    public ShopInventory furnitureShop;
    public ShopInventory hairShop;
    public ShopInventory cafeShop;
    public ShopInventory mamooniaSeedShop;
    public ShopInventory vampireBentoShop;
    public ShopInventory poltShop;
    public ShopInventory mossproutsShop;
    public ShopInventory nullwhereShop;
    public ShopInventory wilbaShop;
    public ShopInventory halloweenEventShop;

    /// <summary>
    /// Shop tier levels, starting at 0. Within this class only decorTier and furnitureShopTier are
    /// assigned, from badge rewards in BackwardsCompatabilityIssue_0_3_59.
    /// </summary>
    public int meedsSeedsTier;
    public int hairShopTier;
    public int clothingShopTier;
    public int furnitureShopTier;
    public int decorTier;


    /// <summary>
    /// Returns the single instance by checking the cached field first, then searching the loaded
    /// scenes, and only as a last resort creating a new GameObject. Only the newly created path
    /// runs Init and SingletonBehaviour, so an instance found in a scene is returned without being
    /// filled or made persistent here.
    /// </summary>
    public static ShopManager I()
    {
        if (!instance)
        {
            instance = GameObject.FindObjectOfType<ShopManager>();
        }

        if (!instance)
        {
            instance = new GameObject().AddComponent<ShopManager>();
            // Names the new object after its type, so it appears as ShopManager in the hierarchy.
            instance.gameObject.name = instance.GetType().ToString();

            // Fills every inventory before the object is marked to survive scene loads.
            instance.Init();
            instance.SingletonBehaviour();
        }

        return instance;
    }



    /// <summary>
    /// Keeps the object across scene loads. If any other ShopManager exists, the count is not 1 and
    /// this object is queued for destruction by Unity.
    /// </summary>
    void SingletonBehaviour()
    {
        DontDestroyOnLoad(this.gameObject);
        if (FindObjectsOfType<ShopManager>().Length != 1)
        {
            Destroy(this.gameObject);
        }
    }

    private void Init()
    {
        InitializeShopsIfMissing();
    }

    /// <summary>
    /// Returns current unchanged unless it is null, in which case the result is a clone of source,
    /// so the ShopLibrary template object itself is never stored in a field. In both cases, an
    /// inventory whose everFilled flag is false gets one TryReplenish before it is returned. For
    /// example, with current null the result is source.Clone(), and if that clone reports
    /// everFilled false it is stocked before return.
    /// </summary>
    public ShopInventory InitializeIfMissing(ShopInventory source, ShopInventory current)
    {
        var toReturn = current;

        if (toReturn == null)
        {
            toReturn = source.Clone();
        }

        if (!toReturn.everFilled)
        {
            toReturn.TryReplenish();
        }

        return toReturn;
    }

    /// <summary>
    /// Can be called repeatedly, because a field that is already set keeps its contents.
    /// SceneLoaded and NewDay call it first so that none of the fifteen inventory fields is null
    /// when they use them. Each field is paired with its own ShopLibrary template, and several of
    /// those are the B schedule variants.
    /// </summary>
    public void InitializeShopsIfMissing()
    {
        frunbunsShop = InitializeIfMissing(ShopLibrary.Get().frunbunsSaleScheduleB, frunbunsShop);
        mimpinsShop = InitializeIfMissing(ShopLibrary.Get().mimpinsSaleScheduleB, mimpinsShop);
        peaksnubsShop = InitializeIfMissing(ShopLibrary.Get().peaksnubsSaleScheduleB, peaksnubsShop);
        seedShop = InitializeIfMissing(ShopLibrary.Get().seedShopSaleScheduleB, seedShop);
        clothingShop = InitializeIfMissing(ShopLibrary.Get().clothingShopSaleScheduleB, clothingShop);
        furnitureShop = InitializeIfMissing(ShopLibrary.Get().furnitureShopSaleSchedule, furnitureShop);
        poltShop = InitializeIfMissing(ShopLibrary.Get().poltShop, poltShop);
        mamooniaSeedShop = InitializeIfMissing(ShopLibrary.Get().mamooniaSeedShop, mamooniaSeedShop);
        mossproutsShop = InitializeIfMissing(ShopLibrary.Get().mossproutsShop, mossproutsShop);
        hairShop = InitializeIfMissing(ShopLibrary.Get().hairShop, hairShop);
        cafeShop = InitializeIfMissing(ShopLibrary.Get().cafeShop, cafeShop);
        vampireBentoShop = InitializeIfMissing(ShopLibrary.Get().vampireBento, vampireBentoShop);

        nullwhereShop = InitializeIfMissing(ShopLibrary.Get().nullwhereShop, nullwhereShop);
        wilbaShop = InitializeIfMissing(ShopLibrary.Get().wilbasShop, wilbaShop);

        halloweenEventShop = InitializeIfMissing(ShopLibrary.Get().halloweenEventShop, halloweenEventShop);
    }

    /// <summary>
    /// Unhides the item only in the frunbuns inventory, after resolving the name through
    /// FullItemLibrary.
    /// </summary>
    public void UnhideItem(string itemName) {
        frunbunsShop.UnHide(FullItemLibrary.Get().GetItem(itemName));
    }

    /// <summary>
    /// Static entry point for a debug window. When no instance exists yet, it draws a placeholder
    /// box instead of creating the singleton.
    /// </summary>
    public static void Static_DebugGUI() {
        if (instance == null) {
            GUILayout.Box("no instance of this class exists yet");
            return;
        }

        instance.Instance_DebugGUI();
    }

    /// <summary>
    /// Coroutine that checks once per frame until the game state is normal, and only then queues an
    /// alert naming the shop.
    /// </summary>
    IEnumerator ShopPackAddedRoutine(string shopName) {
        while (GameManager.I().currentState != GameManager.GameState.normal) {
            yield return null;
        }

        UI_QueuedAlert.NewAlert_B("new items available in " + shopName, 3, false, 0);
    }

    /// <summary>
    /// Debug buttons that force a replenish. If the player is in the scene tagged for that
    /// inventory, the hooks are reset with PurchaseHook.ResetAll and LoadShop then rebuilds the
    /// displays from the new stock.
    /// </summary>
    public void Instance_DebugGUI() {
        if (GUILayout.Button("reload furniture shop")) {
            furnitureShop.TryReplenish();

            if (GameManager.I().WhatSceneAreWeIn() == furnitureShop.sceneTag) {
                PurchaseHook.ResetAll();
                LoadShop(furnitureShop);
            }



        }
        if (GUILayout.Button("reload clothing shop")) {
            clothingShop.TryReplenish();
            if (GameManager.I().WhatSceneAreWeIn() == clothingShop.sceneTag) {
                PurchaseHook.ResetAll();
                LoadShop(clothingShop);
            }
        }

        if (GUILayout.Button("reload mossprouts")) {
            mimpinsShop.TryReplenish();
            if (GameManager.I().WhatSceneAreWeIn() == mimpinsShop.sceneTag)
            {
                PurchaseHook.ResetAll();
                LoadShop(mimpinsShop);
            }
        }
    }

    /// <summary>
    /// InitializeShopsIfMissing runs first so the array below holds no nulls in normal use. The
    /// null check still logs the index and continues, so one missing shop does not stop the others
    /// from replenishing. For example, if index 2 were null, seedShop would be skipped with an
    /// error while clothingShop through halloweenEventShop still replenish.
    /// </summary>
    public void NewDay() {
        InitializeShopsIfMissing();

        ShopInventory[] shops = {   frunbunsShop, peaksnubsShop, seedShop, 
                                    clothingShop, mimpinsShop, furnitureShop, 
                                    vampireBentoShop, mossproutsShop, hairShop, 
                                    cafeShop, poltShop, mamooniaSeedShop,
                                    nullwhereShop, wilbaShop, 
                                    halloweenEventShop};

        for (int i = 0; i < shops.Length; i++)
        {
            if (shops[i] == null) {
                Debug.LogError("shop is null? index: " + i);
                continue;
            }

            shops[i].TryReplenish();
        }


    }

    /// <summary>
    /// Builds today's displays for one inventory. Item i is placed by PurchaseHook.Get using its
    /// display type and index i within the shop's hook group. An item that fails is logged by name
    /// and the loop continues. PurchaseHook.FinishAll runs once on the same group, after every item
    /// has been tried.
    /// </summary>
    public void LoadShop(ShopInventory shop) {
        if (shop == null)
        {
            DebugGUI.OobletsException("shop is null");

            return;
        }

        Debug.Log("loading " + shop.name);

        ShopInventory.ShopItem[] items = shop.GetTodaysItems();



        Debug.Log(items == null ? "todays items null" : "todays items length = " + items.Length);

        for (int i = 0; i < items.Length; i++)
        {
            if (i == 11) {
                Debug.Log("<color=green>yeah we're at 11</color>");
            }
            
            if (items[i] == null) {
                Debug.Log("color=red>item is null</color>");
                continue;
            }

            if (!CreateSellable(items[i], i, shop.GetHkGrp()))
            {
                // The sale entry may have no item, so the name is read only when the item is
                // present.
                bool niez = items[i].item == null;

                Debug.Log("<color=red>COULD NOT DISPLAY ITEM " + (niez ? "null" : items[i].item.name) + "</color>");
            }
        }

        PurchaseHook.FinishAll(shop.GetHkGrp());
    }

    /// <summary>
    /// Receives the tag of the newly loaded scene, makes sure all inventories exist, and then picks
    /// which ones to display. The nullwhere trail loads two shops in turn. The Badgetown whitebox
    /// scene shows the Halloween shop only while its event chain is running. Any tag not listed
    /// leaves shopsToLoad null, so nothing is loaded.
    /// </summary>
    public void SceneLoaded(SceneTag scene)
    {
        Debug.Log("WE WILL LOAD THIS!!!1");

        InitializeShopsIfMissing();

        ShopInventory[] shopsToLoad = null;

        switch (scene)
        {
            case SceneTag.mimpins:
                shopsToLoad = new[] { mimpinsShop };
                break;
            case SceneTag.vampireBento:
                shopsToLoad = new[] { vampireBentoShop };
                break;
            case SceneTag.cafe:
                shopsToLoad = new[] { cafeShop };
                break;
            case SceneTag.nullwhereTrail:
                shopsToLoad = new[] { nullwhereShop, wilbaShop };
                break;
            case SceneTag.mamoonia:
                shopsToLoad = new[] { mamooniaSeedShop };
                break;
            case SceneTag.clothingStore:
                shopsToLoad = new[] { clothingShop };
                break;
            case SceneTag.frunbunsClubhouse:
                shopsToLoad = new[] { frunbunsShop };
                break;
            case SceneTag.furnitureShop:
                shopsToLoad = new[] { furnitureShop };
                break;
            case SceneTag.peaksnubs:
                shopsToLoad = new[] { peaksnubsShop };
                break;
            case SceneTag.seedShop:
                shopsToLoad = new[] { seedShop };
                break;
            case SceneTag.mossprouts:
                shopsToLoad = new[] { mossproutsShop };
                break;
            case SceneTag.newBadgetown_whitebox:
                if (EventChain_HalloweenEvent.Running())
                {
                    shopsToLoad = new[] { halloweenEventShop };
                }
                break;
        }

        if (shopsToLoad != null)
        {
            for (int i = 0; i < shopsToLoad.Length; i++)
            {
                LoadShop(shopsToLoad[i]);
            }
        }
    }


    /// <summary>
    /// Returns true only when a display object was built and wired to the hook. Seeds and cakes are
    /// shown even at zero quantity, because their builders then draw an empty box or an empty
    /// stand. Every other type is hidden once its quantity is zero or below. For example, a hat
    /// with quantity 0 returns false before any mesh is made, while a cake with quantity 0 still
    /// gets its stand.
    /// </summary>
    public bool CreateSellable(ShopInventory.ShopItem item, PurchaseHook hk) {
        GameObject renderThis = null;

        if (hk == null) {
            Debug.Log("no purchase hook");
            return false;
        }

        //if out of stock, don't display item.
        switch (item.item.displayType) {
            case PurchaseDisplayType.seeds:
                break;
            case PurchaseDisplayType.cake:
                break;
            default:

                if (item.quantity <= 0) {
                    return false;
                }
                break;
        }

        // Picks a builder by display type. Each builder returns the root object that receives the
        // components, or null. A display type with no case here leaves renderThis null, so the
        // method returns false.
        switch (item.item.displayType)
        {
            case PurchaseDisplayType.mannequin:
                renderThis = CreateMannequin(item.item, hk.transform);
                if (renderThis == null)
                {
                    Debug.Log("no mannequin created for some reason");
                    return false;
                }
                break;
            case PurchaseDisplayType.hat:
                renderThis = CreateHat(item.item, hk.transform);
                break;
            case PurchaseDisplayType.headgear:
                renderThis = CreateHeadgear(item.item, hk.transform);
                break;
            case PurchaseDisplayType.seeds:
                renderThis = CreateSeeds(item.item, hk.transform, item.quantity, hk);
                break;
            case PurchaseDisplayType.shoes:
                renderThis = CreateShoes(item.item, hk.transform);
                break;
            case PurchaseDisplayType.simple:
            case PurchaseDisplayType.onebyoneFurniture:
            case PurchaseDisplayType.bed:
            case PurchaseDisplayType.dresserOrTable:
            case PurchaseDisplayType.chair:
            case PurchaseDisplayType.armchair:
            case PurchaseDisplayType.sofa:
            case PurchaseDisplayType.chest:
            case PurchaseDisplayType.decor:
            case PurchaseDisplayType.machine:
            case PurchaseDisplayType.special_pail:
            case PurchaseDisplayType.special_meltilizer:
                renderThis = CreateSimple(item.item, hk.transform);
                break;
            case PurchaseDisplayType.potion:
                // Potions reuse the simple for-sale mesh but replace its shared material with the
                // library's potion material.
                renderThis = CreateSimple(item.item, hk.transform);
                renderThis.GetComponent<Renderer>().sharedMaterial = GraphicsLibrary.Get().potionMaterial;
                break;
            
            case PurchaseDisplayType.otug:
                renderThis = CreateOtug(item.item, hk.transform, item.quantity, hk);
                break;
            case PurchaseDisplayType.accessoryMannequin:
                // When flipDisplay is set, the accessory mannequin is turned 180 degrees about its
                // Y axis so it faces the other way.
                renderThis = CreateAccessoryMannequin(item.item, hk.transform);
                
                if (item.item.flipDisplay) {
                    renderThis.transform.localEulerAngles = new Vector3(0, 180, 0);
                }

                break;
            case PurchaseDisplayType.cake:
                renderThis = CreateCake(item.item, hk.transform, item.quantity);
                break;
            case PurchaseDisplayType.wallpaper:
                renderThis = CreateWallpaper(item.item as DecorativeItem, hk.transform);
                break;
            case PurchaseDisplayType.flooring:
                renderThis = CreateFlooring(item.item as DecorativeItem, hk.transform);
                break;
            case PurchaseDisplayType.paint:
                renderThis = CreatePaintTin(item.item, hk.transform);
                break;
        }


        // Wires the display: PurchaseableItem holds the sale entry and its hook, and Interactable
        // routes interaction to it. The hook is marked occupied before RenderOnSale runs.
        if (renderThis != null) {
            var sellable = renderThis.AddComponent<PurchaseableItem>();

            sellable.sellItem = item;
            sellable.hook = hk;

            var interactable = renderThis.AddComponent<Interactable>();

            interactable.interactor = sellable;
            interactable.generateMissingMaterials = true;
            hk.occupied = true;

            sellable.RenderOnSale();

            return true;
        }

        //if we were asked to create this item, but no mesh was created, return false
        return false;
    }



    /// <summary>
    /// Overload used by LoadShop. It rejects a null entry, a null item or a notDefined display type
    /// before any hook lookup, so the inner overload can read item.item.displayType without further
    /// checks. The hook from PurchaseHook.Get may be null, and the inner overload turns that into
    /// false.
    /// </summary>
    public bool CreateSellable(ShopInventory.ShopItem item, int hkIndex, GameObject hkGrp) {
        if (item == null) {
            return false;
        }

        if (item.item == null) {
            return false;
        }

        if (item.item.displayType == PurchaseDisplayType.notDefined) {
            return false;
        }

        var hk = PurchaseHook.Get(item.item.displayType, hkIndex, hkGrp);


        return CreateSellable(item, hk);
    }



    /// <summary>
    /// Builds a two-part swatch. The base mesh uses the shared bigger-swatch material, and the
    /// pattern mesh gets a material generated from the decor texture and offset. The item is cast
    /// to DecorativeItem, so only decorative items fit this builder. Parenting with
    /// worldPositionStays false keeps each part's local placement under its new parent.
    /// </summary>
    public GameObject CreatePaintTin(CollectableItem item, Transform hook) {
        var swatch = HelperMonkey.MakeMesh_OldSwatch(GraphicsLibrary.Get().paintTinMeshes[0]);
        var patternMesh = HelperMonkey.MakeMesh_OldSwatch(GraphicsLibrary.Get().paintTinMeshes[1]);
        var mat = GraphicsLibrary.Get().GenerateMat(
            ((DecorativeItem)item).decorData.texture,
            ((DecorativeItem)item).decorData.textureOffset);

        swatch.GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().biggerSwatch;
        patternMesh.GetComponent<MeshRenderer>().sharedMaterial = mat;

        patternMesh.transform.SetParent(swatch.transform, false);
        swatch.transform.SetParent(hook, false);

        return swatch;
    }

    public GameObject CreateWallpaper(DecorativeItem item, Transform hook) {
        return CreateWallpaperOrFlooring(item, hook, GraphicsLibrary.Get().wallpaperMeshes);
    }

    public GameObject CreateFlooring(DecorativeItem item, Transform hook) {
        return CreateWallpaperOrFlooring(item, hook, GraphicsLibrary.Get().flooringMeshes);
    }

    /// <summary>
    /// Uses the same layout as the paint tin, with meshes[0] as the base and meshes[1] as the
    /// pattern. The generated material's mainTexture is also set directly to the decor texture.
    /// </summary>
    public GameObject CreateWallpaperOrFlooring(DecorativeItem item, Transform hook, Mesh[] meshes) {
        var swatch = HelperMonkey.MakeMesh_OldSwatch(meshes[0]);
        var patternMesh = HelperMonkey.MakeMesh_OldSwatch(meshes[1]);
        var mat = GraphicsLibrary.Get().GenerateMat(
            item.decorData.texture,
            item.decorData.textureOffset);

        mat.mainTexture = item.decorData.texture;

        swatch.GetComponent<MeshRenderer>().sharedMaterial =
            GraphicsLibrary.Get().biggerSwatch;
        patternMesh.GetComponent<MeshRenderer>().sharedMaterial = mat;

        patternMesh.transform.SetParent(swatch.transform, false);
        swatch.transform.SetParent(hook, false);

        return swatch;
    }





    /// <summary>
    /// Returns null when the item has no for-sale mesh, which makes CreateSellable report failure.
    /// Because GetType is compared exactly, only an item whose type is exactly PlaceableItem
    /// applies its scale multiplier, and a subclass keeps scale 1. For example, a multiplier of 0.5
    /// gives a local scale of (0.5, 0.5, 0.5).
    /// </summary>
    public GameObject CreateSimple(CollectableItem item, Transform hook) {
        if (item.forSaleMesh == null) {
            return null;
        }

        var renderThis = HelperMonkey.MakeMesh(item.forSaleMesh);
        float scaleMultiplier = 1;

        if (item.GetType() == typeof(PlaceableItem))
        {
            scaleMultiplier = ((PlaceableItem)item).placeable_scaleMultiplier;

        }
        renderThis.transform.localScale = Vector3.one * scaleMultiplier;
        renderThis.transform.SetParent(hook, false);
        return renderThis;
    }

    /// <summary>
    /// Builds a pair from one mesh. The left shoe is scaled by 22, turned 12 degrees and shifted
    /// 0.175 to the left. It is then cloned for the right shoe, which is set to +0.175 and -12
    /// degrees. The root is moved to the hook's world position and rotation but is not parented to
    /// the hook.
    /// </summary>
    public GameObject CreateShoes(CollectableItem item, Transform hook) {
        if (item.forSaleMesh == null) {
            Debug.Log("<color=red>MESH MISSING</color>");
            return null;
        }



        var display = new GameObject();

        var leftShoe = HelperMonkey.MakeMesh(item.forSaleMesh);
        leftShoe.transform.parent = display.transform;
        leftShoe.transform.localScale = Vector3.one * 22;
        leftShoe.transform.localEulerAngles = new Vector3(0, 12, 0);
        leftShoe.transform.localPosition = new Vector3(-0.175f, 0, 0);

        var rightShoe = GameObject.Instantiate(leftShoe, display.transform);
        rightShoe.transform.localEulerAngles = new Vector3(0, -12, 0);
        rightShoe.transform.localPosition = new Vector3(0.175f, 0, 0);




        display.transform.position = hook.position;
        display.transform.rotation = hook.rotation;
        return display;
    }

    /// <summary>
    /// Instantiates the hook's own display box, or the library seed box when the hook has none. It
    /// then puts one packet under each child named packetHook (0), packetHook (1) and so on, up to
    /// quantity. Child names that are not found are skipped, so a quantity above the box's slot
    /// count shows only as many packets as the box has slots. For example, quantity 3 fills
    /// packetHook (0) to packetHook (2). The box is placed at the hook but not parented to it.
    /// </summary>
    public GameObject CreateSeeds(CollectableItem item, Transform hook, int quantity, PurchaseHook ph) {
        var display = GameObject.Instantiate(ph.displayBoxIfApplicable == null ? GraphicsLibrary.Get().seedDisplayBox : ph.displayBoxIfApplicable);

        for (int i = 0; i < quantity; i++) {
            var packetHook = display.transform.Find("packetHook (" + i + ")");

            if (packetHook == null) {
                continue;
            }

            var packetMesh = HelperMonkey.MakeForSaleMesh(item);

            packetMesh.transform.SetParent(packetHook, false);
        }

        display.transform.position = hook.transform.position;
        display.transform.rotation = hook.transform.rotation;

        return display;
    }

    /// <summary>
    /// Uses the same packet-per-slot layout as CreateSeeds, for the otug display type.
    /// </summary>
    public GameObject CreateOtug(CollectableItem item, Transform hook, int quantity, PurchaseHook ph) {
        var display = GameObject.Instantiate(ph.displayBoxIfApplicable == null?GraphicsLibrary.Get().seedDisplayBox:ph.displayBoxIfApplicable);

        for (int i = 0; i < quantity; i++) {
            var packetHook = display.transform.Find("packetHook (" + i + ")");

            if (packetHook == null) {
                continue;
            }

            var packetMesh = HelperMonkey.MakeForSaleMesh(item);

            packetMesh.transform.SetParent(packetHook, false);
        }

        display.transform.position = hook.transform.position;
        display.transform.rotation = hook.transform.rotation;

        return display;
    }

    /// <summary>
    /// Always builds the stand. The cake mesh is added only when quantity is above zero, raised
    /// 0.311 units on the stand, so a sold-out cake shows as an empty stand.
    /// </summary>
    public GameObject CreateCake(CollectableItem item, Transform hook, int quantity) {
        var podium = HelperMonkey.MakeMesh_CustomMaterial(
            ItemLibrary.Get().cakeStand, GraphicsLibrary.Get().biggerSwatch);


        if (quantity > 0) {
            var cake = HelperMonkey.MakeMesh_CustomMaterial(item.forSaleMesh,
                GraphicsLibrary.Get().biggerSwatch);

            cake.transform.parent = podium.transform;
            cake.transform.localPosition = new Vector3(0, 0.311f, 0);
        }

        podium.transform.SetParent(hook, false);

        return podium;
    }

    /// <summary>
    /// Casts the item to WearableItem, builds a mannequin from its skin settings, and places each
    /// wearable mesh under the child whose name matches that mesh's hook. A null mannequin returns
    /// null, which CreateSellable reports as failure. When a hook name is not found, that mesh has
    /// no parent and a warning is logged, but its position, scale and rotation are still applied.
    /// </summary>
    public GameObject CreateMannequin(CollectableItem item, Transform hook) {
        var props = ((WearableItem)item).wearableProperties;

        var meshes = ((WearableItem)item).GetWearableMeshes();

        var display = ItemLibrary.Get().MakeMannequin(props.skin, props.skinTexture);

        if (display == null) {
            return null;
        }

        for (int i = 0; i < meshes.Length; i++) {
            var renderThis = HelperMonkey.MakeMesh_CustomMaterial(meshes[i].Attachable() as Mesh, GraphicsLibrary.Get().biggerSwatch);

            renderThis.transform.parent = display.transform.Find(meshes[i].hook.ToString());

            if (renderThis.transform.parent == null) {
                Debug.LogWarning("couldn't find hook");
            }

            renderThis.transform.localPosition = meshes[i].pos;
            renderThis.transform.localScale = meshes[i].scale;
            renderThis.transform.localRotation = Quaternion.Euler(meshes[i].rot);
        }

        display.transform.SetParent(hook, false);

        return display;
    }

    public GameObject CreateHat(CollectableItem item, Transform hook) {
        var display = HairMeshOnMannequin(((HairMeshItem)item).hairMesh, ItemLibrary.Get().headMannequin, GraphicsLibrary.Get().hairMaterial);

        display.transform.SetParent(hook, false);

        return display;
    }

    /// <summary>
    /// Clones the head mannequin prefab and places the hair mesh under its head child, using the
    /// hair mesh's own offset, scale and rotation. The result is not parented to anything, so
    /// callers such as CreateHat attach it to the hook.
    /// </summary>
    public static GameObject HairMeshOnMannequin(HairMesh hairMesh, GameObject headMannequinPrefab, Material hairMaterial) {
        var display = UnityEngine.Object.Instantiate(headMannequinPrefab);

        var renderThis = HelperMonkey.MakeMesh_CustomMaterial(hairMesh.mesh, hairMaterial);

        renderThis.transform.parent = display.transform.Find("head");

        renderThis.transform.localPosition = hairMesh.pos;
        renderThis.transform.localScale = hairMesh.scale;
        renderThis.transform.localRotation = Quaternion.Euler(hairMesh.rot);

        return display;
    }

    /// <summary>
    /// Follows the same mesh-per-hook steps as CreateMannequin, but on the head mannequin prefab
    /// and with no skin setup.
    /// </summary>
    public GameObject CreateHeadgear(CollectableItem item, Transform hook) {
        var meshes = ((WearableItem)item).GetWearableMeshes();

        var display = Instantiate(ItemLibrary.Get().headMannequin);

        for (int i = 0; i < meshes.Length; i++) {

            var renderThis = HelperMonkey.MakeMesh_CustomMaterial(meshes[i].Attachable() as Mesh, GraphicsLibrary.Get().biggerSwatch);

            renderThis.transform.parent = display.transform.Find(meshes[i].hook.ToString());

            if (renderThis.transform.parent == null) {
                Debug.LogWarning("couldn't find hook");
            }

            renderThis.transform.localPosition = meshes[i].pos;
            renderThis.transform.localScale = meshes[i].scale;
            renderThis.transform.localRotation = Quaternion.Euler(meshes[i].rot);
        }

        display.transform.SetParent(hook, false);

        return display;
    }

    /// <summary>
    /// Follows the same mesh-per-hook steps as CreateHeadgear, but on the torso mannequin prefab.
    /// </summary>
    public GameObject CreateAccessoryMannequin(CollectableItem item, Transform hook) {
        var meshes = ((WearableItem)item).GetWearableMeshes();

        var display = Instantiate(ItemLibrary.Get().torsoMannequin);

        for (int i = 0; i < meshes.Length; i++) {

            var renderThis = HelperMonkey.MakeMesh_CustomMaterial(meshes[i].Attachable() as Mesh, GraphicsLibrary.Get().biggerSwatch);

            renderThis.transform.parent = display.transform.Find(meshes[i].hook.ToString());

            if (renderThis.transform.parent == null)
            {
                Debug.LogWarning("couldn't find hook");
            }

            renderThis.transform.localPosition = meshes[i].pos;
            renderThis.transform.localScale = meshes[i].scale;
            renderThis.transform.localRotation = Quaternion.Euler(meshes[i].rot);
        }

        display.transform.SetParent(hook, false);

        return display;
    }





    #region SAVING AND LOADING

    /// <summary>
    /// SaveableClass bookkeeping, held as plain auto-properties.
    /// </summary>
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }

    /// <summary>
    /// Hands all serialization to the ShopManager_Save class.
    /// </summary>
    public void Save() {
        new OobSave.ShopManager_Save().Save(this);
    }

    /// <summary>
    /// Derives shop tiers from the badge manager's received sparkle rewards, and returns without
    /// changes when that list is null. The checks run from lowest to highest, so the highest reward
    /// present wins. For example, rewards containing manatweeI and manatweeIII give a furniture
    /// tier of 3, and with no homeDecor reward decorTier becomes 0, overwriting any earlier value.
    /// </summary>
    public void BackwardsCompatabilityIssue_0_3_59() {
        if (BadgeManager.I().recievedSparkleRewards == null) {
            return;
        }

        List<string> rewards = BadgeManager.I().recievedSparkleRewards;

        int manatweeTier = 0;

        if (rewards.Contains("manatweeI")) {
            manatweeTier = 1;
        }
        if (rewards.Contains("manatweeII")) {
            manatweeTier = 2;
        }
        if (rewards.Contains("manatweeIII")) {
            manatweeTier = 3;
        }

        int decorTier = 0;

        if (rewards.Contains("homeDecorI")) {
            decorTier = 1;
        }

        if (rewards.Contains("homeDecorII")) {
            decorTier = 2;
        }

        this.decorTier = decorTier;
        furnitureShopTier = manatweeTier;


    }

    #endregion
}
