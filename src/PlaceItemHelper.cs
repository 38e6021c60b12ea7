/*
 * Runs a furniture editing session in three modes: selecting, moving and placing placeable items
 * on a half-unit grid. The mode field decides what Update does each frame. Each Enter*Mode method
 * clears the old cursors with DestroyAllCursors, builds new ones with MakeCursor, and then calls
 * InitializeStuff, which points the camera at SceneData, hides the player and ooblet children, and
 * switches the game state. In place and move modes, unSnappedCursor follows the mouse raycast or
 * half-unit steps, and rootPoint is its snapped copy. Refresh and Calc turn the item footprint
 * into tile positions, test each tile against TileManager, and recolor the ghost mesh and tile
 * markers. WorldItemManager.nextPlacedItemRotation is shared between snapping, tile calculation
 * and placement, and Donezo ends the session by destroying the helper object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaceItemHelper : MonoBehaviour
{
    //Singleton
    public static PlaceItemHelper instance;
    /// <summary>
    /// Returns the shared instance, searching the scene first and otherwise creating a GameObject
    /// named after the type. Only a newly created instance runs SingletonBehaviour; one found in
    /// the scene does not.
    /// </summary>
    public static PlaceItemHelper I()
    {
        if (!instance)
        {
            instance = GameObject.FindObjectOfType<PlaceItemHelper>();
        }

        if (!instance)
        {
            instance = new GameObject().AddComponent<PlaceItemHelper>();
            instance.gameObject.name = instance.GetType().ToString();
            instance.SingletonBehaviour();
        }
        return instance;
    }

    /// <summary>
    /// Marks the object to survive scene loads, then destroys it if the scene holds any count of
    /// PlaceItemHelper other than exactly one. Unity defers Destroy to the end of the frame, so the
    /// caller still gets the reference this frame.
    /// </summary>
    private void SingletonBehaviour()
    {
        DontDestroyOnLoad(gameObject);

        int foundCount = FindObjectsOfType<PlaceItemHelper>().Length;

        if (foundCount != 1)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Inventory cell being placed from in place mode; each successful placement consumes one from
    /// it.
    /// </summary>
    public InventoryCell itm;
    /// <summary>
    /// Preview of placeItem's mesh; Update moves it toward rootPoint and Calc swaps its material
    /// between yes and no.
    /// </summary>
    private GameObject ghostMesh;
    private ItemLibrary.ItemFootprintData footprintData;
    /// <summary>
    /// Position and rotation that Calc last evaluated; Update compares against them to decide
    /// whether to Refresh.
    /// </summary>
    private Vector3 lastCheckedPosition;
    private int lastCheckedOrientation;
    /// <summary>
    /// World positions of the footprint sub-tiles from the last Calc; placementTiles holds one
    /// marker per entry.
    /// </summary>
    public Vector3[] tiles;
    /// <summary>
    /// Result of the last Calc; Update only accepts a confirm press while this is true.
    /// </summary>
    public bool canPlace;
    /// <summary>
    /// Where the item picked up in select mode came from; cancelling a move puts it back there with
    /// this rotation.
    /// </summary>
    private Vector3 moveMode_sourcePosition;
    private int moveMode_sourceRotation;

    public bool ItemIsSelected()
    {
        return placeItem != null;
    }
    /// <summary>
    /// Item being placed or moved; EnterSelectMode clears it, and ItemIsSelected reports whether it
    /// is set.
    /// </summary>
    private PlaceableItem placeItem;
    /// <summary>
    /// Snapped cursor. In place and move modes it is an empty object whose rotation is the ghost's
    /// target; in select mode it is the delete cursor mesh.
    /// </summary>
    private Transform rootPoint;

    /// <summary>
    /// Free, unsnapped cursor position. DestroyAllCursors leaves it alone, so its position carries
    /// over between modes.
    /// </summary>
    public Transform unSnappedCursor;

    public float posLerpSpeed = 15f;
    public float rotLerpSpeed = 12f;

    public PlaceItemHelper.EditMode mode;

    internal bool selectMode { get { return mode == PlaceItemHelper.EditMode.select; } }

    /// <summary>
    /// Select-mode highlight; it is moved far off-screen when nothing is under the cursor, and
    /// CursorDidMove treats its transform as a RectTransform.
    /// </summary>
    public GameObject selectionHighlight;
    [NonSerialized]
    public TileStuff.TileObject_Furniture selectionCandidate;
    private RaycastHit hit;

    /// <summary>
    /// Pixel margin along each screen edge in which the mouse scrolls SceneData.
    /// </summary>
    public const float screenPadding = 100;

    /// <summary>
    /// When true, CanIPlaceOnThisTile also allows farm tiles.
    /// </summary>
    public static bool placingRocksAndStuff = false;

    /// <summary>
    /// The cell's template is cast to PlaceableItem and dereferenced right away, so it must be one.
    /// The footprint is read before MakeCursor so that the first snap uses the item's size.
    /// </summary>
    public void EnterPlacementMode(InventoryCell itemIWannaPlace)
    {
        DestroyAllCursors();
        this.mode = EditMode.place;
        this.itm = itemIWannaPlace;
        placeItem = itm.template as PlaceableItem;
        footprintData = ItemLibrary.Get().GetFootprint(placeItem.size_n);
        MakeCursor();

        if(selectionHighlight != null)
        {
            Destroy(selectionHighlight );

        }

        InitializeStuff();
    }
    /// <summary>
    /// Works like EnterPlacementMode but uses no inventory cell. SelectMode_Update calls it after
    /// the furniture has been taken off its tiles.
    /// </summary>
    private void EnterMoveMode(PlaceableItem pi)
    {
        DestroyAllCursors();
        this.mode = EditMode.move;
        placeItem = pi;
        footprintData = ItemLibrary.Get().GetFootprint(placeItem.size_n);
        MakeCursor();
        if (selectionHighlight != null)
        {
            Destroy(selectionHighlight);

        }
        InitializeStuff();
    }
    /// <summary>
    /// footprintData is cleared before MakeCursor, so the snap uses the default 2x2 size. The
    /// GetPanel result is not kept; Donezo closes the same panel type with
    /// UI_DecorModeTooltips.Close.
    /// </summary>
    public void EnterSelectMode()
    {
        DestroyAllCursors();
        this.footprintData = null;
        this.mode = EditMode.select;
        MakeCursor();
        this.itm = null;
        this.placeItem = null;

        InitializeStuff();
        UIManager.I().GetPanel<UI_DecorModeTooltips>();
    }

    /// <summary>
    /// Refresh runs first so the ghost and tiles exist; in select mode Refresh returns at once. The
    /// camera state depends on whether the scene is the player house. The player's renderers are
    /// toggled only while visible, so a repeated entry does not show the player again.
    /// </summary>
    private void InitializeStuff()
    {
        Refresh();

        CameraLerp.instance.SwitchState(GameManager.I().WhatSceneAreWeIn() == SceneTag.playerHouse ? "placement_minus90" : "placement");
        CameraLerp.instance.ChangeTarget(SceneData.instance.transform, false);
        if (!Player.instance.invisible) Player.instance.ToggleRenderers();

        Ooblets(false);

       
        GameManager.I().TransitionState(GameManager.GameState.furniturePlacement);
    }

    /// <summary>
    /// Sets the active state of every direct child of each OobletController in the scene; the
    /// controller objects themselves are left untouched.
    /// </summary>
    private static void Ooblets(bool on)
    {
        OobletController[] o = GameObject.FindObjectsOfType<OobletController>();
        for (int i = 0; i < o.Length; i++)
        {
            for (int j = 0; j < o[i].transform.childCount; j++)
            {
                o[i].transform.GetChild(j).gameObject.SetActive(on);
            }
        }
    }

    /// <summary>
    /// Rebuilds rootPoint and the select highlight. If unSnappedCursor is missing, it starts at the
    /// player's snapped position plus 0.1 on x and z. Moving SceneData to rootPoint moves the
    /// camera target that InitializeStuff set.
    /// </summary>
    private void MakeCursor()
    {
        

        if (this.rootPoint != null)
        {
            Destroy(rootPoint.gameObject);
            rootPoint = null;
        }

        if(this.selectionHighlight != null)
        {
            Destroy(this.selectionHighlight.gameObject);
            selectionHighlight = null;
        }

        if (this.unSnappedCursor == null)
        {
            unSnappedCursor = (new GameObject("unSnappedCursor")).transform;
            unSnappedCursor.position = SnappedPosition(Player.instance.transform.position)  + new Vector3(0.1f, 0, 0.1f);
        }

        if (!this.selectMode)
        {
            this.rootPoint = (new GameObject("rootPoint")).transform;
        }
        else
        {
            // Spawned far below the scene so it stays out of view until CursorDidMove places it.
            selectionHighlight = GameObject.Instantiate(GraphicsLibrary.Get().deleteHighlight, new Vector3(-1000,-1000,-1000), Quaternion.identity);

            this.rootPoint = HelperMonkey.MakeMesh_CustomMaterial(GraphicsLibrary.Get().deleteCursor, GraphicsLibrary.Get().unlitSwatch).transform;
            CursorDidMove();
        }

        if (this.rootPoint != null && this.unSnappedCursor != null)
        {
            this.rootPoint.position = SnappedPosition(this.unSnappedCursor.position);
            SceneData.instance.transform.position = this.rootPoint.position;
        }
    }

    /// <summary>
    /// Only acts in select mode. It finds furniture on the tile under rootPoint, treating anything
    /// CheckNull flags as nothing. The highlight size is half the footprint plus 0.25, so a 4x2
    /// footprint gives 2.25 by 1.25. The rotation turns rot quarter turns about Y, then 90 degrees
    /// about X so the highlight lies flat.
    /// </summary>
    void CursorDidMove()
    {
        if (mode != EditMode.select)
        {
            return;
        }

        selectionCandidate = this.FurnAtPosition(rootPoint.position);
        if (TileStuff.TileObject_Furniture.CheckNull(selectionCandidate))
        {
            selectionCandidate = null;
        }
        if (selectionCandidate != null)
        {
            Vector3 w = ItemLibrary.Get().GetFootprint(selectionCandidate.item.size_n).footprintSize;

            RectTransform rt = (RectTransform)selectionHighlight.transform;
            rt.sizeDelta = new Vector2(w.x, w.z) * 0.5f + new Vector2(0.25f,0.25f);
            rt.position = this.selectionCandidate.interactor.transform.position;
            rt.transform.rotation = Quaternion.Euler(new Vector3(0, selectionCandidate.rot * 90, 0)) * Quaternion.Euler(90,0,0);
        }
        else
        {
            this.selectionHighlight.transform.position = new Vector3(1000, 1000, 1000);
        }
    }

    /// <summary>
    /// With the mouse moving, the cursor jumps to the raycast hit; HitPos returns y = -100 on a
    /// miss, so the check against -50 ignores misses. Direction inputs step 0.5 units turned by the
    /// camera yaw.
    /// </summary>
    void MoveCursor()
    {
        bool change = false;
        if (InputController.I().UsingMouse() && InputController.I().mouseIsMoving)
        {
            Vector3 hitPosition = HitPos();
            if (hitPosition.y > -50)
            {
                unSnappedCursor.position = hitPosition;
                change = true;
            }
        }

        if (RepeatInput.I().left.now)
        {
            // At a camera yaw of 90, Left (-0.5, 0, 0) becomes (0, 0, 0.5).
            unSnappedCursor.position += Quaternion.Euler(0, CameraLerp.instance.transform.eulerAngles.y, 0) * Left();
            rootPoint.position = this.SnappedPosition(unSnappedCursor.position);
            change = true;
        }
        if (RepeatInput.I().right.now)
        {
            unSnappedCursor.position += Quaternion.Euler(0, CameraLerp.instance.transform.eulerAngles.y, 0) * Right();
            rootPoint.position = this.SnappedPosition(unSnappedCursor.position);
            change = true;
        }
        if (RepeatInput.I().up.now)
        {
            unSnappedCursor.position += Quaternion.Euler(0, CameraLerp.instance.transform.eulerAngles.y, 0) * Forward();
            rootPoint.position = this.SnappedPosition(unSnappedCursor.position);
            change = true;
        }
        if (RepeatInput.I().down.now)
        {
            unSnappedCursor.position += Quaternion.Euler(0, CameraLerp.instance.transform.eulerAngles.y, 0) * Back();
            rootPoint.position = this.SnappedPosition(unSnappedCursor.position);
            change = true;
        }

        // Snaps again every frame even with no input, because the footprint or rotation may have
        // changed the snap.
        rootPoint.position = SnappedPosition(unSnappedCursor.position);

        if (change) { CursorDidMove(); }
    }

    LayerMask RaycastMask()
    {
       
        return ItemLibrary.Get().furnitureRaycastMask;
    }
    /// <summary>
    /// Casts a ray from the main camera through the mouse for up to 1000 units against the
    /// furniture mask and stores the result in hit. A miss returns (-100, -100, -100).
    /// </summary>
    Vector3 HitPos()
    {

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000, RaycastMask()))
        {
            return hit.point;
        }

        return new Vector3(-100, -100, -100);
    }

    /// <summary>
    /// Steps are 0.5 units, the same spacing as the grid in SnappedPosition.
    /// </summary>
    Vector3 Left()
    {
        return Vector3.left * 0.5f;
    }
    Vector3 Right()
    {
        return Vector3.right * 0.5f;
    }
    Vector3 Forward()
    {
        return Vector3.forward * 0.5f;
    }
    Vector3 Back()
    {
        return Vector3.back * 0.5f;
    }

    /// <summary>
    /// Returns null when the current scene has no tile at pos or the tile's status is not
    /// furniture.
    /// </summary>
    private TileStuff.TileObject_Furniture FurnAtPosition(Vector3 pos)
    {
        TileStuff.TileData tile = TileStuff.TileManager.I().FindTile(GameManager.I().WhatSceneAreWeIn(), pos);
        if (tile == null) return null;

        if (tile.status == TileStuff.TileStatus.furniture)
        {
            return tile.FurnitureData();
        }

        return null;
    }


    /// <summary>
    /// The grid is created lazily and set at whole-unit x and z, while rootPoint sits on half
    /// units. Confirm or left click picks up empty furniture; the secondary button deletes it. A
    /// container with contents refuses both and shows an error tip.
    /// </summary>
    private void SelectMode_Update()
    {
        if(grid == null)
        {
            grid = GameObject.Instantiate(GraphicsLibrary.Get().placementTileGrid_smaller, Vector3.zero, Quaternion.identity);
        }

        grid.transform.position = new Vector3(Mathf.Round(rootPoint.position.x), rootPoint.position.y, Mathf.Round(rootPoint.position.z));

        if (InputController.I().ConfirmButton() || InputController.I().LeftClickDown())
        {
            TileStuff.TileObject_Furniture theFurniture = FurnAtPosition(rootPoint.position);
            if (theFurniture != null)
            {
                if (!theFurniture.HasContents())
                {
                    // Carries the furniture's rotation into the shared rotation, so the move
                    // starts at the same orientation.
                    WorldItemManager.I().nextPlacedItemRotation = theFurniture.rot;
                    moveMode_sourceRotation = theFurniture.rot;
                    moveMode_sourcePosition = theFurniture.position;
                    placeItem = theFurniture.item;
                    // Pickup passes false to Remove, while deletion below passes true.
                    theFurniture.Remove(false);
                    EnterMoveMode(placeItem);
                }
                else
                {
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("container has items in it!");
                }

               
            }
        }
        else if (InputController.I().SecondaryBtn_UI())
        {
            TileStuff.TileObject_Furniture theFurniture = FurnAtPosition(rootPoint.position);
            if (theFurniture != null)
            {
                if (!theFurniture.HasContents())
                {
                    theFurniture.Remove(true);
                    this.selectionCandidate = null;
                }
                else
                {
                    UIManager.I().GetPanel<UI_ErrorTip>().Init("container has items in it!");
                }
            }
        }


    }

    /// <summary>
    /// Order each frame: edge scroll or camera follow, stop if there is no rootPoint, move the
    /// cursor, then cancel, select handling, placement confirm, and finally recheck and animate the
    /// ghost.
    /// </summary>
    void Update()
    {
        if (mode == EditMode.done)
        {
            return;
        }

        if(unSnappedCursor != null)
        {
            // With the mouse awake, the screen edges move SceneData 5 units per second: right edge
            // +Z, left -Z, bottom +X, top -X. Otherwise SceneData follows the unsnapped cursor.
            if(!InputController.I().mouseIsSleeping && InputController.I().UsingMouse())
            {
                if (Input.mousePosition.x > Screen.width - screenPadding)
                {
                    SceneData.instance.transform.position += Vector3.forward * Time.deltaTime * 5;
                }
                if (Input.mousePosition.x < screenPadding)
                {
                    SceneData.instance.transform.position += Vector3.back * Time.deltaTime * 5;
                }
                if (Input.mousePosition.y < screenPadding)
                {
                    SceneData.instance.transform.position += Vector3.right * Time.deltaTime * 5;
                }
                if (Input.mousePosition.y > Screen.height - screenPadding)
                {
                    SceneData.instance.transform.position += Vector3.left * Time.deltaTime * 5;
                }
            }
            else
            {
                SceneData.instance.transform.position = unSnappedCursor.transform.position;
            }
        }

        if (rootPoint == null)
        {
            return;
        }

        
        MoveCursor();

        // Cancel comes from the cancel button, the Q key or the left trigger. In move mode the
        // item must go back to its source first; if that fails, the session stays in move mode.
        // Place mode reopens the furniture editor before ending.
        if (InputController.I().CancelBtn() ||  Input.GetKeyDown(KeyCode.Q)  || InputController.I().LeftTrigger())
        {
            if (this.mode == EditMode.move &&  !TileStuff.TileManager.I().PlaceItem_New(placeItem, moveMode_sourcePosition, moveMode_sourceRotation % 4, GameManager.I().WhatSceneAreWeIn()))
            {
                return;
            }

            if (this.mode == EditMode.place)
            {
                UIManager.I().GetPanel<UI_NewFurnitureEditor>().Init(false);
            }

            Donezo();
            return;
        }
        else if(mode == PlaceItemHelper.EditMode.select)
        {
            SelectMode_Update();
            return;
        }
        else
        {
            // Confirm works only while canPlace is true. A failed PlaceItem_New leaves everything
            // unchanged. Place mode consumes one item and logs a statistic, then either ends when
            // the cell is empty or refreshes to place another. Move mode returns to select.
            if (this.placeItem != null)
            {
                if (canPlace)
                {
                    if (InputController.I().ConfirmButton() || InputController.I().LeftClickDown())
                    {
                        if (!TileStuff.TileManager.I().PlaceItem_New(placeItem, rootPoint.position, WorldItemManager.I().nextPlacedItemRotation % 4, GameManager.I().WhatSceneAreWeIn()))
                        {
                            return;
                        }


                        if (mode == EditMode.place)
                        {
                            itm.ConsumeOne();
                            Stats.Statistics.I().LogAction(Stats.ActionType.placedFurniture);
                            if (itm.IsEmpty())
                            {
                                Donezo();
                                return;
                            }
                            else
                            {
                                Refresh();
                            }
                        }

                        if (mode == EditMode.move)
                        {
                            EnterSelectMode();
                        }
                        return;
                    }
                }
            }
        }

     


        // The rotation can also change outside this class through WorldItemManager, so it is
        // compared as well as the position.
        if (this.rootPoint.position != lastCheckedPosition || WorldItemManager.I().nextPlacedItemRotation != lastCheckedOrientation)
        {
            Refresh();
        }

        // Lerp factor deltaTime * 15 at 60 fps is 0.25, so the ghost closes about a quarter of the
        // remaining gap each frame. This is skipped while the player has an interaction.
        if (this.ghostMesh != null && rootPoint != null)
        {
            if (!Player.instance.HasInteraction())
            {
                ghostMesh.transform.position = Vector3.Lerp(ghostMesh.transform.position ,rootPoint.position, Time.deltaTime * posLerpSpeed);
                ghostMesh.transform.rotation = Quaternion.Lerp(ghostMesh.transform.rotation, rootPoint.rotation, Time.deltaTime * rotLerpSpeed);
                grid.transform.position = new Vector3(Mathf.Round(rootPoint.position.x), rootPoint.position.y, Mathf.Round(rootPoint.position.z));
                Tiles();
            }
        }
    }

    /// <summary>
    /// Works only in the player house, and only when SystemToggle.CanDecorate allows it; I()
    /// creates the helper if none exists.
    /// </summary>
    public static void TryEdit()
    {
        if (GameManager.I().WhatSceneAreWeIn() != SceneTag.playerHouse)  return; 
     
        if (SystemToggle.CanDecorate())
        {
            I().EnterSelectMode();
        }
        else
        {
            UIManager.I().GetPanel<UI_ErrorTip>().Init("You need to fix up your house first!");
        }
    }

    #region TILES

    /// <summary>
    /// Copies the tile positions onto the markers, skipping any frame where the counts differ.
    /// </summary>
    void Tiles()
    {
        if(placementTiles == null) { return; }
        if(placementTiles.Length != tiles.Length) { return; }

        for (int i = 0; i < placementTiles.Length; i++)
        {
            placementTiles[i].transform.position = tiles[i];
        }
    }

    /// <summary>
    /// Wall-layer items take their rotation from the tile's furniture_wallTile, unless there is no
    /// tile or it is -1, and write it back into the shared rotation so snapping and placement use
    /// it. Tiles and canPlace come from rotation % 4. Markers turn blue or red to match the ghost.
    /// </summary>
    public void Calc()
    {
        int desiredOrientation = WorldItemManager.I().nextPlacedItemRotation;
        if (placeItem.layer == PlaceableItem.PlaceableLayer.wall)
        {
            TileStuff.TileData d = TileStuff.TileManager.I().FindTile(GameManager.I().WhatSceneAreWeIn(), rootPoint.position);
            int w = (d == null ? -1 : d.furniture_wallTile);
            WorldItemManager.I().nextPlacedItemRotation = desiredOrientation = (w == -1 ? desiredOrientation : w);
        }

        Vector3 thisPos = rootPoint.position;

        rootPoint.transform.rotation = Quaternion.Euler(0,desiredOrientation *90,0);

        tiles = GetTilePositions_New(footprintData, WorldItemManager.I().nextPlacedItemRotation % 4, rootPoint.position);
        canPlace = CanThisBePlaced(tiles, GameManager.I().WhatSceneAreWeIn(), placeItem.layer);

        this.DisplayTiles();

        lastCheckedPosition = thisPos;
        lastCheckedOrientation = desiredOrientation;

        // Without a ghost, neither the ghost nor the markers get a material here, so on the first
        // Refresh the markers stay yellow until the next Calc.
        if (ghostMesh == null)
        {
            return;
        }

        Material tileMaterial = null;
        if (canPlace)
        {
            ghostMesh.GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().ghostMaterial_yes;
            tileMaterial = GraphicsLibrary.Get().blueMaterial;
        }
        else
        {
            ghostMesh.GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().ghostMaterial_no;
            tileMaterial = GraphicsLibrary.Get().redMaterial;
        }
        for (int i = 0; i < placementTiles.Length; i++)
        {
            placementTiles[i].GetComponent<MeshRenderer>().sharedMaterial = tileMaterial;
        }

    }

    /// <summary>
    /// Rules are checked in order: no tile fails; a wall item needs a wall tile; farm tiles fail
    /// unless placingRocksAndStuff is set; buildable tiles pass without a sub-tile check; anything
    /// else passes only if the sub-tile is free for that layer.
    /// </summary>
    public static bool CanIPlaceOnThisTile(Vector3 tile, SceneTag scene, PlaceableItem.PlaceableLayer layer)
    {
        TileStuff.TileData tileData = TileStuff.TileManager.I().FindTile(scene , tile);

        if (tileData == null) return false;
        if (tileData.furniture_wallTile == -1 && layer == PlaceableItem.PlaceableLayer.wall) return false;

        if (tileData.status == TileStuff.TileStatus.farm && !placingRocksAndStuff) return false;

        if (tileData.status == TileStuff.TileStatus.buildable) return true;

        return !tileData.SubTileIsOcc(tile, layer);
    }

    /// <summary>
    /// Relative x runs along right and relative y along forward. Rot 0 is forward +Z and right +X;
    /// rot 1 is forward +X and right -Z. For example, offset (0.5, 0) at rot 1 adds (0, 0, -0.5).
    /// Any other rot value uses the rot 0 axes.
    /// </summary>
    public static Vector3[] GetTilePositions_New(ItemLibrary.ItemFootprintData fp, int rot, Vector3 position)
    {
        Vector3 forward = Vector3.forward;
        Vector3 right = Vector3.right;
        if(rot == 3) { forward = Vector3.left; right = Vector3.forward; }
        if(rot == 2) { forward = Vector3.back; right = Vector3.left; }
        if(rot == 1) { forward = Vector3.right; right = Vector3.back; }

        Vector3[] ret = new Vector3[fp.relativeTilePositions.Length];

        for (int i = 0; i < ret.Length; i++)
        {
            ret[i] = position + forward * fp.relativeTilePositions[i].y + right * fp.relativeTilePositions[i].x;
        }

        return ret;
    }

    /// <summary>
    /// Runs the same footprint test for any item, rotation and position without changing this
    /// helper's state.
    /// </summary>
    public static bool CanIPlaceThisObjectAtRootPoint(PlaceableItem item, int rot, SceneTag scene, Vector3 position)
    {
        ItemLibrary.ItemFootprintData d = ItemLibrary.Get().GetFootprint(item.size_n);
        Vector3[] t = GetTilePositions_New(d, rot, position);

        return CanThisBePlaced(t, scene, item.layer);
    }

    /// <summary>
    /// Stops at the first failing tile; an empty array counts as placeable.
    /// </summary>
    static bool CanThisBePlaced(Vector3[] here, SceneTag scene, PlaceableItem.PlaceableLayer layer)
    {
        for (int i = 0; i < here.Length; i++)
        {
            if (!CanIPlaceOnThisTile(here[i], scene, layer))
            {
                return false;
            }
        }
        return true;
    }

    #endregion TILES

    /// <summary>
    /// Undoes InitializeStuff: normal game state, default camera aimed at the player, the player
    /// shown again if hidden, and ooblet children reactivated.
    /// </summary>
    public static void ReturnToNormalState()
    {
        GameManager.I().TransitionState(GameManager.GameState.normal);
        CameraLerp.instance.DefaultState();
        CameraLerp.instance.ChangeTargetToPlayer();
        if (Player.instance.invisible) Player.instance.ToggleRenderers();

        Ooblets(true);
    }

    /// <summary>
    /// Sets mode to done first so Update and Refresh stop. It then destroys this helper's own
    /// object, so the next I() call builds a new one.
    /// </summary>
    public void Donezo()
    {
        this.mode = EditMode.done;
        ReturnToNormalState();
        UI_DecorModeTooltips.Close();
        placeItem = null;
        itm = null;
        DestroyAllCursors();
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Does nothing in select or done mode. It ends the session if the place cell is empty or there
    /// is no item. Otherwise it recalculates, creates the ghost and grid if missing, and swaps in
    /// the item's mesh when it differs, placing the ghost at rootPoint instead of lerping it.
    /// </summary>
    public void Refresh()
    {

        if(mode == EditMode.select)
        {
            return;
        }

        if(mode == EditMode.done)
        {
            return;
        }

        if (this.mode == EditMode.place && itm.IsEmpty())
        {
            Donezo();
            return;
        }
        if (this.placeItem == null)
        {
            Donezo();
            return;
        }
        footprintData = ItemLibrary.Get().GetFootprint(placeItem.size_n);
        this.Calc();

        if (this.ghostMesh == null)
        {
            this.ghostMesh = HelperMonkey.MakeMesh_CustomMaterial(placeItem.mesh, canPlace ? GraphicsLibrary.Get().ghostMaterial_yes : GraphicsLibrary.Get().ghostMaterial_no);
            ghostMesh.transform.position = rootPoint.position;
            ghostMesh.transform.rotation = rootPoint.rotation;

            if(this.grid == null)
            {
                grid = GameObject.Instantiate(GraphicsLibrary.Get().placementTileGrid_smaller,  ghostMesh.transform.position, Quaternion.identity);
            }
        }

        if (ghostMesh.GetComponent<MeshFilter>().sharedMesh != placeItem.mesh)
        {
            ghostMesh.GetComponent<MeshFilter>().sharedMesh = placeItem.mesh;
            ghostMesh.transform.position = rootPoint.position;
            ghostMesh.transform.rotation = rootPoint.rotation;
        }
    }

    /// <summary>
    /// Returns the player's transform.
    /// </summary>
    public Transform PT()
    {
        return Player.instance.transform;
    }

    /// <summary>
    /// Shows debug boxes in a 200x200 area 250 pixels in from the bottom-right corner: the
    /// unsnapped position, the snapped position and the footprint size, each to two decimals.
    /// </summary>
    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width - 250, Screen.height - 250, 200, 200));
        if (this.unSnappedCursor != null)
        {
            GUILayout.Box(unSnappedCursor.position.ToString("F2"), new GUILayoutOption[0]);
        }
        if (this.rootPoint != null)
        {
            GUILayout.Box(rootPoint.position.ToString("F2"), new GUILayoutOption[0]);
        }
        if (this.footprintData != null)
        {
            GUILayout.Box(this.footprintData.footprintSize.ToString("F2"), new GUILayoutOption[0]);
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Snaps x and z to a half-unit grid. Any axis whose footprint size is odd is shifted by 0.25,
    /// and x and z sizes swap on odd rotations. Without a footprint the size defaults to 2x2.
    /// Example: footprint 3x2 at rotation 0 with x = 1.4 gives (1.15 * 2 = 2.3, rounded to 2) / 2 +
    /// 0.25 = 1.25.
    /// </summary>
    public Vector3 SnappedPosition(Vector3 src)
    {
        
        int sx_nu = Mathf.RoundToInt((footprintData == null ? 2 : footprintData.footprintSize.x ));
        int sz_nu = Mathf.RoundToInt((footprintData == null ? 2 : footprintData.footprintSize.z ));

        int fDx = (WorldItemManager.I().nextPlacedItemRotation % 2 == 0 ? sx_nu : sz_nu);
        int fDz = (WorldItemManager.I().nextPlacedItemRotation % 2 == 0 ? sz_nu : sx_nu);


        bool fDxIsOdd = fDx % 2 != 0;
        bool fDzIsOdd = fDz % 2 != 0;


        Vector3 offset = new Vector3(fDxIsOdd ? 0.25f : 0, 0, fDzIsOdd ? 0.25f : 0);

        Vector3 ret = src - offset;

        // y is doubled here and halved below, so it comes back unchanged.
        ret *= 2;
        ret.x = Mathf.RoundToInt(ret.x);
        ret.z = Mathf.RoundToInt(ret.z);

        ret = ret * 0.5f;

        ret += offset;

        return ret;
    }

    /// <summary>
    /// Skips a null array; it destroys the objects but leaves their references in the array.
    /// </summary>
    public void DestroyGameObjectArray(GameObject[] arr)
    {
        if (arr == null) return;

        for (int i = 0; i < arr.Length; i++)
        {
            Destroy(arr[i]);
        }
    }

    #region ArrayJiggyJiggy

    /// <summary>
    /// Grid shared by select and place modes; whichever needs it first creates it.
    /// </summary>
    GameObject grid;
    static GameObject[] aoeTiles;
    GameObject[] placementTiles;
    /// <summary>
    /// Keeps the markers when their count matches tiles and rebuilds them otherwise. New markers
    /// start yellow at the origin until Tiles moves them.
    /// </summary>
    public void DisplayTiles()
    {
        if(placementTiles != null)
        {
            if(this.placementTiles.Length == this.tiles.Length)
            {
                return;
            }
            else
            {
                this.EndPlacementTiles();
            }
        }
        placementTiles = new GameObject[tiles.Length];
        for (int i = 0; i < placementTiles.Length; i++)
        {
            placementTiles[i] = Tile();
            placementTiles[i].GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().yellowMaterial;
        }
    }

    /// <summary>
    /// A thin cube with its collider removed. Half tiles are 0.48 wide on a 0.5 grid, and full
    /// tiles 0.98 on a 1.0 grid, leaving small gaps between markers.
    /// </summary>
    public static GameObject Tile(bool halfTile = true)
    {
        GameObject ret = GameObject.CreatePrimitive(PrimitiveType.Cube);
        GameObject.Destroy(ret.GetComponent<Collider>());
        ret.transform.localScale = halfTile ? new Vector3(0.48f, 0.01f, 0.48f) : new Vector3(0.98f, 0.01f, 0.98f);
        ret.GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().yellowMaterial;

        return ret;
    }

    private void EndPlacementTiles()
    {
        DestroyGameObjectArray(this.placementTiles);
        this.placementTiles = null;
    }

    public float maxDist;
    public float camLerpSpeed;

    /// <summary>
    /// Destroys the markers, rootPoint, ghost, grid and highlight and nulls each one;
    /// unSnappedCursor is kept.
    /// </summary>
    private void DestroyAllCursors()
    {
        this.EndPlacementTiles();
        if(rootPoint != null)
        {
            Destroy(rootPoint.gameObject);
            rootPoint = null;
        }


        if (ghostMesh != null)
        {
            Destroy(ghostMesh);
            ghostMesh = null;
        }

        if (this.grid != null)
        {
            Destroy(grid);
            grid = null;
        }
        if (this.selectionHighlight != null)
        {
            Destroy(selectionHighlight);
            selectionHighlight = null;
        }
    }


    #endregion ArrayJiggyJiggy

    /// <summary>
    /// Only Donezo sets done, which makes Update and Refresh return at once.
    /// </summary>
    public enum EditMode
    {
        place,
        select,
        move,
        done
    }
}
