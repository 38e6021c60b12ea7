/*
 * Highlights a scene object by swapping its renderers' shared materials among default, hover and
 * click sets as the player looks at it and presses on it. It also answers tooltip, proximity and
 * reveal/hide queries for the companion component held in `interactor`. Each frame Update asks
 * InputController about the look and the confirm press, and SwitchState applies a material set
 * only when the state string changes. GetRenderers or HaveRenderers record default materials and
 * look up click and hover variants in GraphicsLibrary, keeping all three arrays index-aligned with
 * _renderers. Static helpers run Init, Default or a state reset on every Interactable in the
 * scene.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{
    /// <summary>
    /// Start calls Init only while ready is false, so objects set up here are not registered a
    /// second time by Start.
    /// </summary>
    public static void InitAll()
    {
        Interactable[] all = FindObjectsOfType<Interactable>();
        foreach (Interactable i in all)
        {
            i.Init();
        }
    }
    public void PropAnimation_Reveal()
    {
        GameObject rendered = GetRenderedForRevealOrHide();

        if (rendered != null)
        {
            // Layer 0 is Unity's built-in Default layer; this undoes the move to layer 12 made by
            // PropAnimation_Hide.
            rendered.layer = 0;
        }
    }
    public void PropAnimation_Hide()
    {
        GameObject rendered = GetRenderedForRevealOrHide();

        if (rendered != null)
        {
            // The poof effect is spawned at the object's position before the object is moved off
            // its layer.
            Instantiate(GraphicsLibrary.Get().getPoof, rendered.transform.position, Quaternion.identity);
            rendered.layer = 12;
        }
    }
    public GameObject GetRenderedForRevealOrHide()
    {
        // The runtime type name is compared as a string, so only an interactor whose exact class
        // is TileInteractor takes this branch; a subclass falls through and gets its own
        // GameObject back.
        string type = interactor.GetType().ToString();

        if (type == "TileInteractor")
        {
            TileInteractor tint = interactor as TileInteractor;
            if (tint != null)
            {
                // For a tile, the visible object is the furniture's rendered object; a missing
                // tile or furniture returns null, and Reveal and Hide then do nothing.
                var tile = tint.GetTile();
                if (tile != null)
                {
                    var furn = tile.FurnitureData();
                    if (furn != null)
                    {
                        return furn.renderedObject;
                    }
                }
            }
            return null;
        }       

        if (interactor != null)
        {
            return interactor.gameObject;
        }
        return null;
    }
    public void Init()
    {
        InputController.I().RegisterInteractable(this);
        // Update does nothing until this flag is set.
        ready = true;
    }
    /// <summary>
    /// For a large item the measuring point is the point of its x/z footprint nearest to `to`,
    /// keeping the object's own y. Example: centre x=10, largeItemSize.x=4, to.x=15 clamps to x=12,
    /// so distance runs from the edge and not the centre.
    /// </summary>
    public float GetProximityToPosition(Vector3 to)
    {
        Vector3 pos = transform.position;
        if (largeItem)
        {
            pos = new Vector3(
                Mathf.Clamp(to.x, transform.position.x - (largeItemSize.x * 0.5f), transform.position.x + (largeItemSize.x * 0.5f)) ,
                transform.position.y, 
                Mathf.Clamp(to.z, transform.position.z - (largeItemSize.z * 0.5f), transform.position.z + (largeItemSize.z * 0.5f))
                );
        }
        return HelperMonkey.FlattenedDistance(pos, to);
    }
    public static void DefaultAll()
    {
        Interactable[] all = FindObjectsOfType<Interactable>();
        foreach (Interactable i in all)
        {
            i.Default();
        }
    }
    public Vector3 GetPositionForTooltip()
    {
        // Exact type equality: only an NPCController itself gets a hook that follows its head.
        if (interactor.GetType() == typeof(NPCController))
        {
            NPCController npc = interactor as NPCController;
            if (tooltipHook == null)
            {
                // Created once and reused on later calls through tooltipHook.
                tooltipHook = new GameObject().transform;
            }
            tooltipHook.transform.position = npc.GetHeadHookForDialogue().position;
            tooltipHook.LookAt(Camera.main.transform);
            // After the hook faces the camera, it is pushed 0.5 units along its negative right
            // axis.
            tooltipHook.position -= (0.5f * tooltipHook.right);
        }
        if (tooltipHook != null)
        {
            return tooltipHook.position;
        }
        return transform.position;
    }

    public void Start()
    {
        if (!ready)
        {
            Init();
        }
    }
    /// <summary>
    /// Clearing currentState makes the next SwitchState treat even an unchanged target as new, so
    /// the matching material set is applied again. RefreshInteractor is sent without requiring a
    /// receiver, so interactors lacking that method are skipped quietly.
    /// </summary>
    public static void ToolHasChanged()
    {
        Interactable[] all = FindObjectsOfType<Interactable>();
        for (int i = 0; i < all.Length; i++)
        {
            // Unity objects destroyed since the search compare equal to null.
            if (all[i] == null)
            {
                continue;
            }
            all[i].currentState = "";
            if (all[i].interactor != null)
            {
                all[i].interactor.SendMessage("RefreshInteractor", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    public void ObjectChanged()
    {
        UI_TooltipHUD.interactableChangedRecently = true;
        if (interactor != null)
        {
            interactor.SendMessage("RefreshInteractor", SendMessageOptions.DontRequireReceiver);
        }
    }
    void Update()
    {
        if (!ready)
        {
            return;
        }
        string targetstate = "Default";
        // Click outranks Hover, and both need the object to be looked at; otherwise the target is
        // Default.
        if (InputController.I().LookingAtInteractable(this))
        {
            targetstate = "Hover";

            if (InputController.I().ConfirmButton(false))
            {
                targetstate = "Click";
            }
        }
        SwitchState(targetstate);
    }

    private bool ready;

    /// <summary>
    /// Cast to IInteractable by CanBeInteractedWith and FetchHeaders.
    /// </summary>
    public MonoBehaviour interactor;
    /// <summary>
    /// These three arrays share indices with _renderers; a null entry leaves that renderer
    /// unchanged by Hover and Click.
    /// </summary>
    public Material[] defaultMaterials;
    public Material[] hoverMaterials;
    public Material[] clickMaterials;
    public Renderer[] _renderers;
    /// <summary>
    /// Holds "Default", "Hover" or "Click", or "" after ToolHasChanged.
    /// </summary>
    public string currentState;
    /// <summary>
    /// True only on the SwitchState call that changed the state; the next call with the same state
    /// sets it false.
    /// </summary>
    public bool stateJustChanged;
    public bool disabled;
    /// <summary>
    /// When a default material has no collection in GraphicsLibrary, makes
    /// RefreshClickAndHoverMaterials build a textured copy instead of leaving hover and click
    /// empty.
    /// </summary>
    public bool generateMissingMaterials;
    public bool largeItem;
    public Vector3 largeItemSize;
    public Transform tooltipHook;

    /// <summary>
    /// Restores default materials on the old renderers before swapping them out, so none keeps a
    /// hover or click material.
    /// </summary>
    public void HaveRenderers(Renderer[] r)
    {
        SwitchState("Default");
        _renderers = r;
        FindMaterialsBasedOnRenderers();
    }
    public bool CanBeInteractedWith()
    {
        if (interactor == null)
        {
            // With no interactor the object is never interactable.
            return false;
        }
        return (interactor as IInteractable).CanBeInteractedWith();
    }
    public string[] FetchHeaders()
    {
        return (interactor as IInteractable).FetchHeaders();
    }
    public void FindMaterialsBasedOnRenderers()
    {
        GetDefaultMaterials();
        RefreshClickAndHoverMaterials();
    }
    /// <summary>
    /// An untracked renderer is appended along with mat as its default, keeping indices aligned; a
    /// tracked one has its default slot replaced. The renderer's current material is not set here;
    /// variants are rebuilt.
    /// </summary>
    public void ForceRendererChange(Material mat, Renderer r)
    {
        int index = -1;
        var rendererList = HelperMonkey.ArrayToList(_renderers);
        index = rendererList.IndexOf(r);
        if (index == -1)
        {
            rendererList.Add(r);
            _renderers = rendererList.ToArray();
            defaultMaterials = HelperMonkey.NewPushToArray(defaultMaterials, mat);
        }
        else
        {
            defaultMaterials[index] = mat;
        }
        RefreshClickAndHoverMaterials();
    }
    /// <summary>
    /// Arrays are sized to _renderers; the loop runs over defaultMaterials, which
    /// GetDefaultMaterials builds to the same length. A collection yields alt1 for click and alt2
    /// for hover.
    /// </summary>
    void RefreshClickAndHoverMaterials()
    {
        clickMaterials = new Material[_renderers.Length];
        hoverMaterials = new Material[_renderers.Length];
        for (int i = 0; i < defaultMaterials.Length; i++)
        {
            if (defaultMaterials[i] == null)
            {
                continue;
            }
            MaterialCollection matcoll = GraphicsLibrary.Get().GetCollection(defaultMaterials[i]);
            if (matcoll != null)
            {
                clickMaterials[i] = matcoll.alt1;
                hoverMaterials[i] = matcoll.alt2;
            }
            else if (generateMissingMaterials)
            {
                // Instantiate gives each renderer its own material, so setting texture, offset and
                // scale leaves the library's first collection untouched; hover reuses that same
                // copy.
                clickMaterials[i] = Instantiate(GraphicsLibrary.Get().materialCollections[0].alt1);
                clickMaterials[i].mainTexture = defaultMaterials[i].mainTexture;
                clickMaterials[i].mainTextureOffset = defaultMaterials[i].mainTextureOffset;
                clickMaterials[i].mainTextureScale = defaultMaterials[i].mainTextureScale;
                hoverMaterials[i] = clickMaterials[i];
            }
        }
    }

    void GetDefaultMaterials()
    {
        defaultMaterials = new Material[_renderers.Length];
        for (int i = 0; i < _renderers.Length; i++)
        {
            // Particle renderers and renderers tagged interactable_ignoreRenderer are nulled in
            // place rather than removed, so every later loop skips them while indices still line
            // up.
            if (_renderers[i].GetType() == typeof(ParticleSystemRenderer) || _renderers[i].gameObject.tag == "interactable_ignoreRenderer")
            {
                _renderers[i] = null;
                continue;
            }
            defaultMaterials[i] = _renderers[i].sharedMaterial;
        }
    }

    public void GetRenderers(GameObject root)
    {
        if (_renderers != null && _renderers.Length != 0)
        {
            // Resets the old renderers to default before they are replaced.
            SwitchState("Default");
        }
        // Unity's default overload gathers only active renderers under root, root included.
        _renderers = root.GetComponentsInChildren<Renderer>();
        FindMaterialsBasedOnRenderers();
    }

    /// <summary>
    /// Unlike Click and Default, this does not collect missing renderers.
    /// </summary>
    void Hover()
    {
        if (_renderers == null || _renderers.Length == 0)
        {
            return;
        }
        if (DeveloperSettings.Get().disableInteractableHighlighting)
        {
            return;
        }
        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] != null && hoverMaterials[i] != null)
            {
                _renderers[i].sharedMaterial = hoverMaterials[i];
            }
        }
    }
    void SwitchState(string state)
    {
        // Outside the normal game state default materials are forced, but currentState and
        // stateJustChanged are left as they were.
        if (!GameManager.I().InNormalState())
        {
            Default();
            return;
        }
        // While a modal is open, nothing changes.
        if (UIManager.I().modalOpen)
        {
            return;
        }
        if (currentState == state)
        {
            stateJustChanged = false;
            return;
        }
        currentState = state;
        stateJustChanged = true;
        if (currentState == "Hover")
        {
            Hover();
            return;
        }
        if (currentState == "Default")
        {
            Default();
            return;
        }
        if (currentState == "Click")
        {
            Click();
            return;
        }
    }
    void Click()
    {
        if (_renderers == null || _renderers.Length == 0)
        {
            // With no renderers it only collects them from this GameObject, so click materials
            // appear on a later state change.
            GetRenderers(gameObject);
            return;
        }
        if (DeveloperSettings.Get().disableInteractableHighlighting)
        {
            return;
        }
        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] != null && clickMaterials[i] != null)
            {
                _renderers[i].sharedMaterial = clickMaterials[i];
            }
        }
    }
    /// <summary>
    /// Ignores the developer highlighting switch, so restoring defaults works even when
    /// highlighting is off.
    /// </summary>
    void Default()
    {
        if (_renderers == null || _renderers.Length == 0)
        {
            GetRenderers(gameObject);
            return;
        }
        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] != null)
            {
                _renderers[i].sharedMaterial = defaultMaterials[i];
            }
        }
    }
    public const bool allowClick = false;
}
