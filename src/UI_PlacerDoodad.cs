/*
 * Shows a furniture item's surface as a 3D preview in the UI, with one lettered dot and one list
 * slot per hook, so the player can put items on the surface, take them off and turn them. Init
 * copies the surface properties, makes the furniture's container and rotation array match the hook
 * count, draws the surface, then wires and fills the two lists. Each time a slot's item changes,
 * Refresh updates the world object, redraws the preview and re-renders the slots. Update places
 * the dots over the hooks on screen every frame and handles cancel and gamepad rotation while this
 * panel is the top modal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Prime31.ZestKit;

public class UI_PlacerDoodad : UI_Panel, IRecordInstance {
    CollectableItem item;
    private TileStuff.TileObject_Furniture _pwi;
    public static UI_PlacerDoodad instance;
    public Canvas canvas;
    public void RecordInstance () {
        instance = this;
    }
    /// <summary>
    /// Order matters: properties must be set before VerifyContainer and DrawSurface, because both
    /// size their work by properties.hooks.Length. Right-click rotation is only wired when the
    /// mouse is in use; gamepad rotation goes through Update instead.
    /// </summary>
    public void Init (TileStuff.TileObject_Furniture p) {
        _pwi = p;

        properties = _pwi.item.surfaceProperties;

        VerifyContainer ();

        DrawSurface ();

        dotsList.renderDelegate += DrawDot;
        slotsList.renderDelegate += RenderSlot;
        slotsList.submitDelegate += ConfirmSlot;
        slotsList.selectDelegate += SelectSlot;
        if (InputController.I ().UsingMouse ()) {
            slotsList.rightClickDelegate += RotateSlot;
        }

        slotsList.FillList (properties.hooks.Length);
        dotsList.FillList (properties.hooks.Length);
    }

    /// <summary>
    /// If the stored cell count differs from the hook count, a new container replaces the old one
    /// and its items are dropped. A wrong-sized rotation array is likewise replaced by zeros. After
    /// this, every hook index is valid in both arrays.
    /// </summary>
    void VerifyContainer () {
        if (_pwi.contents == null || _pwi.contents.itms == null || _pwi.contents.itms.Count != properties.hooks.Length) {
            _pwi.contents = new InventoryContainer ();
            _pwi.contents.itms = new List<InventoryCell> ();
            _pwi.contents.SetSizeTo (properties.hooks.Length);
        }

        if (_pwi.surfaceItemRotations == null || _pwi.surfaceItemRotations.Length != properties.hooks.Length) {
            _pwi.surfaceItemRotations = new int[properties.hooks.Length];
        }
    }

    public override void OnPanelIsClosing () {
        mshR.End (0.05f);
    }

    /// <summary>
    /// Labels each dot with the letter at its hook index, so index 2 shows "C".
    /// </summary>
    public void DrawDot (int index, Transform root) {
        string abc = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        root.Find ("char").GetComponent<TMP_Text> ().text = abc[index] + "";
    }

    public RenderUIMesh mshR;

    public Color[] dotColors;

    /// <summary>
    /// Holds one transform per hook, in hook order. It starts empty so DrawSlotsNearHooks has
    /// something to loop over before the first draw.
    /// </summary>
    Transform[] hooks = new Transform[0];

    /// <summary>
    /// Reuses the mesh already rendered by mshR and only renders the furniture mesh when there is
    /// none yet. The item and hook children are rebuilt on every call.
    /// </summary>
    public void DrawSurface () {
        PlaceableItem item = _pwi.item;

        hooks = new Transform[properties.hooks.Length];

        GameObject surface = mshR.GetRendereredMesh ();

        mshR.sizeMultiplier = 2.75f * properties.sizeMultiplierInUI;

        if (surface == null) {
            mshR.Render (item.mesh, GraphicsLibrary.Get ().biggerSwatch, null);
            surface = mshR.GetRendereredMesh ();
        }

        hooks = DrawItemsOnSurface (surface, item, _pwi);
    }

    /// <summary>
    /// Turns the furniture's cells into an item array, with null for empty cells, and passes it on
    /// together with the stored rotations.
    /// </summary>
    public static Transform[] DrawItemsOnSurface (GameObject surface, PlaceableItem itm, TileStuff.TileObject_Furniture pwi, bool inUI = true) {
        CollectableItem[] items = new CollectableItem[itm.surfaceProperties.hooks.Length];
        for (int i = 0; i < items.Length; i++) {
            items[i] = pwi.contents.itms[i].IsEmpty () ? null : pwi.contents.itms[i].template;
        }
        return DrawItemsOnSurface (surface, itm, items, pwi.surfaceItemRotations, inUI);
    }

    /// <summary>
    /// First destroys the surface's old children, then makes one child per hook and puts it at that
    /// hook's local position. Passing false to SetParent keeps the local values instead of the
    /// world pose. Unity's Destroy takes effect at the end of the frame, so childCount stays stable
    /// while the loop runs.
    /// </summary>
    public static Transform[] DrawItemsOnSurface (GameObject surface, PlaceableItem itm, CollectableItem[] items, int[] rot, bool inUI = true) {
        Transform[] hooks = new Transform[itm.surfaceProperties.hooks.Length];

        for (int i = 0; i < surface.transform.childCount; i++) {
            Destroy (surface.transform.GetChild (i).gameObject);
        }

        for (int i = 0; i < itm.surfaceProperties.hooks.Length; i++) {
            hooks[i] = DrawHookOrItem (i, rot[i], items[i], inUI);
            hooks[i].SetParent (surface.transform, false);
            hooks[i].localPosition = itm.surfaceProperties.hooks[i];
        }

        return hooks;
    }

    static Transform DrawHookOrItem (int index, TileStuff.TileObject_Furniture pwi, bool inUI = true) {
        InventoryCell inventoryCell = pwi.contents.itms[index];
        CollectableItem it = inventoryCell.IsEmpty () ? null : inventoryCell.template;
        int rot = pwi.surfaceItemRotations[index];
        return DrawHookOrItem (index, rot, it, inUI);
    }

    /// <summary>
    /// An empty slot still gets a bare placeholder transform, so the array indices keep lining up
    /// with the hooks.
    /// </summary>
    private static Transform DrawHookOrItem (int index, int rot, CollectableItem itm, bool inUI = true) {
        if (!itm) {
            return new GameObject ().transform;
        }

        GameObject itm_mesh = HelperMonkey.MakeMesh (itm.mesh);

        if (inUI) {
            // Layer 5 is Unity's built-in UI layer.
            itm_mesh.layer = 5;
        }

        Bounds bounds = itm_mesh.GetComponent<MeshRenderer> ().bounds;
        float max = bounds.size.magnitude;
        Transform arranger = new GameObject ().transform;
        // The arranger is placed at the bottom centre of the mesh bounds before the mesh is
        // parented, then moved to the origin. The mesh follows it, so the item's base ends up on
        // the hook point.
        arranger.position = new Vector3 (bounds.center.x, bounds.center.y - bounds.size.y / 2, bounds.center.z);
        itm_mesh.transform.parent = arranger;
        arranger.position = Vector3.zero;
        // The item is scaled so its bounds diagonal becomes 0.5 units: a diagonal of 4 gives a
        // scale of 0.125.
        arranger.localScale = Vector3.one * (1 / max) * 0.5f;
        // Each rotation step is a quarter turn about Y, so 3 gives 270 degrees.
        itm_mesh.transform.localRotation = Quaternion.Euler (0, rot * 90, 0);
        return arranger;
    }

    /// <summary>
    /// Shows either the item's sprite or an empty circle, and sets the tooltip labels to match.
    /// </summary>
    public void RenderSlot (int index, Transform root) {
        bool isEmpty = _pwi.contents.itms[index].IsEmpty ();

        root.Find ("btn/sprite").gameObject.SetActive (!isEmpty);
        root.Find ("btn/circle").gameObject.SetActive (isEmpty);

        if (!isEmpty) {
            Image img = root.Find ("btn/sprite").GetComponent<Image> ();
            CollectableItem itm = _pwi.contents.itms[index].template;
            img.sprite = itm.Sprite;
        }

        ToolTippableUI t = root.GetComponentInChildren<ToolTippableUI> ();
        t.aButton = isEmpty ? "choose item" : "take item";
        t.xButton = isEmpty ? "" : "rotate";
    }

    /// <summary>
    /// An empty slot opens the item chooser. A filled slot gives its item back to the player and
    /// sets the amount to 0.
    /// </summary>
    public void ConfirmSlot (int index, Transform root) {
        if (_pwi.contents.itms[index].IsEmpty ()) {
            StartCoroutine (ConfirmSlotRoutine (index));
        } else {
            InventoryManager.PlayerInv ().Add (_pwi.contents.itms[index].template);
            _pwi.contents.itms[index].amt = 0;
            Refresh ();
        }

        SelectSlot (index, root);
    }

    /// <summary>
    /// The world surface is refreshed first, then the UI preview is redrawn, then the slots are
    /// refilled so RenderSlot reads the new contents.
    /// </summary>
    void Refresh () {
        _pwi.interactor.RefreshSurface ();
        DrawSurface ();
        slotsList.FillList (properties.hooks.Length);
    }

    /// <summary>
    /// Waits one frame at a time until the item list has closed. If an item was chosen, one of it
    /// goes into the cell and is taken from the player inventory. The view refreshes either way.
    /// </summary>
    IEnumerator ConfirmSlotRoutine (int index) {
        UI_LilItemList lil = UIManager.I ().GetPanel<UI_LilItemList> ();
        lil.Init ();

        while (!UI_LilItemList.ClosedOrClosing ()) {
            yield return null;
        }

        if (UI_LilItemList.chosenItem != null) {
            _pwi.contents.itms[index].SetItemAndQuantity (UI_LilItemList.chosenItem, 1);
            InventoryManager.PlayerInv ().ConsumeThis (UI_LilItemList.chosenItem);
        }
        Refresh ();
    }

    public ListBehaviourHandler slotsList;
    public ListBehaviourHandler dotsList;

    /// <summary>
    /// A value of -1 means no slot is chosen yet, which keeps gamepad rotation off in Update.
    /// </summary>
    int selectedSlot = -1;

    public void SelectSlot (int index, Transform root) {
        _pwi.contents.itms[index].IsEmpty ();

        selectedSlot = index;
        dotsList.uiList.items[index].transform.Find ("dot").GetComponent<Image> ().color = dotColors[0];
    }

    /// <summary>
    /// Screen pixels are divided by the canvas scale factor to get anchored canvas units: with a
    /// scale of 2, screen x 800 becomes 400.
    /// </summary>
    public void DrawSlotsNearHooks () {
        if (hooks == null) { return; }

        for (int i = 0; i < hooks.Length; i++) {
            if (hooks[i] == null) { continue; }
            Vector3 viewpos = ScreenPosition (hooks[i].position, UIManager.I ().UICam ()) / canvas.scaleFactor;
            dotsList.uiList.items[i].transform.GetComponent<RectTransform> ().anchoredPosition = viewpos;
        }
    }

    Vector3 ScreenPosition (Vector3 worldPosition, Camera cam) {
        if (!cam) {
            return Vector3.zero;
        }
        return cam.WorldToScreenPoint (worldPosition);
    }

    void RotateSlot (int index, Transform root) {
        RotateObject (1, index);
    }

    /// <summary>
    /// Adds to the stored rotation count and tweens the item to the matching quarter-turn angle,
    /// unaffected by time scale. Then it refreshes the world surface so it matches.
    /// </summary>
    void RotateObject (int dir, int slot) {
        Transform surface = mshR.GetRendereredMesh ().transform;

        Transform t = surface.GetChild (slot).GetChild (0);

        if (t == null) { return; }

        _pwi.surfaceItemRotations[slot] += dir;
        t.ZKlocalRotationTo (Quaternion.Euler (0, 90 * _pwi.surfaceItemRotations[slot], 0), 0.3f).setIsTimeScaleIndependent ().start ();
        _pwi.interactor.RefreshSurface ();
    }

    public void Update () {
        // While another modal is above this panel, the preview mesh is ended so it doesn't stay
        // over that panel.
        if (UIManager.I ().highestModal != this) {
            if (mshR.GetRendereredMesh () != null && !mshR.EndedOrEnding ()) {
                mshR.End (0.2f);
            }
        }

        DrawSlotsNearHooks ();

        if (UIManager.I ().highestModal == this) {
            if (InputController.I ().CancelBtn ()) {
                BeginClose ();
            }
        }

        if (closing) { return; }
        if (UIManager.I ().highestModal != this) { return; }
        if (selectedSlot == -1) { return; }

        if (InputController.I ().Gamepad_X_Btn ()) {
            RotateObject (1, selectedSlot);
        }
    }

    PlaceableItem.SurfaceProperties properties;
}
