/*
 * Drives a UI_List of rows and turns list activity into callbacks that receive a row index and row
 * transform. FillList resizes the list, lets renderDelegate draw each row, and hands rows that
 * carry a ListBehaviourHandler_Element back to this handler. Each frame, Update polls the
 * EventSystem's current selection and fires deselect and select callbacks as it moves into or out
 * of this list's children. It also remembers the last row selected here, for reselection and for
 * right-click and gamepad X handling. Mouse enter and exit are read from per-frame stamps on
 * AltButtonJuice2. Update reads the parent panel, so Start must have found it first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.Diagnostics;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;

public class ListBehaviourHandler : MonoBehaviour
{

    public UI_List uiList;
    UI_Panel panelIBelongTo;

    public bool selectFirstItem = true;

    public void Reset()
    {
        uiList.Reset();
        ResetDelegates();
    }

    /// <summary>
    /// Right-click and X-button listeners are not cleared here.
    /// </summary>
    public void ResetDelegates()
    {
        renderDelegate = null;
        submitDelegate = null;
        selectDelegate = null;
        deselectDelegate = null;
        mouseEnterDelegate = null;
        mouseExitDelegate = null;


    }
    public void Refresh()
    {
        // Redraws the rows at the current size, so listeners can refresh their content without
        // changing the row count.
        FillList(uiList.currentSize);


    }
    public void Start()
    {
        // Update reads panelIBelongTo every frame, so a UI_Panel must sit on this object or one of
        // its parents.
        panelIBelongTo = GetComponentInParent<UI_Panel>();
    }
    /// <summary>
    /// The render delegate runs before Init on each element, so elements are initialised after
    /// their content is drawn. With selectFirstItem set, the first row is selected if there is one.
    /// </summary>
    public void FillList(int length)
    {
        // Resizing comes first so that items[0] to items[length-1] exist for the loop.
        uiList.ResizeTo(length);

        for (int i = 0; i < length; i++)
        {
            if (renderDelegate != null)
            {
                renderDelegate(i, uiList.items[i].transform);
            }

            if(uiList.items[i].GetComponent<ListBehaviourHandler_Element>() != null)
            {
                uiList.items[i].GetComponent<ListBehaviourHandler_Element>().Init(this);
            }


            
        }
        // This assumes the first row holds a Button somewhere in its children.
        if (selectFirstItem && length > 0)
            InputController.I().SelectThis(uiList.items[0].GetComponentInChildren<Button>().gameObject);
    }


    EventSystem es;
    GameObject lastSelectedGameObject;
    GameObject lastSelectedGameObjectOfMine;

    /// <summary>
    /// The EventSystem is looked up once on first use and then cached.
    /// </summary>
    private EventSystem ES()
    {
        if (es == null)
        {
            es = GameObject.FindObjectOfType<EventSystem>();
        }
        return es;
    }

    public void SelectLastSelected()
    {
        // With no remembered selection, the first row is used, so the list must hold at least one
        // item here.
        if (lastSelectedGameObjectOfMine == null)
        {
            // In this case, choose the first one
            InputController.I().SelectThis(uiList.items[0].GetComponentInChildren<Button>().gameObject);
            return;
        }


        InputController.I().SelectThis(lastSelectedGameObjectOfMine);
    }

    /// <summary>
    /// Picks the item at index if it is active; otherwise it falls back to the last active item
    /// before it (the first one after it if there is none before), or the last active item
    /// overall if index is past the end.
    /// </summary>
    public void TryToSelectIndex_FallBacktoClosest(int index)
    {
        GameObject closest = null;
        // The loop keeps going past index only while nothing active has been found. For example,
        // with index 0 inactive and row 1 active, i=1 sets closest and the next check stops the
        // loop. With index 3 inactive and row 2 active, the loop stops at i=4 and returns row 2.
        for(int i = 0; i < uiList.items.Length && (i <= index || closest == null); i++)
        {
            if (uiList.items[i].activeInHierarchy)
            {
                closest = uiList.items[i];
                if (i == index) break;
            }
        }
        if(closest != null)
        UIManager.I().SelectAButton(closest.transform);
    }
    private void Update()
    {
        // While the owning panel is closing, no input, hover or selection callbacks fire.
        if(panelIBelongTo.closing == true)
        {
            return;
        }
        if (Input.GetMouseButtonDown(1))
        {
            RightClick();
        }
        if (InputController.I().Gamepad_X_Btn())
        {
            XButton();
        }

        MouseOverCheck();


        // Selection tracking is skipped when no one listens, so lastSelectedGameObject can go
        // stale until a select, deselect, right-click or X-button listener is added.
        if(selectDelegate == null && deselectDelegate == null && rightClickDelegate == null && xButtonDelegate == null)
            return;

        // The selection was cleared. If the old selection lay under this list, deselect fires with
        // its parent, which is taken as the row root, and then the record is forgotten.
        if (ES().currentSelectedGameObject == null)
        {
            if(lastSelectedGameObject != null && lastSelectedGameObject.transform.parent != null && lastSelectedGameObject.transform.IsChildOf(transform) && deselectDelegate != null)
            deselectDelegate(uiList.GetIndex(lastSelectedGameObject.transform.parent.gameObject), lastSelectedGameObject.transform.parent);
            
            lastSelectedGameObject = null;
            return;
        }

        // An unchanged selection fires nothing, so select runs once for each change and not once
        // per frame.
        if(ES().currentSelectedGameObject == lastSelectedGameObject)
            return;

        // The old row is deselected before the new selection is recorded, so listeners always see
        // deselect before select.
        if (lastSelectedGameObject != null && lastSelectedGameObject.transform.IsChildOf(transform) && deselectDelegate != null)
            deselectDelegate(uiList.GetIndex(lastSelectedGameObject.transform.parent.gameObject), lastSelectedGameObject.transform.parent);

        lastSelectedGameObject = ES().currentSelectedGameObject;

        // Selections outside this list are still tracked in lastSelectedGameObject, but only this
        // list's own selections are remembered for SelectLastSelected, RightClick and XButton.
        if (lastSelectedGameObject.transform.IsChildOf(transform))
        {
            lastSelectedGameObjectOfMine = lastSelectedGameObject;
            if (selectDelegate != null)
            {
                int i = uiList.GetIndexByChild(lastSelectedGameObject.transform);
                // GetIndexByChild gives -1 when the object is not under any row, and then select
                // is skipped.
                if(i != -1)
                    selectDelegate(i, uiList.items[i].transform);
            }
        }


    }

    private void MouseOverCheck()
    {
        if(mouseEnterDelegate == null && mouseExitDelegate == null)
        {
            return;
        }
        if(uiList == null || uiList.items == null)
        {
            return;
        }

        for(int i = 0; i < uiList.items.Length; i++)
        {
            // A null row ends the scan for this frame, so rows after it get no hover callbacks.
            if (uiList.items[i] == null) return;
            AltButtonJuice2 juice = uiList.items[i].GetComponentInChildren<AltButtonJuice2>();

            if (juice == null) continue;

            // A stamp equal to the current frame means the event happened this frame. Because the
            // check runs once per frame, each enter or exit fires once.
            if(juice.mouseEntered_frame == Time.frameCount)
            {
                mouseEnterDelegate?.Invoke(i, uiList.items[i].transform);
            }

           

          


            if (juice.mouseExited_frame == Time.frameCount)
            {
                mouseExitDelegate?.Invoke(i, uiList.items[i].transform);

            }
        }
    }
    public void Submit(GameObject btnRoot)
    {
        // btnRoot is expected to be the row itself, since GetIndex is used here and not
        // GetIndexByChild.
        if(submitDelegate != null)
            submitDelegate(uiList.GetIndex(btnRoot), btnRoot.transform);
    }
    public void RightClick(Transform btnRoot)
    {
        if (rightClickDelegate != null)
        {
            // btnRoot must lie under a row, because the returned index is used directly to read
            // items.
            int index = uiList.GetIndexByChild(btnRoot);
            rightClickDelegate(index, uiList.items[index].transform);
        }
    }

    public void XButton(Transform btnRoot)
    {
        if (xButtonDelegate != null)
        {
            int index = uiList.GetIndexByChild(btnRoot);

            xButtonDelegate(index, uiList.items[index].transform);
        }
    }

    public void XButton()
    {
        if (xButtonDelegate == null)
            return;

        // X acts only while the EventSystem still has this list's remembered item selected.
        if(lastSelectedGameObjectOfMine != null && ES().currentSelectedGameObject == lastSelectedGameObjectOfMine)
        {
            XButton(lastSelectedGameObjectOfMine.transform);
        }
    }

    public void RightClick()
    {
        if (rightClickDelegate == null)
            return;

        if (lastSelectedGameObjectOfMine != null && ES().currentSelectedGameObject == lastSelectedGameObjectOfMine)
        {
            RightClick(lastSelectedGameObjectOfMine.transform);
        }
    }

    /// <summary>
    /// Every callback gets the row's index in uiList.items and that row's transform.
    /// </summary>
    public delegate void ItemDelegate(int index, Transform root);
    public event ItemDelegate renderDelegate;
    public event ItemDelegate submitDelegate;
    public event ItemDelegate selectDelegate;
    public event ItemDelegate deselectDelegate;
    public event ItemDelegate rightClickDelegate;
    public event ItemDelegate xButtonDelegate;
    public event ItemDelegate mouseEnterDelegate;
    public event ItemDelegate mouseExitDelegate;



}
