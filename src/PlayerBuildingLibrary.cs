/*
 * Stores tagged prefabs for house exteriors, interiors and doors, plus decor lists, and renders a
 * player building template under a hook. Lookups return the first prefab whose comma-separated
 * tags include every requested tag, such as a wall tag and a size_ tag. RenderBuilding and
 * RenderInterior each empty the hook, instantiate the matching prefab, then apply materials from
 * the template's decor or the fallbacks.
 */
using System;
using TileStuff;
using UnityEngine;


public class PlayerBuildingLibrary : ScriptableObject
{
    [Serializable]
    public class PlayerBuildingPrefab
    {
        public string tags;
        public GameObject prefab;
        public Vector3 offset;

		/// <summary>
		/// Splits on ',' without trimming, so tags written as brick, size_2 yield " size_2", which
		/// would not match size_2. Every requested tag must appear; an empty request matches any
		/// prefab.
		/// </summary>
		public bool IsTaggedAll(string[] t)
		{
            string[] q = tags.Split(","[0]);
            for(int i = 0; i < t.Length; i++) 
            {
                if (!HelperMonkey.ArrayContains(q, t[i])) { return false; }
                
            }

            return true;

        }
    }
    public PlayerBuildingPrefab[] house_interiorWalls;
    public PlayerBuildingPrefab[] house_exteriorWalls;
    public PlayerBuildingPrefab[] pb_doors;
    public Mesh wallSampleMesh;
    public Mesh floorSampleMesh;
    public PlayerBuildingDecor[] interiorCustomizations1;
    public PlayerBuildingDecor[] exteriorCustomizations1;
    public PlayerBuildingDecor fallbackInnerWalls;
    public PlayerBuildingDecor fallbackInnerFloor;
    public DecorativeItem fallbackOuterWalls;
    public DecorativeItem upgrade0_outerWalls;

    public DecorativeItem[] possiblePaints;
    public DecorativeItem[] possibleWallpapers;
    public DecorativeItem[] possibleFloors;
    public static PlayerBuildingLibrary Get() => DataLibrary.Get().playerBuildingLibrary;

    /// <summary>
    /// First match in list order wins, or null; the interior and door lookups work the same way.
    /// </summary>
    public PlayerBuildingPrefab GetHouseExterior(string[] tags)
    {
        for (int i = 0; i < house_exteriorWalls.Length; i++)
        {
            if (house_exteriorWalls[i].IsTaggedAll(tags))
            {
                return house_exteriorWalls[i];
            }
        }
        return null;
    }
    public PlayerBuildingPrefab GetHouseInterior(string[] tags)
    {
        for (int i = 0; i < house_interiorWalls.Length; i++)
        {
            if (house_interiorWalls[i].IsTaggedAll(tags))
            {
                return house_interiorWalls[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Destroy is deferred, so indexing children while destroying them stays valid. Sizes of 3 or
    /// more are cut to 2 on the template itself, and that size chooses both the size_ tag and the
    /// decor mesh.
    /// </summary>
    public static void RenderBuilding(WorldItemManager.PlayerBuildingTemplate template, Transform hook)
    {
        for (int i = 0; i < hook.childCount; i++) { GameObject.Destroy(hook.GetChild(i).gameObject); }


        if (template.buildingSize >= 3) { template.buildingSize = 2; }
        PlayerBuildingDecor outerWalls = template.ToRender_GetOuterWalls().decorData;
        string wallTag = outerWalls.usesPrefabTaggedWith;
        // A matching exterior and door must exist for the wall tag; the door is placed at its
        // offset under the hook.
        PlayerBuildingPrefab prefab = Get().GetHouseExterior(new string[] { wallTag, "size_" + template.buildingSize.ToString() });
        PlayerBuildingPrefab door = Get().GetPlayerBuildingDoor(new string[] { wallTag });

        GameObject exterior = Instantiate(prefab.prefab);
        GameObject door1 = Instantiate(door.prefab);
        exterior.transform.SetParent(hook, false);
        door1.transform.SetParent(hook, false);
        door1.transform.localPosition = door.offset;

        DecorativeItem[] outerDecor = template.outerDecor;
        if (outerDecor != null)
        {
            for (int i = 0; i < outerDecor.Length; i++)
            {
                
                PlayerBuildingDecor decor = outerDecor[i] == null ? null : outerDecor[i].decorData;
                if (decor == null) { continue; }
                // A decor with one mesh uses it at every size; otherwise it needs a mesh at index
                // buildingSize, for example three meshes for size 2.
                HelperMonkey.MakeMesh(decor.meshes.Length == 1 ? decor.meshes[0] : decor.meshes[template.buildingSize]).transform.SetParent(exterior.transform, false);

            }

        }
        
        // Without a wall texture the prefab's own walls material stays.
        if (outerWalls.texture != null)
        {
            MeshRenderer wallRenderer = exterior.transform.Find("walls").GetComponent<MeshRenderer>();
            Material mat = GraphicsLibrary.Get().GenerateMat(outerWalls.texture, outerWalls.textureOffset);
            wallRenderer.sharedMaterial = mat;
        }

    }
    public static void RenderInterior(WorldItemManager.PlayerBuildingTemplate template, Transform hook, bool isUI = false)
    {
        for (int i = 0; i < hook.childCount; i++) { GameObject.Destroy(hook.GetChild(i).gameObject); }

        // Null coverings fall back to the library defaults. Unlike RenderBuilding, buildingSize is
        // not clamped here.
        PlayerBuildingDecor walls = template.innerWalls_covering == null ? Get().fallbackInnerWalls : template.innerWalls_covering.decorData;
        PlayerBuildingDecor floor = template.innerFloor == null ? Get().fallbackInnerFloor : template.innerFloor.decorData;
       
        
        PlayerBuildingPrefab prefab = Get().GetHouseInterior(new string[] { walls.usesPrefabTaggedWith, "size_" + template.buildingSize.ToString() });

        
        GameObject interiormesh = Instantiate(prefab.prefab);
        interiormesh.transform.SetParent(hook.transform, false);

        // The interior prefab must have shadowCaster, swatch, walls and floor children, or Find
        // returns null and the chain throws.
        interiormesh.transform.Find("shadowCaster").GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
        interiormesh.transform.Find("swatch").GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().biggerSwatch;
        interiormesh.transform.Find("walls").GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().GenerateMat(walls.texture, walls.textureOffset, walls.color);
        interiormesh.transform.Find("floor").GetComponent<MeshRenderer>().sharedMaterial = GraphicsLibrary.Get().GenerateMat(floor.texture, floor.textureOffset, floor.color);
        if (isUI)
        {
            // Renderers on layer 0, Unity's Default layer, move to layer 5, its built-in UI layer;
            // other layers are kept.
            Renderer[] renderers = hook.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                if(renderers[i].gameObject.layer == 0) { renderers[i].gameObject.layer = 5; }
            }
        }
    }

    /// <summary>
    /// Destroys every T component on obj and its children; the GameObjects themselves remain.
    /// </summary>
    public static void DestroyAnyOfType<T>(GameObject obj)
    {
        T[] items = obj.GetComponentsInChildren<T>();
        for (int i = 0; i < items.Length; i++) 
        { GameObject.Destroy(items[i] as UnityEngine.Object); }
    }

    public PlayerBuildingPrefab GetPlayerBuildingDoor(string[] tags)
    {
        for (int i = 0; i < pb_doors.Length; i++)
        {
            if (pb_doors[i].IsTaggedAll(tags))
            {
                return pb_doors[i];
            }
        }
        return null;
    }

    /// <summary>
    /// First decor whose name equals n, or null.
    /// </summary>
    public static PlayerBuildingDecor Find(PlayerBuildingDecor[] dec, string n)
	{
        for(int i = 0; i < dec.Length; i++)
		{
            if (dec[i].name == n) { return dec[i]; }
		}
        return null;
	}
}
