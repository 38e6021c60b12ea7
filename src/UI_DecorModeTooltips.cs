/*
 * Keeps decor-mode button hints next to what the placement helper is working on: each frame it
 * projects a world position onto this canvas, moves the hint root there, and shows only the hints
 * that match the helper's mode. While no helper instance exists, the X gamepad button or the C key
 * asks for select mode.
 */
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class UI_DecorModeTooltips : UI_Panel , IRecordInstance
{
    public static UI_DecorModeTooltips instance;
    [System.NonSerialized] public bool doingSomethingInWorld = false;

    public RectTransform tooltipsRoot;
    public GameObject deleteTooltip;
    public GameObject editTooltip;
    public GameObject rotateTooltip;
    public GameObject placeTooltip;

    public void RecordInstance() {
        instance = this;
    }

    void Start() {}

    void Update() {
        if (closing)
            return;

        Vector3 pos = WorldTooltipPosition();
        // The world point is converted through UIManager into a position on this panel's Canvas.
        tooltipsRoot.anchoredPosition = (Vector2)UIManager.I().ScreenPosition(pos,true, GetComponent<Canvas>());

        if (PlaceItemHelper.instance == null) {
            if (InputController.I().Gamepad_X_Btn() ||
                Input.GetKeyDown(KeyCode.C)
                )
                PlaceItemHelper.I().EnterSelectMode();
        }


        ToggleTooltips();
    }

    void ToggleTooltips() {
        // All hints are hidden first, so any mode not listed below shows none.
        deleteTooltip.SetActive(false);
        editTooltip.SetActive(false);
        rotateTooltip.SetActive(false);
        placeTooltip.SetActive(false);

        switch (PlaceItemHelper.I().mode) {
            case PlaceItemHelper.EditMode.place:
            case PlaceItemHelper.EditMode.move:
                rotateTooltip.SetActive(true);
                placeTooltip.SetActive(true);
                break;
            case PlaceItemHelper.EditMode.select:
                // In select mode, delete and edit only appear once something is a selection
                // candidate.
                if (PlaceItemHelper.I().selectionCandidate != null) {
                    deleteTooltip.SetActive(true);
                    editTooltip.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    Vector3 WorldTooltipPosition() {
        if (PlaceItemHelper.instance != null) 
            switch (PlaceItemHelper.instance.mode) { 
                case PlaceItemHelper.EditMode.place:
                case PlaceItemHelper.EditMode.move:
                    // The snapped position of the cursor is used, not its raw one.
                    if (PlaceItemHelper.instance.unSnappedCursor!=null)
                        return PlaceItemHelper.instance.SnappedPosition(PlaceItemHelper.instance.unSnappedCursor.position);
                    break;
                case PlaceItemHelper.EditMode.select:
                    if (PlaceItemHelper.instance.selectionCandidate != null)
                        return PlaceItemHelper.instance.selectionCandidate.position;
                    break;
                default:
                    break;
            }

        // Fallback of -1000 on every axis when there is no helper, no cursor or candidate, or
        // another mode.
        return Vector3.one * -1000;
    }

    #region closing

    public static void Close() {
        if (instance != null) {
            if (!instance.closing)
                instance.BeginClose();
        }
    }

    #endregion
}
