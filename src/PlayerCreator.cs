/*
 * Builds and updates the player character's look from InventoryManager data: skin materials, the
 * body meshes for upper and lower clothing, clothing textures merged over the base skin, attached
 * wearable meshes, hair, facial hair, eyebrows and face. Two instances can exist, the in-world one
 * in worldInstance and the one in UIPlayer.playerCreator, and the static methods apply each change
 * to whichever of them exists. RefreshSkinAndTextures merges the texture once and then has each
 * instance rebuild its body meshes through RefreshSkin, ReplaceSkinsIfApplicable and CreateSkin,
 * which rebinds template meshes to this rig's bones. Hair is rebuilt by GoBald followed by
 * WearHair.
 */
using System.Collections.Generic;
using UnityEngine;
using static DataLibrary;
using static ItemLibrary;

public class PlayerCreator : MonoBehaviour
{
    /// <summary>
    /// The static methods use this to reach the in-world character. Most check it for null, but
    /// AttachWearableMeshes(item) and RemoveWearableMeshes(item) require it to be set.
    /// </summary>
    public static PlayerCreator worldInstance;

    [Space(10), Header("PLAYER BODY")]
    public SkinnedMeshRenderer upperSkin;
    public SkinnedMeshRenderer lowerSkin;
    public Renderer[] renderers;
    public Material[] renderer_materials;
    public GameObject rig;

    public Transform headHook;
    public Transform spine2Hook;
    public Transform spine0Hook;
    public Transform rightHandHook;
    public Transform neckHook;
    public Transform leftFootHook;
    public Transform leftLowerLegHook;
    public Transform rightLowerLegHook;
    public Transform rightFootHook;
    public GameObject ears;
    public GameObject nose;
    /// <summary>
    /// When true, created objects go on the UI layer and SetMaterial assigns one material; when
    /// false, renderers get the xray material followed by the given one.
    /// </summary>
    public bool inUI;

    [Space(10), Header("FACE AND HAIR")]
    public GameObject hair;
    public GameObject facialHair;

    void Start()
    {
        // Materials are applied first to the existing body parts. RefreshSkin then calls
        // ApplyMaterials again for any body meshes it recreates.
        ApplyMaterials();
        AttachWornWearableMeshes();
        RefreshSkin();
        GetFace();
        WearHair();
    }

    public void ApplyMaterials()
    {
        Material m = InventoryManager.I().GetPlayerCharacterMaterial();
        SetMaterial(ears, m);
        SetMaterial(nose, m);
        SetMaterial(upperSkin, m);
        SetMaterial(lowerSkin, m);
    }

    public static void WearWearableMeshes()
    {
        if (worldInstance != null)
            worldInstance.AttachWornWearableMeshes();

        if (UIPlayer.playerCreator != null)
            UIPlayer.playerCreator.AttachWornWearableMeshes();
    }
    public static void RemoveWearableMeshes()
    {
        if (worldInstance != null)
            worldInstance.RemoveWornWearableMeshes();

        if (UIPlayer.playerCreator != null)
            UIPlayer.playerCreator.RemoveWornWearableMeshes();
    }

    public static void SkinColorChanged()
    {
        // After this call, each existing instance reloads its face data for the current skin
        // index.
        InventoryManager.I().GetPlayerCharacterTexture();
        if (worldInstance != null)
            worldInstance.GetFace();

        if (UIPlayer.playerCreator != null)
            UIPlayer.playerCreator.GetFace();
    }
    public static void EyebrowColorChanged()
    {
        if (worldInstance != null)
            worldInstance.UpdateEyebrows();

        if (UIPlayer.playerCreator != null)
            UIPlayer.playerCreator.UpdateEyebrows();
    }

    public void GetFace()
    {
        FaceAnimator faceAnim = GetComponentInChildren<FaceAnimator>();
        // The face is chosen by playerSkinIndex, so faceDatas needs an entry for every skin index
        // in use.
        faceAnim.faceData = ItemLibrary.Get().faceDatas[InventoryManager.I().playerSkinIndex];
        faceAnim.ForceFace();
    }
    

    public static void AssignPreset(ItemLibrary.PlayerVisPreset pre, bool justClothes = false)
    {
        // Only inventory data changes here; meshes and textures are not rebuilt. The worn list is
        // always replaced. With justClothes the hair, skin and colour settings are kept.
        InventoryManager.I().wornItems = new List<WearableItem>();
        if (!justClothes)
        {
            InventoryManager.I().hair = pre.hair;
            InventoryManager.I().playerSkinIndex = pre.skinIndex;
            InventoryManager.I().hairColor = pre.hairColor;
            InventoryManager.I().eyebrowColour = pre.eyebrowBeardColor;
            InventoryManager.I().facialHairColour = pre.hairColor;
            InventoryManager.I().facialHair = pre.facialHair;
        }
        for (int i = 0; i < pre.wornItems.Length; i++)
        {
            // The as cast adds a null entry for any preset item that is not a WearableItem.
            InventoryManager.I().wornItems.Add(pre.wornItems[i] as WearableItem);
        }
    }
    
    /// <summary>
    /// Requested names are compared with the current sharedMesh names, and "hidden" stands for a
    /// missing part. For example, if upperSkin shows "underShirt" and u is "underShirt", nothing
    /// changes. If u is a different name, the old object is destroyed and CreateSkin builds the new
    /// one. CreateSkin finds the template by its object name, but this check reads the mesh name,
    /// so the two must match or the skin is rebuilt on every call.
    /// </summary>
    private void ReplaceSkinsIfApplicable(string u, string l)
    {
        string uCurrent = ((upperSkin == null) ? "hidden" : upperSkin.sharedMesh.name);
        string lCurrent = ((lowerSkin == null) ? "hidden" : lowerSkin.sharedMesh.name);

        if (u != uCurrent)
        {
            if (upperSkin != null)
                Destroy(upperSkin.gameObject);

            upperSkin = CreateSkin(u);
        }
        if (l != lCurrent)
        {
            if (lowerSkin != null)
                Destroy(lowerSkin.gameObject);
            // When the lower body is hidden, the old lower skin is destroyed and no replacement is
            // created.
            if (l != "hidden")
                lowerSkin = CreateSkin(l);
        }

        ApplyMaterials();
    }

    private void SetMaterial(Renderer rend, Material mat, bool incChildren = true)
    {
        // This calls the GameObject overload with its default, so child renderers are included.
        if (rend != null)
            SetMaterial(rend.gameObject, mat);
    }
    private void SetMaterial(GameObject obj, Material mat, bool incChildren = true)
    {
        if (obj == null)
            return;

        if (incChildren)
        {
            // GetComponentsInChildren also returns obj's own renderer. Each renderer is then
            // handled by the non-recursive branch.
            var rends = obj.GetComponentsInChildren<Renderer>();
            foreach (var item in rends)
            {
                SetMaterial(item.gameObject, mat, false);
            }
            return;
        }

        Renderer rend = obj.GetComponent<Renderer>();
        if (rend == null)
            return; 

        // Assigning sharedMaterials replaces every slot, so any earlier materials on the renderer
        // are dropped.
        Material[] m;
        if (inUI)
            m = new Material[] { null };
        else
            m = new Material[] { null, null };
        if (m.Length == 1)
        {
            m[0] = mat;
        }
        if (m.Length == 2)
        {
            m[0] = DataLibrary.Get().xrayMat;
            m[1] = mat;
            // This sets the render queue on the passed material object itself, so every renderer
            // that shares that material is affected.
            m[1].renderQueue = 2002;
        }
        rend.sharedMaterials = m;
    }

    /// <summary>
    /// Composites the layers in order, each layer over the result so far, weighted by the layer's
    /// alpha. For example, base (1,0,0,1) under (0,0,1,0.5) gives (0.5,0,0.5,0.75), because
    /// Color.Lerp blends alpha too. All textures need the same pixel count as t[0]. Apply uploads
    /// the result.
    /// </summary>
    private void MergeTextureArray(Texture2D[] t, Texture2D destination)
    {
        Color[] mergedPixels = t[0].GetPixels();
        for (int j = 1; j < t.Length; j++)
        {
            Color[] next = t[j].GetPixels();
            for (int p = 0; p < mergedPixels.Length; p++)
            {
                mergedPixels[p] = Color.Lerp(mergedPixels[p], next[p], next[p].a);
            }
        }
        
        destination.SetPixels(mergedPixels);
        destination.Apply();
    }

    /// <summary>
    /// Attaches a new object for every wearable mesh of every worn item. Calling it twice adds
    /// duplicates.
    /// </summary>
    public void AttachWornWearableMeshes()
    {
        List<WearableItem> items = InventoryManager.I().wornItems;
        if (items == null)
            return;

        for (int i = 0; i < items.Count; i++)
        {
            CollectableItem.WearableMesh[] wms = items[i].GetWearableMeshes();

            for (int j = 0; j < wms.Length; j++)
            {
                AttachThisWearableMesh(wms[j]);
            }
        }
    }
    public void RemoveWornWearableMeshes()
    {
        List<WearableItem> items = InventoryManager.I().wornItems;
        if (items == null)
            return;

        for (int i = 0; i < items.Count; i++)
        {
            CollectableItem.WearableMesh[] wms = items[i].GetWearableMeshes();

            for (int j = 0; j < wms.Length; j++)
            {
                RemoveThisWearableMesh(wms[j]);
            }
        }
    }
    /// <summary>
    /// Attaches one item's meshes to the world instance and, when present, to the UI instance.
    /// </summary>
    public static void AttachWearableMeshes(WearableItem item)
    {
        CollectableItem.WearableMesh[] wms = item.GetWearableMeshes();

        for (int j = 0; j < wms.Length; j++)
        {
            worldInstance.AttachThisWearableMesh(wms[j]);
            if (UIPlayer.playerCreator != null)
            {
                UIPlayer.playerCreator.AttachThisWearableMesh(wms[j]);
            }
        }
    }
    public static void RemoveWearableMeshes(WearableItem item)
    {
        CollectableItem.WearableMesh[] wms = item.GetWearableMeshes();

        for (int j = 0; j < wms.Length; j++)
        {
            worldInstance.RemoveThisWearableMesh(wms[j]);
            if (UIPlayer.playerCreator != null)
            {
                UIPlayer.playerCreator.RemoveThisWearableMesh(wms[j]);
            }
        }
    }

    /// <summary>
    /// Finds the attached object by the name of mesh.Attachable() under the item's hook, so the
    /// attached child must carry that same name. Only the first match is removed.
    /// </summary>
    public void RemoveThisWearableMesh(CollectableItem.WearableMesh mesh)
    {
        Transform hook = GetHook(mesh.hook);
        Object attachable = mesh.Attachable();

        if (attachable == null)
            return;

        string a = attachable.name;

        Transform m = hook.Find(a);
        if (m != null)
        {
            // Destroy takes effect at the end of the frame. Renaming first keeps a later Find for
            // the same name in this frame from matching the object being removed.
            m.gameObject.name = "toBeDestroyed";
            if (m.GetComponent<PlayerCharacterClothingAction>() != null)
                m.GetComponent<PlayerCharacterClothingAction>().OnRemove();

            Destroy(m.gameObject);
        }
    }

    public static Texture2D GetUndressedTexture()
    {
        int skinIndex = InventoryManager.I().playerSkinIndex;
        return ItemLibrary.Get().playerSkins[skinIndex].texture;
    }

    public static void RefreshHairAndHats()
    {
        if (worldInstance != null)
            worldInstance.UpdateHair();

        if (UIPlayer.playerCreator != null)
            UIPlayer.playerCreator.UpdateHair();
    }

    /// <summary>
    /// Records the frame of the last merge. Further calls in that same frame return at once, even
    /// with a different texture.
    /// </summary>
    static int lastFrameMerged;
    public static void RefreshSkinAndTextures(Texture2D t)
    {
        if (lastFrameMerged == Time.frameCount)
            return;

        lastFrameMerged = Time.frameCount;

        List<WearableItem> items = InventoryManager.I().wornItems;
        List<Texture2D> texturesToMerge = new List<Texture2D>();
        texturesToMerge.Add(GetUndressedTexture());

        // A top with hideLowerBody suppresses every bottoms texture. This matches RefreshSkin,
        // which hides the lower mesh in that case.
        bool lengthenLeg = true;
        var tops = InventoryManager.I().GetWornItemInSlot(WearableType.top);
        if (tops != null && tops.wearableProperties.hideLowerBody)
            lengthenLeg = false;

        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                CollectableItem.WearableProperties wp = items[i].wearableProperties;

                // Textures are added after the base skin in wornItems order, so later items are
                // painted over earlier ones.
                bool add = items[i].IsClothing() || wp.addTextureRegardless;
                if (wp.wearableType == WearableType.bottoms && !lengthenLeg)
                    add = false;
                if (add)
                    texturesToMerge.Add(wp.skinTexture);
            }
        }
        
        // The world instance does the merge when it exists; otherwise UIPlayer.playerCreator must
        // exist. Both instances then rebuild their body meshes.
        if (worldInstance != null)
            worldInstance.MergeTextureArray(texturesToMerge.ToArray(), t);
        else
            UIPlayer.playerCreator.MergeTextureArray(texturesToMerge.ToArray(), t);

        if (UIPlayer.playerCreator != null)
            UIPlayer.playerCreator.RefreshSkin();

        if (worldInstance != null)
            worldInstance.RefreshSkin();
    }

    /// <summary>
    /// Picks body mesh names from the clothing worn, starting from the underwear defaults. The last
    /// top in the list wins. Once any item with hideLowerBody sets "hidden", later bottoms cannot
    /// undo it. For example, [jeans, dress with hideLowerBody] gives upper "dress" and lower
    /// "hidden", and the reverse order gives the same result.
    /// </summary>
    public void RefreshSkin()
    {
        List<WearableItem> items = InventoryManager.I().wornItems;

        string upperTex = "underShirt";
        string lowerTex = "underShorts";

        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                CollectableItem.WearableProperties wp = items[i].wearableProperties;

                if (items[i].IsClothing())
                {
                    if (wp.wearableType == WearableType.top)
                        upperTex = wp.skin;
                    if (wp.wearableType == WearableType.bottoms && lowerTex != "hidden")
                        lowerTex = wp.skin;

                    if (wp.hideLowerBody)
                        lowerTex = "hidden";
                }
            }
        }

        ReplaceSkinsIfApplicable(upperTex, lowerTex);
    }

    void Update()
    {
    }

    public void UpdateHair()
    {
        GoBald();
        WearHair();
    }

    public void GoBald()
    {
        // Children are collected first and then destroyed, so removal does not shift the indices
        // while the loop runs. DestroyImmediate removes them at once, so WearHair does not
        // duplicate them in the same frame. Only children named "instanced mesh" are removed.
        Transform t = GetHook(WearableHook.head);
        var ourMesh = new List<GameObject>();
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.name == "instanced mesh")
            {
                ourMesh.Add(t.GetChild(i).gameObject);
            }
        }

        for (int i = 0; i < ourMesh.Count; i++)
        {
            DestroyImmediate(ourMesh[i]);
        }
    }

    public void WearHair()
    {
        HairMesh h = null;
        if (InventoryManager.I().hair != null)
            h = InventoryManager.I().hair.hairMesh;

        // hat checker
        WearableItem hat = InventoryManager.I().GetWornItemInSlot(WearableType.hat);
        // A worn hat replaces the hair mesh and is still tinted with hairColor. The hat item must
        // be a HairMeshItem.
        if (hat != null)
        {
            h = (hat as HairMeshItem).hairMesh;
        }

        // Hair
        Transform head = GetHook(WearableHook.head);

        if (h != null)
        {
            // The hair field is overwritten on every call. Earlier instances are removed through
            // GoBald in UpdateHair.
            hair = HelperMonkey.MakeMesh(h.InstanceRecolouredMesh(InventoryManager.I().hairColor));
            hair.transform.parent = head;
            hair.transform.localPosition = h.pos;
            hair.transform.localRotation = Quaternion.Euler(h.rot);
            hair.transform.localScale = h.scale;
            SetMaterial(hair, GraphicsLibrary.Get().hairMaterial);
            if (inUI)
                hair.layer = LayerMask.NameToLayer("UI");
        }

        
        // Facial hair is handled separately from the hat check, so it stays visible under a hat.
        HairMesh hFacial = InventoryManager.I().facialHair == null ? null : InventoryManager.I().facialHair.hairMesh;

        if (hFacial != null)
        {
            facialHair = HelperMonkey.MakeMesh(hFacial.InstanceRecolouredMesh(InventoryManager.I().facialHairColour));
            facialHair.transform.parent = head;
            facialHair.transform.localPosition = hFacial.pos;
            facialHair.transform.localRotation = Quaternion.Euler(hFacial.rot);
            facialHair.transform.localScale = hFacial.scale;
            SetMaterial(facialHair, GraphicsLibrary.Get().hairMaterial);
            if (inUI)
                facialHair.layer = LayerMask.NameToLayer("UI");
        }

        UpdateEyebrows();
    }

    public void UpdateEyebrows()
    {
        Transform head = GetHook(WearableHook.head);
        // The face paths are resolved from the head hook's parent, so the rig needs exactly this
        // face hierarchy.
        MeshFilter eyebrowL = head.parent.Find("face/leftEyebrow_grp/leftEyebrow").GetComponent<MeshFilter>();
        MeshFilter eyebrowR = head.parent.Find("face/rightEyebrow_grp/rightEyebrow").GetComponent<MeshFilter>();

        eyebrowL.sharedMesh = GraphicsLibrary.Get().InstanceRecolouredMesh(GraphicsLibrary.Get().playerEyebrow, InventoryManager.I().eyebrowColour);
        // Both eyebrows share the one recoloured mesh.
        eyebrowR.sharedMesh = eyebrowL.sharedMesh;
    }

    public void AttachThisWearableMesh(CollectableItem.WearableMesh mesh)
    {
        // A hook value that GetHook does not map gives null, which leaves the object without a
        // parent.
        Transform hook = GetHook(mesh.hook);
        GameObject go = mesh.CreateAttachable();

        if (go == null)
        {
            Debug.Log("<color=red>the mesh is probably missing from this wearable</color>");
            return;
        }
        
        go.transform.parent = hook;
        go.transform.localPosition = mesh.pos;
        go.transform.localRotation = Quaternion.Euler(mesh.rot);
        go.transform.localScale = mesh.scale;

        // In the UI only the root object is moved to the UI layer, and it keeps its own materials.
        // In the world it gets the xray material plus the swatch.
        if (inUI)
        {
            go.layer = LayerMask.NameToLayer("UI");
        }
        else SetMaterial(go, GraphicsLibrary.Get().playerStandardSwatch);
    }

    public SkinnedMeshRenderer CreateSkin(string skinName)
    {
        // Takes the template skin with this name from playerFullFBX and rebinds its bones by name
        // to this rig. A bone that GetBone does not know becomes a null entry and logs a warning.
        var skin = ItemLibrary.Get().playerFullFBX.transform.Find(skinName).gameObject.GetComponent<SkinnedMeshRenderer>();
        Mesh mesh = skin.sharedMesh;
        Transform[] bones = skin.bones;

        Transform[] skinBones = new Transform[bones.Length];

        for (int i = 0; i < bones.Length; i++)
        {
            string boneName = bones[i].gameObject.name;

            Transform actualBone = GetBone(boneName);
            skinBones[i] = actualBone;
        }

        GameObject newSkin = new GameObject();
        // worldPositionStays false keeps the new object's local transform at identity under the
        // character.
        newSkin.transform.SetParent(this.transform, false);
        
        SkinnedMeshRenderer smr = newSkin.AddComponent<SkinnedMeshRenderer>();
        smr.sharedMesh = mesh;
        smr.bones = skinBones;
        // This keeps the bounds updated while the skin is off screen, so it is not culled by stale
        // bounds.
        smr.updateWhenOffscreen = true;
        if (inUI)
        {
            newSkin.layer = LayerMask.NameToLayer("UI");
        }
        return smr;
        
    }

    public Transform GetBone(string boneName)
    {
        // Looks up fixed paths under this transform. Any name not listed, such as a finger bone,
        // logs a warning and returns null.
        if (boneName == "Hips")
            return transform.Find("Hips");
        if (boneName == "LeftUpLeg")
            return transform.Find("Hips/LeftUpLeg");
        if (boneName == "LeftLeg")
            return transform.Find("Hips/LeftUpLeg/LeftLeg");
        if (boneName == "LeftFoot")
            return transform.Find("Hips/LeftUpLeg/LeftLeg/LeftFoot");
        if (boneName == "LeftToeBase")
            return transform.Find("Hips/LeftUpLeg/LeftLeg/LeftFoot/LeftToeBase");
        if (boneName == "LeftToe_End")
            return transform.Find("Hips/LeftUpLeg/LeftLeg/LeftFoot/LeftToeBase/LeftToe_End");

        if (boneName == "RightUpLeg")
            return transform.Find("Hips/RightUpLeg");
        if (boneName == "RightLeg")
            return transform.Find("Hips/RightUpLeg/RightLeg");
        if (boneName == "RightFoot")
            return transform.Find("Hips/RightUpLeg/RightLeg/RightFoot");
        if (boneName == "RightToeBase")
            return transform.Find("Hips/RightUpLeg/RightLeg/RightFoot/RightToeBase");
        if (boneName == "RightToe_End")
            return transform.Find("Hips/RightUpLeg/RightLeg/RightFoot/RightToeBase/RightToe_End");
        if (boneName == "Spine")
            return transform.Find("Hips/Spine");
        if (boneName == "Spine1")
            return transform.Find("Hips/Spine/Spine1");
        if (boneName == "Spine2")
            return transform.Find("Hips/Spine/Spine1/Spine2");
        if (boneName == "Neck")
            return transform.Find("Hips/Spine/Spine1/Spine2/Neck");
        if (boneName == "Head")
            return transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head");
        if (boneName == "HeadTop_End")
            return transform.Find("Hips/Spine/Spine1/Spine2/Neck/Head/HeadTop_End");
        if (boneName == "LeftShoulder")
            return transform.Find("Hips/Spine/Spine1/Spine2/LeftShoulder");
        if (boneName == "LeftArm")
            return transform.Find("Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm");
        if (boneName == "LeftForeArm")
            return transform.Find("Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm");
        if (boneName == "LeftHand")
            return transform.Find("Hips/Spine/Spine1/Spine2/LeftShoulder/LeftArm/LeftForeArm/LeftHand");
        if (boneName == "RightShoulder")
            return transform.Find("Hips/Spine/Spine1/Spine2/RightShoulder");
        if (boneName == "RightArm")
            return transform.Find("Hips/Spine/Spine1/Spine2/RightShoulder/RightArm");
        if (boneName == "RightForeArm")
            return transform.Find("Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm");
        if (boneName == "RightHand")
            return transform.Find("Hips/Spine/Spine1/Spine2/RightShoulder/RightArm/RightForeArm/RightHand");
        
        Debug.LogWarning("no boney bone for " + boneName);
        return null;
    }

    public Transform GetHook(WearableHook h)
    {
        if (h == WearableHook.spine2)
            return spine2Hook;
        if (h == WearableHook.neck)
            return neckHook;
        if (h == WearableHook.head)
            return headHook;
        if (h == WearableHook.leftFoot)
            return leftFootHook;
        if (h == WearableHook.leftLowerLeg)
            return leftLowerLegHook;
        if (h == WearableHook.rightFoot)
            return rightFootHook;
        if (h == WearableHook.rightLowerLeg)
            return rightLowerLegHook;
        if (h == WearableHook.spine0)
            return spine0Hook;
        if (h == WearableHook.rightHand)
            return rightHandHook;
        // Any other WearableHook value gives null.
        return null;
    }

    public void DebugGUI()
    {
    }
}
