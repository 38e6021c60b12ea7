/*
 * Drives a grid-snapped cursor on the player's farm through a singleton that is created on demand
 * and kept across scene loads. Each Update, unless controls are escaped or a modal is open, it
 * builds the cursor mesh and grid once the player exists. It then pulls the cursor back inside the
 * farm bounds, moves it one unit per repeated direction input, and steers the player's
 * NavMeshAgent by setting its velocity directly. While a small placeable item is held, it also
 * shows a ghost mesh tinted by whether placement is allowed, plus area-of-effect tiles that turn
 * with the placement rotation. End and Off remove the visuals and give the camera back to the
 * player.
 */
using UnityEngine;
using UnityEngine.AI;

public class FarmingCursor : MonoBehaviour
{
    /// <summary>
    /// Following stops at this flattened distance and starts above maxPlayerDistance, so with 1 and
    /// 2.7 there is a dead band between the two.
    /// </summary>
    public float standDistance = 1;
    public float maxPlayerDistance = 2.7f;
    /// <summary>
    /// Set only by I(). After Off destroys the object, Unity's overloaded null check makes I()
    /// build a fresh one.
    /// </summary>
    public static FarmingCursor instance;
    public Vector3 cursor;
    GameObject cursorDisplay;
    GameObject grid;
    Player p;
    NavMeshAgent agent;
    public float dist;
    public Vector3 vel;
    public GameObject ghost;
    /// <summary>
    /// True while the player is walking toward the cursor; only PlayerFollow toggles it.
    /// </summary>
    bool doFollow;
    
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Creates the host object lazily; Awake on the new component then marks it as persistent.
    /// </summary>
    public static FarmingCursor I()
    {
        if(instance == null)
        {
            instance = new GameObject("FarmingCursor").AddComponent<FarmingCursor>();
        }
        return instance;
    }

    /// <summary>
    /// End runs first, so the camera target is reset and the cursor visuals are destroyed before
    /// the host object goes.
    /// </summary>
    public static void Off()
    {
        if(instance != null)
        {
            instance.End();
            Destroy(instance.gameObject);
        }
    }

    /// <summary>
    /// Rounds only x and z to whole units, so (2.6, 0.3, -1.4) becomes (3, 0.3, -1).
    /// </summary>
    private Vector3 SnappedVector3(Vector3 original)
    {
        return new Vector3(Mathf.Round(original.x),original.y,Mathf.Round(original.z));
    }

    void EndGhost()
    {
        if(ghost != null){
            Destroy(ghost);
        }
        EndAOE();
    }

    /// <summary>
    /// The array is kept and its destroyed entries compare equal to null, so DisplayAOE recreates
    /// them when it next fills the slots.
    /// </summary>
    void EndAOE()
    {
        if(aoeTiles != null){
            for(int i = 0;i < aoeTiles.Length;i++)
            {
                if(aoeTiles[i] != null)
                {
                    Destroy(aoeTiles[i]);
                }
            }
        }
    }
    
    /// <summary>
    /// Runs every active frame. An existing ghost is first turned to the placement rotation, then
    /// the ghost and tiles are removed whenever there is no cursor mesh or the held item is not a
    /// small placeable. The ghost mesh is built only when none exists, so HotbarItemChanged must
    /// destroy it for a new item's mesh to appear.
    /// </summary>
    void GhostObject()
    {
        if(ghost != null)
        {
            // The rotation is stored in 90-degree steps, so a value of 3 gives 270 degrees about
            // y.
            ghost.transform.rotation = Quaternion.Euler(0,WorldItemManager.I().nextPlacedItemRotation*90,0);
        }

        if(cursorDisplay == null){
            EndGhost();
            return;
        }

        if(!HoldingSmallPlaceable()){
            EndGhost();
            return;
        }

        // The tile is found under the eased cursor mesh, not under the target cursor, so it can
        // lag for a few frames after a move.
        TileStuff.TileData tile = TileStuff.TileManager.I().FindTile(GameManager.I().WhatSceneAreWeIn(),cursorDisplay.transform.position);

        Material mt = TileStuff.TileManager.I().CanIPlaceItemHere(
            tile,
            (PlaceableItem)(InventoryManager.I().SelectedHotbarItem().template),
            WorldItemManager.I().nextPlacedItemRotation
        ) ? GraphicsLibrary.Get().ghostMaterial_yes : GraphicsLibrary.Get().ghostMaterial_no;

        if(ghost == null)
        {
            ghost = HelperMonkey.MakeMesh_CustomMaterial(
                InventoryManager.I().SelectedHotbarItem().template.mesh,
                mt
            );
        }

        // The material is reassigned every frame so the yes/no tint tracks the tile currently
        // under the cursor.
        ghost.GetComponent<MeshRenderer>().sharedMaterial = mt;
        

        ghost.transform.position = cursorDisplay.transform.position;
        DisplayAOE((PlaceableItem)(InventoryManager.I().SelectedHotbarItem().template),cursorDisplay.transform.position);

    }

    GameObject[] aoeTiles;
    /// <summary>
    /// Keeps one tile object per areaOfEffect offset and rebuilds the whole set when the count
    /// changes. Each offset is rotated by the placement rotation and then added to pos; offset
    /// (1,0,0) at rotation 1 (90 degrees) becomes (0,0,-1) before pos is added.
    /// </summary>
    void DisplayAOE(PlaceableItem itm,Vector3 pos)
    {
        if(aoeTiles == null){aoeTiles = new GameObject[0];}
        int amt = itm.areaOfEffect == null ? 0 : itm.areaOfEffect.Length;
        if(aoeTiles.Length != amt){
            EndAOE();
            aoeTiles = new GameObject[amt];
        }

        for(int i = 0;i < aoeTiles.Length;i++)
        {
            if(aoeTiles[i] == null){
                aoeTiles[i] = PlaceItemHelper.Tile(false);
            }

            Vector3 pivotPos = itm.areaOfEffect[i];
            pivotPos = Quaternion.Euler(0,WorldItemManager.I().nextPlacedItemRotation*90,0) * pivotPos;
            pivotPos += pos;
            
            aoeTiles[i].transform.position = pivotPos;
        }
    }

    /// <summary>
    /// Only footprints _0x0 and _2x2plus1 count as small, so any other footprint, or any
    /// non-placeable item, gets no ghost.
    /// </summary>
    bool HoldingSmallPlaceable()
    {
        if(!InventoryManager.I().SelectedHotbarItemIsPlaceable()){return false;}
        ItemLibrary.Footprint f = ((PlaceableItem)(InventoryManager.I().SelectedHotbarItem().template)).size_n;
        return 
            f == ItemLibrary.Footprint._0x0 ||
            f == ItemLibrary.Footprint._2x2plus1
        ;
    }

    /// <summary>
    /// CursorDisplay sits outside both checks, so the mesh keeps easing toward the last cursor
    /// while controls are escaped or a modal is open.
    /// </summary>
    void Update()
    {
        if(!InputController.I().playerControlsEscaped)
        {
            if(!UIManager.I().modalOpen)
            {
                GhostObject();
                // Setup waits for Player.instance; until it exists, the frame ends right after
                // GhostObject.
                if(p == null){
                    p = Player.instance;
                    if(p != null)
                    {
                        agent = p.GetComponent<NavMeshAgent>();
                        cursor = SnappedVector3(p.transform.position);
                        cursorDisplay = HelperMonkey.MakeMesh_CustomMaterial(GraphicsLibrary.Get().farmingCursor,GraphicsLibrary.Get().biggerSwatch);
                        cursorDisplay.transform.position = cursor;
                        CameraLerp.instance.ChangeTarget(cursorDisplay.transform);
                        grid = Instantiate(GraphicsLibrary.Get().placementTileGrid);
                    }
                    else{return;}
                }
                // While the player is in an interaction, the cursor stays fixed and the agent's
                // path is not touched.
                if(p.HasInteraction()){return;}
                if(OutsideFarmingBounds(cursor))
                {
                    // The clamped point moves 0.1 toward the bounds center before x and z are
                    // rounded; for example, a clamp to x = 10.0 gives 9.9, which rounds back to
                    // 10.
                    Vector3 b = MovePositionInBounds(cursor,true);
                    Vector3 realised = new Vector3(
                        Mathf.RoundToInt(b.x),
                        0,
                        Mathf.RoundToInt(b.z)
                    );
                    cursor = realised;
                }
                
                // The path is cleared every frame, so the player moves only by the velocity
                // PlayerFollow sets.
                agent.ResetPath();
                // Each direction is tested on its own, so two held keys step diagonally, and a
                // step that would leave the bounds is dropped without blocking the other.
                if(RepeatInput.I().left.now)
                {
                    MoveCursor(Vector3.left);
                }
                if(RepeatInput.I().right.now)
                {
                    MoveCursor(Vector3.right);
                }
                if(RepeatInput.I().up.now)
                {
                    MoveCursor(Vector3.forward);
                }
                if(RepeatInput.I().down.now)
                {
                    MoveCursor(Vector3.back);
                }
                // Matching the player's height keeps the distance, direction and LookRotation in
                // PlayerFollow level.
                cursor.y = p.transform.position.y;

                PlayerFollow();
            }
        }
        CursorDisplay();
    }

    /// <summary>
    /// A step landing outside is rejected whole; outside the farm scene every step is rejected
    /// because InsideFarmingBounds returns false there.
    /// </summary>
    void MoveCursor(Vector3 relative)
    {
        Vector3 pos = cursor + relative;
        if(InsideFarmingBounds(pos)){
            cursor = pos;
        }
    }

    /// <summary>
    /// Returns src unchanged outside the farm scene or for a farmSize other than 0 or 1. Otherwise
    /// it clamps src to that size's bounds with ClosestPoint and can then move it 0.1 units toward
    /// the bounds center.
    /// </summary>
    Vector3 MovePositionInBounds(Vector3 src,bool moveSlightlyTowardsCenter)
    {
        if(GameManager.I().WhatSceneAreWeIn() != SceneTag.playerFarm)
        {
            return src;
        }

        int fsize = WorldItemManager.I().farmSize;
        switch (fsize)
        {
            case 0:
                Vector3 ret = SceneDataLibrary.Get().farmBounds0.ClosestPoint(src);
                if(moveSlightlyTowardsCenter)
                {
                    ret = Vector3.MoveTowards(ret,SceneDataLibrary.Get().farmBounds0.center,1f*0.1f);
                }
                return ret;
            case 1:
                Vector3 ret_1 = SceneDataLibrary.Get().farmBounds1.ClosestPoint(src);
                if(moveSlightlyTowardsCenter)
                {
                    ret_1 = Vector3.MoveTowards(ret_1,SceneDataLibrary.Get().farmBounds1.center,1f*0.1f);
                }
                return ret_1;
            default:
                return src;
        }
        
    }

    bool OutsideFarmingBounds(Vector3 pos)
    {
        return !InsideFarmingBounds(pos);
    }

    /// <summary>
    /// Returns false outside the farm scene and for farm sizes other than 0 or 1.
    /// </summary>
    bool InsideFarmingBounds(Vector3 pos)
    {
        if(GameManager.I().WhatSceneAreWeIn() != SceneTag.playerFarm)
        {
            return false;
        }

        int fsize = WorldItemManager.I().farmSize;
        switch (fsize)
        {
            case 0:
                return SceneDataLibrary.Get().farmBounds0.Contains(pos);
           case 1:
                return SceneDataLibrary.Get().farmBounds1.Contains(pos);
            default:
                return false;
        }
    }

    public void End()
    {
        CameraLerp.instance.ChangeTargetToPlayer();
        Destroy(cursorDisplay);
        Destroy(grid);
        EndGhost();
    }

    /// <summary>
    /// Only the ghost is destroyed, so GhostObject builds a new one from the newly selected item on
    /// its next run.
    /// </summary>
    public static void HotbarItemChanged()
    {
        if(instance != null && instance.ghost != null)
        {
            Destroy(instance.ghost);
        }
    }

    /// <summary>
    /// The grid snaps to the cursor at once, while the cursor mesh eases toward it by deltaTime
    /// times precisionLerpFactor each frame; both sit 0.06 above the cursor.
    /// </summary>
    public void CursorDisplay()
    {
        if(grid == null || cursorDisplay == null){return;}
        grid.transform.position = cursor + Vector3.up * .06f;
        cursorDisplay.transform.position = Vector3.Lerp(
            cursorDisplay.transform.position,
            cursor + Vector3.up * .06f,
            Time.deltaTime * NumberLibrary.Get().precisionLerpFactor
        );
    }

    /// <summary>
    /// Following starts once the flattened distance exceeds maxPlayerDistance and ends at
    /// standDistance or below. With 2.7 and 1, a player 2 units away stays put and only turns to
    /// face the cursor.
    /// </summary>
    void PlayerFollow()
    {
        if(p.HasInteraction())
        {
            doFollow = false;
            return;
        }
        Vector3 dirFromCursor = cursor - p.transform.position;
        dist = HelperMonkey.FlattenedDistance(cursor,p.transform.position);
        if(!doFollow)
        {
            if(dist > maxPlayerDistance)
            {
                doFollow = true;
            }
        }
        if(!doFollow)
        {
            vel = Vector3.zero;
            agent.velocity = vel;
            // Turning is skipped within 0.5 units, so LookRotation is never given a near-zero
            // direction.
            if(dirFromCursor.magnitude > 0.5f)
            {
                p.transform.rotation = Quaternion.Slerp(
                p.transform.rotation,
                Quaternion.LookRotation(
                    cursor - p.transform.position
                ),
                Time.deltaTime * 6
            );
            }
            return;
        }
        
        // Following is switched off here, but this frame still applies velocity; the idle branch
        // zeroes it on the next frame.
        if(dist <= standDistance)
        {
            doFollow = false;
        }

        // Aims at a point one unit short of the cursor along the line from the player, so the
        // player stops in front of the cursor rather than on it.
        Vector3 offs = cursor - dirFromCursor.normalized - p.transform.position;
        // Speed drops to zero while the player performs a whole-body gesture.
        vel = offs.normalized * (Player.instance.performingWholeBodyGesture ? 0 : NumberLibrary.Get().precisionFollowSpeed);
        agent.velocity = vel;
        
    }

    /// <summary>
    /// Caps the length but keeps the direction: (3,4,0) with a maximum of 2 gives (1.2,1.6,0), and
    /// a zero vector stays zero.
    /// </summary>
    public static Vector3 ClampMagnitude(Vector3 src,float maximumMagnitude)
    {
        Vector3 dir = src.normalized;
        float mag = Mathf.Clamp(src.magnitude,0,maximumMagnitude);
        return dir*mag;
    }
}
