/*
 * Keeps UI focus inside rootToCheck. Each frame, if the event system has no selection or the
 * selection lies outside that hierarchy, it asks UIManager to select a button under it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectorHelper : MonoBehaviour
{
    public Transform rootToCheck;
    // Update is called once per frame
    void Update()
    {
        if (!ChildOfThisIsSelected(rootToCheck))
        {
            UIManager.I().SelectAButton(rootToCheck);
        }
    }
    bool ChildOfThisIsSelected(Transform t)
    {
        GameObject sel = InputController.I().GetEventSystem().currentSelectedGameObject;

        if (sel == null)
            return false;

        // IsChildOf also returns true for rootToCheck itself.
        if (sel.transform.IsChildOf(t))
            return true;

        return false;
    }
}
