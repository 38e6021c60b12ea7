/*
 * Placeable furniture and objects. It handles pricing, container size parsed from a "columns x
 * rows" string, a description for containers, and building the in-world object. RenderInWorld
 * creates the object from a prefab or mesh, then scales, places and rotates it. It adds a carving
 * nav obstacle for obstacles and attaches an Interactable linked to a PlacedItemInteractor
 * initialised with the furniture data. DisplayItem moves one held item from the player inventory
 * onto a placed surface.
 */
using UnityEngine;


public class PlaceableItem : CollectableItem
{
    public string fromOldSpreadsheet;

    [System.Serializable] public class SurfaceProperties
    {
        public Vector3[] hooks;
        public float sizeMultiplierInUI;
        public bool vertical;
    }

    public Vector3[] areaOfEffect;
    public bool usesPrefab;
    public GameObject prefab;
    public string containerSize_str;
    public bool isObstacle;
    public float placeable_scaleMultiplier = 1;
    public ItemLibrary.Footprint size_n;
    public Items.RecipeGroup recipeGroup;

    public int oobcoopLevel;
    public enum PlaceableLayer
    {
        normal, rug, wall
    }
    public PlaceableLayer layer;
    public SurfaceProperties surfaceProperties;

    public bool IsSprinkler ()
    {
        return this.IsTaggedAs (ItemTag.sprinkler);
    }

    public override int BuyPrice(bool discounted=false)
    {
        if (this.IsTaggedAs(ItemTag.furniture)) {
            // Furniture ignores the base price rules and passes 50 to Price when discounted, or
            // 100 otherwise.
            return Price(discounted ? 50 : 100);
        }
        return base.BuyPrice(discounted);
    }
    public int ContainerSize ()
    {
        if (string.IsNullOrEmpty(containerSize_str)) {
            return 0;
        }
        // "4x3" splits into 4 and 3 and gives 12 slots. A string without "x" throws an index
        // exception at bits[1].
        string[] bits = containerSize_str.Split ("x"[0]);
        int size_1 = int.Parse (bits [0]);
        int size_2 = int.Parse (bits [1]);
        return size_1 * size_2;
    }
    public int ContainerColumns ()
    {
        if (string.IsNullOrEmpty(containerSize_str)) {
            return 1;
        }
        // The first number is the column count, so "4x3" gives 4. An empty string gives a single
        // column.
        return int.Parse (containerSize_str.Split ("x"[0])[0]);
    }
    public override string GetDescription(bool appendDetails=true)
    {
        if (this.IsTaggedAs(ItemTag.furniture)) {
            if (this.IsTaggedAs(ItemTag.container)) {
                // A 4x3 container reads "a container for 12 items", with the number coloured
                // green. Furniture that is not a container gets no description.
                return "a container for [x] items".Replace ("[x]", "<color=#76b532>"+ ContainerSize().ToString() + "</color>");
            }
            return "";
        }
        return base.GetDescription(true);
    }
    public GameObject RenderInWorld (Vector3 pos, int rot, TileStuff.TileObject_Furniture furnData)
    {
        // rot counts quarter turns around Y, so a rot of 2 gives 180 degrees.
        Quaternion r = Quaternion.Euler (0f, rot * 90, 0f);
        GameObject o = usesPrefab ? Instantiate(prefab) : HelperMonkey.MakeMesh (this.mesh);
        ItemLibrary.ItemFootprintData f = ItemLibrary.Get().GetFootprint (size_n);
        o.transform.localScale = Vector3.one * placeable_scaleMultiplier;
        o.transform.position = pos;
        o.transform.rotation = r;
        if (isObstacle) {
            UnityEngine.AI.NavMeshObstacle n = o.AddComponent<UnityEngine.AI.NavMeshObstacle>();
            n.size = f.GetWorldSize();
            // Carving cuts the obstacle's footprint out of the nav mesh.
            n.carving = true;
            n.center = Vector3.zero;
        }
        Interactable inter = o.AddComponent<Interactable>();
        PlacedItemInteractor p = o.AddComponent<PlacedItemInteractor>();
        // The furniture data and the Interactable both point at the same interactor, so
        // interactions can reach the data.
        furnData.interactor = p;
        inter.interactor = p;
        p.Init (furnData, this);
        // Large footprints pass their world size on to the Interactable.
        if (!f.small) {
            inter.largeItem = true;
            inter.largeItemSize = f.GetWorldSize();
        }
        // A surface that already holds contents is redrawn at once so they appear on spawn.
        if (this.IsTaggedAs (ItemTag.putStuffOnMe) && furnData.HasContents()) {
            furnData.interactor.RefreshSurface ();
        }
        return o;
    }
    public static int LayeredTiles {
        get {
            // The count of layer enum names times 4. With three layers this gives 12.
            return System.Enum.GetNames(typeof(PlaceableItem.PlaceableLayer)).Length * 4;
        }
    }
    
    public OobletJobType[] possibleJobs;
    public OobletJobType[] PossibleJobs ()
    {
        return possibleJobs;
    }

    public void DisplayItem (PlayerInteraction i)
    {
        TileStuff.TileObject_Furniture p = (i.target.interactor as PlacedItemInteractor).pwi2;
        CollectableItem it = i.hotbarItem.template;
        // The held item's template is added to the target surface, then one unit is taken from the
        // player inventory.
        p.contents.Add (it);
        InventoryManager.PlayerInv().ConsumeThis (it, 1);
    }
    public ItemLibrary.ItemFootprintData GetFP ()
    {
        return ItemLibrary.Get().GetFootprint (size_n);
    }
    public void OnPlace ()
    {
        // Only oob coop placements are logged to statistics.
        if (this.IsTaggedAs(ItemTag.oobcoop)) {
            Stats.Statistics.I().LogAction(Stats.ActionType.buildOobCoop, 1);
        }
    }
}
